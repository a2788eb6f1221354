/*
 * One planet entry on the level-select screen. SetLevelObjectValues fills its texts and image, and
 * SelectLevel stores the chosen level in AccountManager and loads the StageMap scene. When no
 * sprite is given, AddLevelImage polls DownloadManager every second until the image at the
 * persistent data path can be loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelObject : MonoBehaviour
{
    private ChooseLevelManager chooseLevelManager;

    public int levelKey;
    public int levelId;

    public Text levelNumber;
    public Text levelName;
    public Text numberOfStars;
    public Image levelImage;
    public string imagePath;

    public void SetLevelObjectValues(int _levelKey, int _levelId, string _levelNumber, string _levelName, string _numberOfStars, string _imagePath, Sprite _levelImage)
    {
        levelKey = _levelKey;
        levelId = _levelId;
        levelNumber.text = _levelNumber;
        levelName.text = _levelName;
        numberOfStars.text = _numberOfStars;
        imagePath = _imagePath;
        if (_levelImage != null)
        {
            levelImage.sprite = _levelImage;
        }
        else
        {
            // First try after one second, then every second. It stops only when AddLevelImage gets
            // a sprite.
            InvokeRepeating("AddLevelImage", 1f, 1f);
        }
    }

    public void UpdateTextValues(string _levelNumber, string _levelName)
    {
        levelNumber.text = _levelNumber;
        levelName.text = _levelName;
    }

    public void AddLevelImage()
    {
        // imagePath is appended directly, with no separator added between the two parts.
        Sprite _levelImage = DownloadManager.instance.GetImageByPath(Application.persistentDataPath + imagePath);
        if (_levelImage == null)
        {
            // No image yet, so the repeating invoke keeps polling.
            return;
        }

        levelImage.sprite = _levelImage;
        CancelInvoke("AddLevelImage");
    }

    public void SelectLevel()
    {
        // Key and id go to AccountManager before the scene load below.
        AccountManager.instance.ChosenLevelKey = levelKey;
        AccountManager.instance.ChosenLevelId = levelId;
        PLLogManager.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp,
            SceneManager.GetActiveScene().name, "choose_planet");

        GeneralLoadingScreen.instance.ShowLoadingScreen();
        SceneManager.LoadScene("StageMap");
    }
}
