/*
 * Drives the collaboration scene's in-game UI: localized labels, the gender and mission profile,
 * the compass fade and the ready-go countdown. The ready state shows by moving the self panel and
 * the other-players panel between their normal and waiting parents, and the waiting overlay and
 * the run button follow. Each other player is an InGamePlayerStatus child of
 * otherPlayersPanelTransform, found by playerId to set its ready marker and connection state.
 * Language changes re-run OnLangChanged between Start and OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dallatix.Core;

public class CollaborationGameSceneUIManager : MonoBehaviour
{

	/// <summary>
	/// State names for the compass fade: the first shows the compass, the second hides it.
	/// </summary>
	private static string TopButtonShowCompassAnimStateName = "TopButtons_FadeIn1";
	private static string TopButtonNotShowCompassAnimStateName = "TopButtons_FadeIn2";

	public GameObject inGameCanvas;
	public Image userGenderImage;
    public Text missionNumberText;
	public Sprite maleAstronautSprite;
	public Sprite femaleAstronautSprite;

	public Animator topButtonsAnimator;
	public GameObject runButton;
	public GameObject tryAgainButton;
	public GameObject readyGoCanvas;

	public GameObject waitingOverlayPanel;

	public GameObject selfUserPanel;
	public GameObject selfUserPanelReadyObject;

	/// <summary>
	/// Normal parents, used by SetUserPanelReady when the player is not ready.
	/// </summary>
	public Transform selfUserPanelNonWaitingParentTransform;

	public Transform otherPlayersPanelTransform;

	public Transform othersPlayersNonWaitingParentTransform;
	public Transform otherPlayersWaitingParentTransform;

    [Header("Localization")]
    public Text tryAgainBtnText;
    public Text pauseTitleText;

	public Text waitForTurnText;
    public Text waitForOtherTeammatesText;
    public Text giveHintText;

    public Text resultTitleText;
    public Text missionTitleText;
    public Text missionOneDescriptionText;
    public Text missionTwoDescriptionText;
    public Text missionSuccessText;
    public Text goodJobText;

    public Text selfReadyText;
    public Text playerTwoReadyText;
    public Text playerThreeReadyText;
    public Text playeFourReadyText;

    // Use this for initialization
    void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    void OnLangChanged()
    {
        // Every label here is a plain key, so the argument map reaches SetWord empty.
        var word = new Dictionary<Text, string>();
        var dicWord = new Dictionary<Text, string[]>();

        word.Add(tryAgainBtnText, "TRY_AGAIN");
        
        word.Add(pauseTitleText, "PAUSED");
        word.Add(waitForTurnText, "WAIT_FOR_NEXT_TURN");
        word.Add(waitForOtherTeammatesText, "WAITING_FOR_TEAMMATES");
        word.Add(giveHintText, "GIVE_SOME_HINTS");

        word.Add(resultTitleText, "RESULT");
        word.Add(missionTitleText, "MISSION");
        word.Add(missionOneDescriptionText, "HELP_YOUR_TEAMMATE");
        word.Add(missionTwoDescriptionText, "REACH_THE_GOAL");
        word.Add(missionSuccessText, "MISSION_SUCCESS");
        word.Add(goodJobText, "GOOD_JOB_ESCAPE_PLANET");

        word.Add(selfReadyText, "READY");
        word.Add(playerTwoReadyText, "READY");
        word.Add(playerThreeReadyText, "READY");
        word.Add(playeFourReadyText, "READY");

        Singleton<LanguageManager>.instance.SetWord(word, dicWord);
        
    }

    public void SetInGameCanvasActive(bool isActive)
    {
        inGameCanvas.SetActive(isActive);
    }

    public void ResetGameButtons()
    {
    }

	public void SetUserProfile(AccountManager.Gender gender, int missionNo)
	{
		// Any gender other than Female gets the male sprite.
		if (gender == AccountManager.Gender.Female) {
			userGenderImage.sprite = femaleAstronautSprite;
		} else {
			userGenderImage.sprite = maleAstronautSprite;
		}
        missionNumberText.font = Singleton<LanguageManager>.instance.GetFont();
        missionNumberText.text = Singleton<LanguageManager>.instance.GetWord("MISSION") + " " + missionNo.ToString();
	}

	#region ShowCompass


	public void ShowCompassWithAnim(bool isShowCompass)
    {
		topButtonsAnimator.enabled = true;
		System.Action action = () => { topButtonsAnimator.enabled = false; };
		string showCompassAnimName = TopButtonNotShowCompassAnimStateName;
		if (isShowCompass) {
			showCompassAnimName = TopButtonShowCompassAnimStateName;
		}
        GameUtil.Instance.StartSingleAnim(topButtonsAnimator, showCompassAnimName, action);
    }

    #endregion ShowCompass

    #region CodingGameInputUI

    public void ShowReadyGoCanvas(float lastingTime)
    {
		// Before the countdown, the panels go back to their normal parents and the run button is
		// hidden, whatever the ready state was.
		SetRunningCommandsUI();
        readyGoCanvas.SetActive(true);
        StartCoroutine(SetReadyGoCanvasInactive(lastingTime));
    }

    IEnumerator SetReadyGoCanvasInactive(float waitingTime)
    {
        yield return new WaitForSeconds(waitingTime);
        readyGoCanvas.SetActive(false);
    }

	public void SetTryAgainButtonActive(bool isActive)
	{
		tryAgainButton.SetActive(isActive);
	}

    /// <summary>
    /// When ready, the panels move to the waiting parents and the run button hides. When not ready,
    /// they move back, the run button shows and the self ready marker is cleared.
    /// </summary>
    public void SetReadyUI(bool isReady)
    {
		SetUserPanelReady(isReady);
        runButton.SetActive(!isReady);
        if (!isReady) {
            selfUserPanelReadyObject.SetActive(false); 
        }
    }

	void SetRunningCommandsUI()
	{
		SetUserPanelReady(false);
        runButton.SetActive(false);
	}

	void SetUserPanelReady(bool isReady)
	{
		if (isReady) {
			// SetParent with true keeps world position, rotation and scale, so the panels stay in
			// place on screen while their parent changes.
			selfUserPanel.transform.SetParent(waitingOverlayPanel.transform, true);
			otherPlayersPanelTransform.SetParent(otherPlayersWaitingParentTransform, true);
		} else {
			selfUserPanel.transform.SetParent(selfUserPanelNonWaitingParentTransform, true);
			otherPlayersPanelTransform.SetParent(othersPlayersNonWaitingParentTransform, true);
		}
		waitingOverlayPanel.SetActive(isReady);
	}

    /// <summary>
    /// Linear search of the other-player children by playerId; it returns null on no match, and
    /// callers then skip the update. Every child is expected to carry an InGamePlayerStatus.
    /// </summary>
    InGamePlayerStatus GetInGamePlayerStatus(int playerId)
    {
        foreach (Transform child in otherPlayersPanelTransform)
        {
            InGamePlayerStatus ingamePlayerStatus = child.GetComponent<InGamePlayerStatus>();
            if (ingamePlayerStatus.playerId == playerId)
            {
                return ingamePlayerStatus;
            }
        }
        return null;
    }
		
    /// <summary>
    /// Clears the self marker and every other player's ready case; SetSelfReady and
    /// SetOtherPlayerReady turn single markers back on.
    /// </summary>
    public void SetAllPlayersNotReady()
    {
        selfUserPanelReadyObject.SetActive(false);


        foreach (Transform child in otherPlayersPanelTransform)
        {
            InGamePlayerStatus ingamePlayerStatus = child.GetComponent<InGamePlayerStatus>();
			ingamePlayerStatus.readyCase.SetActive(false);
        }
    }

	public void SetSelfReady()
	{
		selfUserPanelReadyObject.SetActive(true);
	}

    public void SetOtherPlayerReady(int playerId)
    {
        InGamePlayerStatus ingamePlayerStatus = GetInGamePlayerStatus(playerId);
        if (ingamePlayerStatus != null)
        {
			ingamePlayerStatus.readyCase.SetActive(true);
        }
    }

	/// <summary>
	/// Marks all other players disconnected at once; SetOtherPlayerConnected restores them one id
	/// at a time and ignores unknown ids.
	/// </summary>
	public void SetAllOtherPlayersDisconnected()
	{
		foreach (Transform child in otherPlayersPanelTransform)
		{
			InGamePlayerStatus ingamePlayerStatus = child.GetComponent<InGamePlayerStatus>();
            ingamePlayerStatus.SetDisconnect();
		}
	}

    public void SetOtherPlayerConnected(int playerId)
    {
        InGamePlayerStatus ingamePlayerStatus = GetInGamePlayerStatus(playerId);
        if (ingamePlayerStatus != null)
        {
            ingamePlayerStatus.SetReconnect();
        }
    }

	#endregion CodingGameInputUI

}
