/*
 * Keeps the last awakened instance in Instance and returns to the Classroom scene, with a confirm
 * sound, on quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InteractiveLessonsManager : MonoBehaviour
{
    public static InteractiveLessonsManager Instance;

    void Awake()
    {
        Instance = this;

    }

    public void OnQuitBtnClick()
    {
        SceneManager.LoadScene("Classroom");

        AudioManager.Instance.PlayGeneralConfirmSFX();
    }
}
