/*
 * Fills one page of the stage route map. SetStageDetail shows the chapter's level and name and
 * hides the arrows on the first and last pages. It then walks the stage JSON and gives each child
 * LevelStageObject a status: 1 (open), 2 (an earlier stage is unfinished) or 3 (chapter locked).
 * The arrow handlers forward to the ScrollRectSnap found in Start, and StartGame loads a
 * single-player game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class EntireStageObject : MonoBehaviour
{
    private int chapterId;
    public Text stageLevel;
    public Text stageName;
    public GameObject leftArrow;
    public GameObject RightArrow;
    public Button startButton;
    public GameObject unlockButton;
    public Image routeProgress;
    public Transform stageObjectsParent;
    public Sprite[] routeProgressImages;
    private ScrollRectSnap scrollRectSnap;
    /// <summary>
    /// Carried across loop iterations in SetStageDetail. Once a stage is incomplete, later stages
    /// stay 2 until one flagged nextActiveLevel sets it back to 1. The value 3 is never
    /// overwritten.
    /// </summary>
    private int unlockedStatus = 1;

    // Use this for initialization
    void Start()
    {
        // NextPage and PrevPage rely on this lookup having run.
        scrollRectSnap = FindObjectOfType<ScrollRectSnap>();
    }

    public void SetStageDetail(int chapterId, int levelNumber, int totalLevels, string _stageLevel, string _stageName, bool unlocked, JSONArray stagesObject)
    {
        this.chapterId = chapterId;
        stageLevel.text = _stageLevel;
        stageName.text = _stageName;
        // Reset so the status left by a previous call does not carry into this page.
        unlockedStatus = 1;

        // Index 0 is the first page; with totalLevels 1 both arrows are hidden. Nothing here shows
        // an arrow again.
        if (levelNumber == 0)
        {
            leftArrow.SetActive(false);
        }

        if (levelNumber == (totalLevels - 1))
        {
            RightArrow.SetActive(false);
        }

        if (unlocked == true)
        {

        }
        else
        {
            // Locked chapter: the route image switches and every stage below gets status 3.
            routeProgress.sprite = routeProgressImages[1];
            unlockedStatus = 3;
        }


        for (int i = 0; i < stagesObject.Count; i++)
        {
            // If the JSON lists more stages than there are child slots, the extra stages are not
            // shown.
            if (i >= stageObjectsParent.childCount)
            {
                break;
            }

            GameObject stageObject = stageObjectsParent.GetChild(i).gameObject;
            JSONNode stage = stagesObject[i];

            // Trace for completed, completed, incomplete with nextActiveLevel, incomplete: the
            // statuses come out 1, 1, 1, 2. The third stage drops to 2 and is lifted back to 1.
            if (!stage["completed"].AsBool && unlockedStatus != 3)
            { //if prev question isn't completed then the unlockStatus is 2
                unlockedStatus = 2;
            }

            if (stage["nextActiveLevel"].AsBool && unlockedStatus != 3)
            {  //if the next active level
                unlockedStatus = 1;
            }

            // info is passed as serialised JSON text; LevelStageObject parses it again.
            stageObject.GetComponent<LevelStageObject>().SetStageValues(chapterId, stage["question_id"].AsInt, unlockedStatus, stage["userStarsCollected"].AsInt, stage["name"], stage["info"].ToString(), stage["checksum"], stage["showTutorial"].AsBool);
        }
    }

    public void UpdateLevelName(string _stageName)
    {
        stageName.text = _stageName;
    }

    public void StartGame()
    {
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }

    public void UnlockButton()
    {
        print("unlock button");
    }

    public void NextPage()
    {
        scrollRectSnap.NextPage();
    }

    public void PrevPage()
    {
        scrollRectSnap.PrevPage();
    }
}
