/*
 * Handles the look of the creative-mission screen: it localises the labels, styles the latest and
 * popular tab buttons, toggles the general loading screen and plays the video once it is ready.
 * Tab styling uses two colors derived in Start, so ShowLatestQuesitonScroll and
 * ShowPopularQuesitonScroll depend on Start having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomSelectLevelUIManager : MonoBehaviour
{
    public Button showLatestQuestionBtn;
    public Button showPopularQuestionBtn;

    [Header("Text")]
    public Text buildMissionBtnTxt;
    public Text latestMissionBtnTxt;
    public Text popularMissionBtnTxt;

    public Text leftCreativeSpaceTitleTxt;
    public Text leftDescriptionTxt;

    /// <summary>
    /// An alpha on the 0–255 scale, divided by 255 in Start.
    /// </summary>
    private const float dimTextAlpha = 125f;
    private Color brightBtnTextColor;
    private Color dimBtnTextColor;

    [Header("Video")]
	public UnityEngine.Video.VideoPlayer videoPlayer;
    public GameObject videoLoadingScreenObj;

    [Space(10)]
    public GeneralLoadingScreen generalLoadingScreen;
    

    // Start is called before the first frame update
    void Start()
    {
        // Both colors keep the latest-mission text's RGB as set in the scene. Bright has alpha 1
        // and dim has 125/255, about 0.49.
        brightBtnTextColor = new Color(latestMissionBtnTxt.color.r, latestMissionBtnTxt.color.g, latestMissionBtnTxt.color.b, 1f);
        dimBtnTextColor = new Color(latestMissionBtnTxt.color.r, latestMissionBtnTxt.color.g, latestMissionBtnTxt.color.b, dimTextAlpha / 255f);
        InitText();
        PlayVideo();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitText()
    {
        Dictionary<Text,string> textDict = new Dictionary<Text, string>() 
        {
            { buildMissionBtnTxt, "CS_BUILD_MISSION"},
            { latestMissionBtnTxt, "CS_LATEST_MISSION"},
            { popularMissionBtnTxt, "CS_POPULAR_MISSION"},
            { leftCreativeSpaceTitleTxt, "CS_CREATIVE_SPACE"},
			{ leftDescriptionTxt, "CS_CREATE_MISSION_DESCRIPTION"},
		};

        LanguageManager.Instance.SetWord(textDict);
    }

    public void ShowLatestQuesitonScroll()
    {
        // The active tab is made non-interactable and bright; the other is made clickable and dim.
        showLatestQuestionBtn.interactable = false;
        latestMissionBtnTxt.color = brightBtnTextColor;

        showPopularQuestionBtn.interactable = true;
        popularMissionBtnTxt.color = dimBtnTextColor;
    }

    public void ShowPopularQuesitonScroll()
    {
        showLatestQuestionBtn.interactable = true;
        latestMissionBtnTxt.color = dimBtnTextColor;

        showPopularQuestionBtn.interactable = false;
        popularMissionBtnTxt.color = brightBtnTextColor;
    }

    public void SetGeneralLoadingScreen(bool isActivate)
    {
        generalLoadingScreen.gameObject.SetActive(isActivate);
    }

	private void PlayVideo()
	{
        StartCoroutine(PlayVideoCoroutine());
	}

    private IEnumerator PlayVideoCoroutine()
	{
        videoLoadingScreenObj.SetActive(true);
		videoPlayer.Prepare();
		// Checks once per frame until preparation ends, with the loading cover shown meanwhile.
		while (!videoPlayer.isPrepared)
		{
            yield return null;
		}
        videoLoadingScreenObj.SetActive(false);
        videoPlayer.Play();
    }
}
