/*
 * Builds the creative-mission selection screen. At start it shows the loading screen and
 * instantiates two scroll views from the same prefab, one for the latest missions and one for the
 * popular missions, and keeps them in a list. The tab buttons show one scroll by content type and
 * ask the UI manager to restyle the tabs, and other code can fetch a scroll by type. The back and
 * Creative Space buttons show the loading screen and load another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClassroomSelectLevelManager : MonoBehaviour
{
    public ClassroomSelectLevelUIManager uIManager;

	[Space(10)]
	public GameObject questionScrollViewPrefab;
    public Transform scrollHolderTransform;

    [Header("QuestionDetailPanel")]
    public CreativeSpaceQuestionDetailPanelManager quesitonDetailPanelManager;

    /// <summary>
    /// Holds the instantiated scrolls in creation order, latest first; lookups by type scan this
    /// list.
    /// </summary>
    List<SelectCreativeLevelScrollManager> levelScrollManagerList = new List<SelectCreativeLevelScrollManager>();

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Init()
    {
        uIManager.SetGeneralLoadingScreen(true);
        // instantiate latest question scroll.
        SelectCreativeLevelScrollManager tmpLatestQuestionScrollManager = Instantiate(questionScrollViewPrefab, scrollHolderTransform)
                .GetComponent<SelectCreativeLevelScrollManager>();
        // Each instance receives this manager and its content type before it is listed, and
        // ShowDesireQuestionScroll matches on that type.
        tmpLatestQuestionScrollManager.Init(this, SelectCreativeLevelScrollManager.ContentType.LatestMission);
        levelScrollManagerList.Add(tmpLatestQuestionScrollManager);

        // instantiate popular question scroll.
        SelectCreativeLevelScrollManager tmpPopularQuestionScrollManager = Instantiate(questionScrollViewPrefab, scrollHolderTransform)
                .GetComponent<SelectCreativeLevelScrollManager>();
        tmpPopularQuestionScrollManager.Init(this, SelectCreativeLevelScrollManager.ContentType.PopularMission);
        levelScrollManagerList.Add(tmpPopularQuestionScrollManager);

        // Latest is the default tab, so its scroll is shown right after both scrolls are built,
        // and its button is restyled once every Start in the scene has run.
        ShowDesireQuestionScroll(SelectCreativeLevelScrollManager.ContentType.LatestMission);
        StartCoroutine(ShowLatestTabAfterStart());
    }

    private IEnumerator ShowLatestTabAfterStart()
    {
        yield return null;
        uIManager.ShowLatestQuesitonScroll();
    }

    private void ShowDesireQuestionScroll(SelectCreativeLevelScrollManager.ContentType contentType)
	{
        foreach (SelectCreativeLevelScrollManager scrollManager in levelScrollManagerList)
        {
			// Only scrolls whose type matches stay active. With the two built here, one shows and
			// the other hides.
			if (scrollManager.GetContentType() == contentType)
				scrollManager.uIManager.quesitonScrollRect.gameObject.SetActive(true);
			else
				scrollManager.uIManager.quesitonScrollRect.gameObject.SetActive(false);
		}
	}

	public SelectCreativeLevelScrollManager GetSelectCreativeLevelScroll(SelectCreativeLevelScrollManager.ContentType contentType)
	{
		// Returns the first match, or null when no scroll of that type was built.
		foreach (SelectCreativeLevelScrollManager scrollManager in levelScrollManagerList)
		{
			if (scrollManager.GetContentType() == contentType)
				return scrollManager;
		}
		return null;
	}

	public void OnGameSceneBackBtnClick()
    {
        uIManager.SetGeneralLoadingScreen(true);
        SceneManager.LoadScene("Classroom");
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnCreativeSpaceBtnClick()
    {
        uIManager.SetGeneralLoadingScreen(true);
        SceneManager.LoadScene("CreativeSpace");
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnShowLatestQuestionBtnClick()
    {
		ShowDesireQuestionScroll(SelectCreativeLevelScrollManager.ContentType.LatestMission);
        uIManager.ShowLatestQuesitonScroll();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}

    public void OnShowPopularQuestionBtnClick()
    {
		ShowDesireQuestionScroll(SelectCreativeLevelScrollManager.ContentType.PopularMission);
        uIManager.ShowPopularQuesitonScroll();
		Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
	}
}
