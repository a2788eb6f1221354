/*
 * Shows one page thumbnail. Init stores the page number and the owning controller, clears the
 * highlight and shows a loading icon until SetImage supplies the texture. A click asks the
 * controller to jump to that page.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextbookThumbnail : MonoBehaviour
{
    public int page;
    private TextbookEditModeController textbookEditModeController;
    public Text pageNumTxt;
    public Image highlightImage;
    public RawImage thumbNailImage;
    public GameObject loadingIcon;
    public AspectRatioFitter thumbnailAspectRatioFilter;


    /// <summary>
    /// Must run before OnThumbnailBtnClick, because the controller reference is only assigned here.
    /// </summary>
    public void Init(TextbookEditModeController textbookEditModeController, int page)
    {
        this.page = page;
        this.textbookEditModeController = textbookEditModeController;
        pageNumTxt.text = page.ToString();

        UnhighlightThumbnail();
        loadingIcon.SetActive(true);
    }

    public void SetImage(Texture2D texture)
    {
        thumbNailImage.texture = texture;
        loadingIcon.SetActive(false);

        // The aspect ratio is width over height. A 600×800 page gives 0.75, and the fitter sizes
        // the image to match.
        thumbnailAspectRatioFilter.aspectRatio = (float)texture.width / texture.height;
    }

    public void HighlightThumbnail()
    {
        highlightImage.color = new Color(highlightImage.color.r, highlightImage.color.g, highlightImage.color.b, 255);
    }

    public void UnhighlightThumbnail()
    {
        // Only alpha changes, so the highlight keeps its colour and becomes invisible.
        highlightImage.color = new Color(highlightImage.color.r, highlightImage.color.g, highlightImage.color.b, 0);
    }

    public void OnThumbnailBtnClick()
    {
        textbookEditModeController.JumpToPage(page);
        Singleton<AudioManager>.Instance.PlayGeneralConfirmSFX();
    }
}
