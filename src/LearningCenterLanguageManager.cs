/*
 * Relabels the learning-center screen in the current language and font, once at Start and again on
 * every language change event. The subscription is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LearningCenterLanguageManager : MonoBehaviour {
    /// <summary>
    /// Order matters: OnLangChanged assigns fixed word keys to indices 0 to 7, so the array needs
    /// at least eight entries. Every entry gets the current font.
    /// </summary>
    public Text[] localizedLabels;
    Vector3 chinesePlayWithFriendsVector = new Vector3(155.5f, 22, 0);
    int chinesePlayWithFriendsFontSize = 56;

    Vector3 englishPlayWithFriendsVector = new Vector3(155.5f, 39, 0);
    int englishPlayWithFriendsFontSize = 40;

    void Start() {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    void OnDestroy() {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    void OnLangChanged() {
        Font currentFont = LanguageManager.instance.GetFont();

        foreach (Text textObj in localizedLabels) {
            textObj.font = currentFont;
        }

        localizedLabels[0].text = LanguageManager.instance.GetWord("LOGIN");
        localizedLabels[1].text = LanguageManager.instance.GetWord("PLAY_WITH_FRIENDS");
        localizedLabels[2].text = LanguageManager.instance.GetWord("PLAYGROUND");
        localizedLabels[3].text = LanguageManager.instance.GetWord("PLAYGROUND_MESSAGE");
        localizedLabels[4].text = LanguageManager.instance.GetWord("SELECT_CHAPTER");
        localizedLabels[5].text = LanguageManager.instance.GetWord("USERNAME");
        localizedLabels[6].text = LanguageManager.instance.GetWord("PASSWORD");
        localizedLabels[7].text = LanguageManager.instance.GetWord("GO");

        // English and Spanish give the play-with-friends label the smaller 40-point size at the
        // higher y of 39. Every other language uses 56 points at y 22.
        if (LanguageManager.instance.Lang == LanguageManager.LangType.English || LanguageManager.instance.Lang == LanguageManager.LangType.Spanish) {
            localizedLabels[1].fontSize = englishPlayWithFriendsFontSize;
            localizedLabels[1].transform.localPosition = englishPlayWithFriendsVector;
        } else {
            localizedLabels[1].fontSize = chinesePlayWithFriendsFontSize;
            localizedLabels[1].transform.localPosition = chinesePlayWithFriendsVector;
        }
    }
}
