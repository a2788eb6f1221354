/*
 * First-visit tutorial of the stage route map: an arrow points at the stage to play. It starts
 * only while the saved tutorial state says the welcome tutorial is not yet done.
 */
using UnityEngine;

public class StageMapTutorial : MonoBehaviour
{
    public static StageMapTutorial instance;

    public GameObject tutorialArrow;

    void Awake()
    {
        instance = this;
    }

    public void StartTutorial()
    {
        SetTutorialArrowActive(Singleton<AccountManager>.instance.TutorialState == 0);
    }

    public void SetTutorialArrowActive(bool isActive)
    {
        tutorialArrow.SetActive(isActive);
    }
}
