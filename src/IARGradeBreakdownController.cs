/*
 * Fills one row of a grade breakdown. It gives both labels the current language's font, picks the
 * background sprite by index and sets the name and grade text.
 */
using UnityEngine;
using UnityEngine.UI;

public class IARGradeBreakdownController : MonoBehaviour {

    public Text breakdownNameTxt;
    public Text gradeTxt;
	public Image gradeBgImg;
	public Sprite[] gradeBgSpritesDrawer;

	public void Init(string breakdownName, string grade, int spriteIndex) {
        var unicodeFont = Singleton<LanguageManager>.Instance.GetFont();
        breakdownNameTxt.font = unicodeFont;
        gradeTxt.font = unicodeFont;
		// spriteIndex must be a valid index into gradeBgSpritesDrawer, or an
		// IndexOutOfRangeException is thrown.
		gradeBgImg.sprite = gradeBgSpritesDrawer[spriteIndex];
        breakdownNameTxt.text = breakdownName;
        gradeTxt.text = grade;
    }
}
