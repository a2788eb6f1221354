/*
 * Fills the mission detail panel. Each Show method sets the QR image and queues localization keys
 * and format parameters for the info labels in two dictionaries. It writes plain values such as
 * counts, best time and the link directly, and toggles the buttons for its mode. It then sends the
 * queued keys to LanguageManager.SetWord in one call, clears the queues and truncates overflowing
 * texts under the panel. Fixed labels are localized once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreativeSpaceQuestionDetailPanelUIManager : MonoBehaviour
{
    #region Attributes

    public RawImage qrCodeRawImg;

    //questionInfoPageUI
    public Text uniqueIdTxt;

    public Text createInfoTxt;
    public Text reachGoalTxt;

    public Text crystalCountTxt;
    public Text trapCountTxt;

    public Text completedTxt;

    public Text completeCountTxt;
    public Text bestTimeTxt;
    public Text bestPlayTxt;
    public Text playOnDevicesTxt;

    public Text playLinkUrlTxt;

    public Button startBtn;
    public Text startBtnTxt;

    public Button closeBtn;
    public GameObject playInfo;
    public GameObject notPlayInfo;
    public Text missionNotPlayedTxt;

    public GameObject afterCreatedBtnsHolder;
    public Button quitBtn;
    public Text quitBtnTxt;
    public Button playBtn;
    public Text playBtnTxt;

    /// <summary>
    /// Pending label keys and parameters for the next SetWord call; they live only between
    /// SetPanelBasicInfo and the clear in a Show method.
    /// </summary>
    private Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
    private Dictionary<Text, string[]> labelToParamsDict = new Dictionary<Text, string[]>();

    #endregion Attributes

    private void Start()
    {
        InitText();
    }

    /// <summary>
    /// Overwrites an existing key for the label. Parameters are stored only when given, so a call
    /// without them leaves any earlier parameter entry for that label untouched.
    /// </summary>
    private void AddOrUpdateLabelToKeyDict(Text text, string keyStr, string[] paramStrArr = null)
    {
        if (labelToKeyDict.ContainsKey(text))
        {
            labelToKeyDict[text] = keyStr;
        }
        else
        {
            labelToKeyDict.Add(text, keyStr);
        }

        if (paramStrArr != null)
        {
            if (labelToParamsDict.ContainsKey(text))
            {
                labelToParamsDict[text] = paramStrArr;
            }
            else
            {
                labelToParamsDict.Add(text, paramStrArr);
            }
        }
    }

    #region Panel UI Method

    public void ShowSelectToPlayUI(CSQuestionDetails details, Texture2D qrCode, string playLink, string[] createInfos)
    {
        SetQrCodeImage(qrCode);
        SetPanelBasicInfo(details, playLink, createInfos);

        afterCreatedBtnsHolder.gameObject.SetActive(false);
        startBtn.gameObject.SetActive(true);

        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        labelToKeyDict.Clear();
        labelToParamsDict.Clear();

        // Truncation runs last so it measures the localized strings rather than the previous text.
        TruncateTextController.TruncateText(this.transform);
    }

    public void ShowAfterCreatePlayUI(CSQuestionDetails details, Texture2D qrCode, string playLink)
    {
        SetQrCodeImage(qrCode);
        SetPanelBasicInfo(details, playLink);

        // The after-create mode replaces the close and start buttons with the quit and play pair.
        closeBtn.gameObject.SetActive(false);
        afterCreatedBtnsHolder.gameObject.SetActive(true);
        startBtn.gameObject.SetActive(false);

        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, labelToParamsDict);
        labelToKeyDict.Clear();
        labelToParamsDict.Clear();

        TruncateTextController.TruncateText(this.transform);
    }

    private void SetPanelBasicInfo(CSQuestionDetails details, string playLink, string[] createInfos = null)
    {
        AddOrUpdateLabelToKeyDict(uniqueIdTxt, "CS_MISSION_ID", new string[] { details.uniqueId });
        // Caller-supplied createInfos take priority; without them the parameters are the formatted
        // creation time and the creator.
        AddOrUpdateLabelToKeyDict(createInfoTxt, "CS_LATEST_CREATE_INFO", createInfos != null ? createInfos : new string[] { details.GetCreatedTimeFormatedString(), details.createdBy });

        // Zero or negative counts use the no-crystal key with no parameters. A count of 1 gives
        // the singular key with "1", and 5 gives the plural key with "5".
        if (details.crystals <= 0)
        {
            AddOrUpdateLabelToKeyDict(crystalCountTxt, "CS_NO_CRYSTAL");
        }
        else if (details.crystals == 1)
        {
            AddOrUpdateLabelToKeyDict(crystalCountTxt, "CS_COLLECT_CRYSTAL_SINGULAR", new string[] { details.crystals.ToString() });
        }
        else
        {
            AddOrUpdateLabelToKeyDict(crystalCountTxt, "CS_COLLECT_CRYSTAL_PLURAL", new string[] { details.crystals.ToString() });
        }

        // Same three-way choice as for crystals, applied to traps.
        if (details.traps <= 0)
        {
            AddOrUpdateLabelToKeyDict(trapCountTxt, "CS_NO_TRAP");
        }
        else if (details.traps == 1)
        {
            AddOrUpdateLabelToKeyDict(trapCountTxt, "CS_AVOID_TRAP_SINGULAR", new string[] { details.traps.ToString() });
        }
        else
        {
            AddOrUpdateLabelToKeyDict(trapCountTxt, "CS_AVOID_TRAP_PLURAL", new string[] { details.traps.ToString() });
        }

        // With no completions, the not-played block replaces the play statistics, and the count
        // and best time are left unset.
        if (details.compltedCount <= 0)
        {
            playInfo.gameObject.SetActive(false);
            notPlayInfo.gameObject.SetActive(true);
        }
        else
        {
            playInfo.gameObject.SetActive(true);
            notPlayInfo.gameObject.SetActive(false);

            completeCountTxt.text = details.compltedCount.ToString();

            // Best time is localized text when no best player is recorded; otherwise a formatted
            // time is written directly.
            if (!details.bestPlayer.CheckIfInited())
            {
                AddOrUpdateLabelToKeyDict(bestTimeTxt, "CS_NO_BEST_PLAY");
            }
            else
            {
                bestTimeTxt.text = CSQuestionDetails.GetTimeSpendFormatedString(details.bestPlayer.timeSpend);
            }
        }

        playLinkUrlTxt.text = playLink;
    }

    private void InitText()
    {
        // A local map, separate from the field of the same name, so these fixed labels are
        // translated right away and never mixed into the queued ones.
        Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
        labelToKeyDict.Add(quitBtnTxt, "QUIT");
        labelToKeyDict.Add(playBtnTxt, "PLAY");
        labelToKeyDict.Add(startBtnTxt, "START");
        labelToKeyDict.Add(reachGoalTxt, "CS_REACH_THE_GOAL");
        labelToKeyDict.Add(bestPlayTxt, "CS_BEST_PLAYED");
        labelToKeyDict.Add(missionNotPlayedTxt, "CS_MISSION_NOT_PLAYED");
        labelToKeyDict.Add(playOnDevicesTxt, "CS_PLAY_ON_DEVICES");
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, null);
    }

    private void SetQrCodeImage(Texture2D qrCode)
    {
        qrCodeRawImg.texture = qrCode;
    }

    #endregion Panel UI Method
}
