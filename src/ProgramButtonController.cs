/*
 * Keeps a program button's title, subtitle and free tag in the current language and shows or hides
 * its lock overlay; the language subscription made in Start is removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgramButtonController : MonoBehaviour
{
    public Text titleText;
    public Text subTitleText;
    public Text freeTagText;
    public string titleStrKey = string.Empty;
    public string subTitleStrKey = string.Empty;
    public GameObject thumbnailLockObj;

    void Start()
    {
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();    
    }
    
    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }
    
    void OnLangChanged()
    {
        // The two key fields are read again on every language change, so a key changed at runtime
        // takes effect on the next change.
        Dictionary<Text, string> table = new Dictionary<Text, string>()
        {
            {titleText, titleStrKey},
            {subTitleText, subTitleStrKey},
            {freeTagText, "FREE"}
        };
        Singleton<LanguageManager>.Instance.SetWord(table);
    }

    /// <summary>
    /// True shows the lock overlay and false hides it; EdmodoLogin's success passes false.
    /// </summary>
    public void SetProgramBtnLockStatus(bool isLocked)
    {
        thumbnailLockObj.SetActive(isLocked);
    }

    public void SetProgramBtnActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
    }
}
