/*
 * Toggles the active scene: while ARBoard_VumarkQuestion is active it loads ARBoard_Footprint, and
 * from any other scene it loads ARBoard_VumarkQuestion, replacing the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchScene : MonoBehaviour
{
    private const string VuMarkSceneName = "ARBoard_VumarkQuestion";
    private const string FootprintSceneName = "ARBoard_Footprint";

    public void Switch()
    {
        string currentSceneName = SceneManager.GetActiveScene().name;


        if (currentSceneName == VuMarkSceneName)
        {
            SceneManager.LoadScene(FootprintSceneName);
        }
        else
        {
            SceneManager.LoadScene(VuMarkSceneName);
        }
    }
}
