/*
 * First-visit tutorial of the stage route map: an arrow points at the stage to play. It starts
 * at tutorial state 1, which the level map's welcome sets when it closes, until a stage is entered.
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
        SetTutorialArrowActive(Singleton<AccountManager>.instance.TutorialState == 1);
    }

    public void SetTutorialArrowActive(bool isActive)
    {
        tutorialArrow.SetActive(isActive);
    }
}
