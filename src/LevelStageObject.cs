/*
 * One stage button on the route map. EntireStageObject calls SetStageValues, which stores the
 * stage data and styles the button by status: 1 open, 2 grey and non-interactable, 3 padlocked. It
 * also turns on one star per earned star and parses the info JSON into a
 * LevelMapManager.StageInfo. On a tap, SetStageLevel starts the game at once if the rocket ship is
 * shown. Otherwise it shows a locked dialog for status 2 or 3, or records the choice in
 * AccountManager and GameDataCtx and opens the description panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class LevelStageObject : MonoBehaviour
{
    private int chapterId;
    public int stageId;
    private int stageStatus;
    private int numberOfStars;
    private string stageNumber;
    private string checksum;
    private bool isShowTutorial;

    public GameObject rocketShip;
    public Image stageImage;
    public Text stageNumberText;
    public GameObject lockImage;
    public Sprite[] stageStatusSprites;
    public GameObject[] stars;

    private LevelMapManager.StageInfo stageInfo;
    private LevelMapManager levelMapManager;

    // Use this for initialization
    void Start()
    {
        levelMapManager = FindObjectOfType<LevelMapManager>();
    }

    public void SetStageValues(int chapterId, int _stageId, int _stageStatus, int _numberOfStars, string _stageName, string _stageInfo, string _checksum, bool _isShowTutorial)
    {
        this.chapterId = chapterId;
        stageId = _stageId;
        stageStatus = _stageStatus;
        numberOfStars = _numberOfStars;
        stageNumber = _stageName;
        checksum = _checksum;
        isShowTutorial = _isShowTutorial;

        // Every call appends to these static strings, so they grow by one comma-terminated entry
        // per stage set up.
        GameDataCtx.stageIds += _stageId.ToString() + ",";
        GameDataCtx.stageNums += stageNumber + ",";

        if (stageStatus == 1)
        {
            stageImage.sprite = stageStatusSprites[0];
        }
        else if (stageStatus == 2)
        {
            stageImage.sprite = stageStatusSprites[1];
            // Status 2 also turns off the button's interaction. Status 3 keeps it interactable and
            // only drops the visual transition.
            stageImage.GetComponent<Button>().transition = Selectable.Transition.None;
            stageImage.GetComponent<Button>().interactable = false;
            stageImage.GetComponentInChildren<Text>().color = new Color32(72, 72, 72, 255);
        }
        else
        {
            stageImage.sprite = stageStatusSprites[2];
            stageImage.GetComponent<Button>().transition = Selectable.Transition.None;
            stageImage.GetComponentInChildren<Text>().color = new Color32(35, 35, 35, 255);
            lockImage.SetActive(true);
        }

        // numberOfStars must not exceed stars.Length; 0 shows none. Stars are only switched on
        // here, never off.
        for (int i = 0; i < numberOfStars; i++)
        {
            stars[i].SetActive(true);
        }


        // The JSON text is parsed by SimpleJSON and reserialised before JsonUtility maps it onto
        // StageInfo.
        JSONObject stage = new JSONObject(_stageInfo);
        stageInfo = JsonUtility.FromJson<LevelMapManager.StageInfo>(stage.ToString());


        stageNumberText.text = stageNumber;
        gameObject.SetActive(true);
    }

    public void SetStageLevel()
    {
        // With the rocket ship shown, the status checks and description panel are skipped. The
        // game loads with whatever chapter, stage and checksum were stored earlier.
        if (rocketShip.activeSelf == true)
        {
            GeneralLoadingScreen.instance.ShowLoadingScreen();
            // The map scroll position is saved before leaving the scene.
            levelMapManager.SaveScrollValue();
            GameDataCtx.isDeveloperMode = false;
            GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
        }
        else
        {
            if (stageStatus == 2)
            {
                levelMapManager.OpenLockedDialog(LanguageManager.instance.GetWord("COMPLETE_PREV_MISSION"));
                return;
            }
            else if (stageStatus == 3)
            {
                levelMapManager.OpenLockedDialog(LanguageManager.instance.GetWord("LOCKED_DIALOG_TEXT"));
                return;
            }

            if (AccountManager.instance.TutorialState == 1)
            {
                StageMapTutorial.instance.SetTutorialArrowActive(false);
            }

            PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
                SceneManager.GetActiveScene().name, "choose_stage_level");
            AccountManager.instance.ChosenChapterId = chapterId;
            // int.Parse throws if the stage label is not a whole number; "3" gives 3.
            AccountManager.instance.ChosenStageNum = int.Parse(stageNumberText.text);
            AccountManager.instance.ChosenStageId = stageId;
            // Single player: player number 0 and the literal string "null" as the room id.
            AccountManager.instance.PlayerNumber = 0;
            AccountManager.instance.RoomId = "null";

            GameDataCtx.isSinglePlayer = true;
            GameDataCtx.chosenChecksum = this.checksum;
            GameDataCtx.isShowTutorial = isShowTutorial;
            // levelMapManager is set in Start; look it up again if it is still unset.
            if (levelMapManager == null)
            {
                levelMapManager = FindObjectOfType<LevelMapManager>();
            }
            levelMapManager.OpenDescriptionPanel(stageInfo);
        }
    }
}
