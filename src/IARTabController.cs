/*
 * Shows one level tab. Init stores the owning IARManager and the level, sets the font and name,
 * then applies the locked and selected looks. Clicking an unselected tab asks the manager to show
 * that level, and the manager then calls SetIsSelectedUI on every tab so that only one stays
 * selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IARTabController : MonoBehaviour
{
    [System.Serializable]
    public class ContentsByLevelId
    {
        [System.Serializable]
        public class Content
        {
            public int levelId = -1;
            public Sprite tabBg;
        }

        public List<Content> contents;

        /// <summary>
        /// Returns the first entry whose level id matches, otherwise the first entry, otherwise a
        /// new Content with level id -1 and no sprite.
        /// </summary>
        public Content GetContentByLevelId(int levelId)
        {
            foreach(Content content in contents)
            {
                if(content.levelId == levelId)
                {
                    return content;
                }
            }

            return((contents.Count > 0) ? contents[0] : new Content());
        }
    }
    
    private IARManager iARManager;

    public Text tabNameTxt;
    public ContentsByLevelId tabContentByLevelId;
    public Image tabBgImg;
    public Sprite tabNotSelectedSprite;

    public Image lockImg;

    private bool isSelected;
    private bool isLocked;
    private int tabNum;
    private InAppReportJson.LevelTab levelTab;
    /// <summary>
    /// Index 0 colors the names of unselected tabs and index 1 the selected one.
    /// </summary>
    public Color[] tabNameColorDrawer = new Color[2] { new Color(0f, 0f, 0f), new Color(1f, 1f, 1f)};
    /// <summary>
    /// Index 0 tints unlocked tabs and index 1 locked ones.
    /// </summary>
    public Color[] tabColorDrawer = new Color[2] { new Color(1f, 1f, 1f), new Color(0.6f, 0.6f, 0.6f)};

    public void Init(IARManager iARManager, InAppReportJson.LevelTab levelTab, int tabNum, bool isSelected)
    {
        this.iARManager = iARManager;

        Font levelFont = Singleton<LanguageManager>.Instance.GetFont();
        tabNameTxt.font = levelFont;
        tabNameTxt.text = levelTab.levelName;
        this.tabNum = tabNum;
        this.levelTab = levelTab;

        // Must run before SetIsSelectedUI, which reapplies the tint from isLocked. levelTab must
        // also be stored first, because the selected sprite is looked up by its level id.
        SetIsLockedUI(levelTab.locked);
        SetIsSelectedUI(isSelected);
    }

    private void SetIsLockedUI(bool isLocked)
    {
        this.isLocked = isLocked;
        lockImg.gameObject.SetActive(isLocked);
        tabBgImg.color = (!isLocked) ? tabColorDrawer[0] : tabColorDrawer[1];
    }
    public void SetIsSelectedUI(bool isSelected)
    {
        this.isSelected = isSelected;
        tabNameTxt.color = tabNameColorDrawer[(!isSelected) ? 0 : 1];
        tabBgImg.sprite = (!isSelected) ? tabNotSelectedSprite : tabContentByLevelId.GetContentByLevelId(levelTab.levelId).tabBg;
        // The tint is applied again after the sprite swap, so the lock shading survives selection.
        tabBgImg.color = (!isLocked) ? tabColorDrawer[0] : tabColorDrawer[1];

        // Outlines on this object and its active children show only on the selected tab.
        Outline[] outLines = GetComponentsInChildren<Outline>();
        foreach (Outline outLine in outLines)
        {
            outLine.enabled = isSelected;
        }
    }

    public int GetTabNum()
    {
        return this.tabNum;
    }

    public InAppReportJson.LevelTab GetLevelTab()
    {
        return levelTab;
    }

    public void OnTabBtnClick()
    {
        // Clicking the selected tab does nothing, so its content and animations are not rebuilt.
        // Locked tabs still get through and show the locked layout.
        if (isSelected)
        {
            return;
        }

        iARManager.ShowAndCreateSingleTabContent(levelTab.levelId);
    }

}
