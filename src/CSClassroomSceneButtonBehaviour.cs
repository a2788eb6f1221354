/*
 * Localizes a classroom menu button's title and description from its btnType, looking up the keys
 * in two static tables. It subscribes to the language change event in Start and applies the text
 * once right away. It unsubscribes in OnDestroy so the static event holds no destroyed button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSClassroomSceneButtonBehaviour : MonoBehaviour
{
    public enum ClassroomScnBtnType
    {
        Lesson, Collaboration, CreativeSpace, Assignment
    }
    /// <summary>
    /// Read on every language change, so a new value shows after the next change.
    /// </summary>
    public ClassroomScnBtnType btnType;
    private static readonly Dictionary<ClassroomScnBtnType, string> CLASSROOM_BTN_TYPE_TITLE_KEY_DICT = new Dictionary<ClassroomScnBtnType, string>()
    {
        { ClassroomScnBtnType.Lesson,           "CS_CLASSROOM_BTN_TITLE_LESSON" },
        { ClassroomScnBtnType.Collaboration,    "CS_CLASSROOM_BTN_TITLE_COLLAB" },
        { ClassroomScnBtnType.CreativeSpace,    "CS_CLASSROOM_BTN_TITLE_CS" },
        { ClassroomScnBtnType.Assignment,       "CS_CLASSROOM_BTN_TITLE_ASSIGNMENT" }
    };

    private static readonly Dictionary<ClassroomScnBtnType, string> CLASSROOM_BTN_TYPE_DESC_KEY_DICT = new Dictionary<ClassroomScnBtnType, string>()
    {
        { ClassroomScnBtnType.Lesson,           "CS_CLASSROOM_BTN_DESC_LESSON" },
        { ClassroomScnBtnType.Collaboration,    "CS_CLASSROOM_BTN_DESC_COLLAB" },
        { ClassroomScnBtnType.CreativeSpace,    "CS_CLASSROOM_BTN_DESC_CS" },
        { ClassroomScnBtnType.Assignment,       "CS_CLASSROOM_BTN_DESC_ASSIGNMENT" }
    };

    [Header("Localisation")]
    public Text titleText;
    public Text descText;

    private void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    private void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    private void OnLangChanged()
    {
        // Rebuilt on each change. The indexer throws if a type lacks an entry, so a new enum value
        // needs a key in both tables.
        Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>()
        {
            { titleText, CLASSROOM_BTN_TYPE_TITLE_KEY_DICT[btnType] },
            { descText, CLASSROOM_BTN_TYPE_DESC_KEY_DICT[btnType] }
        };
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, null);
    }
}
