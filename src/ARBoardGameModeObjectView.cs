/*
 * Renders a game-mode card: title, description, start or coming-soon controls and a light effect,
 * with scale and brightness driven by a focus interpolation from 0 to 1. Awake derives the focus
 * and non-focus scales from the screen's aspect ratio, and Start registers the translated labels
 * and follows language changes. UpdateDisplay toggles the focus-only UI and button interactivity.
 * It applies scale and dimming only when given a non-negative interpolation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Dallatix.Core;

public class ARBoardGameModeObjectView : MonoBehaviour
{
	#region Member variables

	#region Exposed to Unity Editor
	public Image gameModeImage;
	public Button startButton;

	public GameObject comingSoonObj;
    public GameObject backgroundLightEffectObj;

    public string gameModeTitleStringKey = string.Empty;
	public string gameDescriptionStringKey = string.Empty;
    
    #endregion //Exposed to Unity Editor

    private static readonly Color ClearBaseColor = Color.white;
    private static readonly Color DimBaseColor = new Color(0.33f, 0.33f, 0.33f, 1f);
    private const float MinDimFactor = 0.25f;
    private const float MaxDimFactor = 1f;

    //UI fields
    public Text gameModeTitleText;
	public Text gameDescriptionText;
	public Text startText;
	public Text comingSoonText;
	public Image[] dimPanelImages;

	//Private fields
	private Dictionary<Text, string> labelToKeyDict = new Dictionary<Text, string>();
	private const float StageNameTextWidthBufferFactor = 1.1f;
	private const float StageNameBaseWidthBuffer = 370f;
	private const float MinStageNameBaseWidth = 1300f;
	public const float FOCUS_SCALE_FACTOR = 0.9f;
	public const float NON_FOCUS_SCALE_FACTOR = 0.6f;
    private const float DRAG_SCALING_FACTOR = 0.6667f;

    private float nonFocusScalingFactor;
    private float focusScalingFactor = 0.675f;
    #endregion //Member variables

    #region Unity API & Methods
    void Awake()
	{
		InitObjectScaleFactor();
	}

	// Use this for initialization
	void Start()
	{
		labelToKeyDict.Add(gameModeTitleText, gameModeTitleStringKey);
		labelToKeyDict.Add(gameDescriptionText, gameDescriptionStringKey);
		labelToKeyDict.Add(startText, "START");
		labelToKeyDict.Add(comingSoonText, "COMING_SOON");

        // The event is static, so OnDestroy removes the subscription; the immediate call fills the
        // labels without waiting for a language change.
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

	void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    public void OnLangChanged()
    {
        Singleton<LanguageManager>.Instance.SetWord(labelToKeyDict, null);
    }

    /// <summary>
    /// Requires a CanvasScaler on the root object. On a screen narrower than the reference, the
    /// focus scale grows by the aspect ratio. With a 16:9 reference (1.778) on a 4:3 screen
    /// (1.333), 0.675 becomes 0.9 and the non-focus scale becomes 0.9 × 0.6667 ≈ 0.6. On a screen
    /// as wide or wider, the focus scale stays 0.675 and the non-focus scale is about 0.45.
    /// </summary>
    void InitObjectScaleFactor()
	{
		float currentAspect = (float)Screen.width / (float)Screen.height;
		float referenceAspect = gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.x / gameObject.transform.root.GetComponent<CanvasScaler>().referenceResolution.y;

		if (currentAspect < referenceAspect)
		{
			focusScalingFactor = focusScalingFactor * referenceAspect / currentAspect;
		}

		nonFocusScalingFactor = focusScalingFactor * DRAG_SCALING_FACTOR;
	}
	#endregion //Unity API & Methods

	#region Public interface with other class
	public void UpdateDisplay(bool isFocus, bool isLocked, float interpolation = -1f)
	{
		ShowFocusDisplay(isFocus, isLocked);

        SetButtonInteractable(isFocus);

		//If interpolation is set to default value -1, do not update on this change
		if (interpolation >= 0f)
		{
			UpdateWithInterpolation(interpolation, isLocked);
		}
	}

    /// <summary>
    /// The start button and light effect show only on a focused unlocked card, and the coming-soon
    /// object only on a focused locked card.
    /// </summary>
    void ShowFocusDisplay(bool isFocus, bool isLocked)
	{
		gameModeTitleText.gameObject.SetActive(isFocus);
		gameDescriptionText.gameObject.SetActive(isFocus);
		startButton.gameObject.SetActive(isFocus && !isLocked);
		comingSoonObj.gameObject.SetActive(isFocus && isLocked);
        backgroundLightEffectObj.SetActive(isFocus && !isLocked);
    }

    void SetButtonInteractable(bool isInteractable)
    {
		startButton.interactable = isInteractable;
		gameModeImage.GetComponent<Button>().interactable = isInteractable;
    }

	/// <summary>
	/// Updates the display of the stage image and stage text.
	/// </summary>
	/// <param name="interpolation">Interpolation value from 0f to 1f. 0f corresponds to non-focus state, and 1f corresponds to focus state.</param>
	public void UpdateWithInterpolation(float interpolation, bool isLocked)
	{
		SetDimMagnitude(interpolation, isLocked);

		float scaleFactor = GetScaleFactor(interpolation);
		gameObject.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
	}

	public void SetDimMagnitude(float interpolation, bool isLocked)
    {
		// For unlocked cards, brightness runs from 0.25 at interpolation 0 to 1 at interpolation
		// 1, giving 0.625 at 0.5. Locked cards stay at 0.25 because both ends are 0.25. Mathf.Lerp
		// clamps its parameter, so values outside 0 to 1 act as the nearest end.
		float dimFactor = Mathf.Lerp(isLocked ? MinDimFactor : MaxDimFactor, MinDimFactor, 1f - interpolation);
		Color newColor = new Color(dimFactor, dimFactor, dimFactor);
		gameModeImage.color = newColor;
    }
	
	private float GetScaleFactor(float interpolation)
	{
		// Also clamped: interpolation 0 gives the non-focus scale and 1 gives the focus scale.
		return Mathf.Lerp(nonFocusScalingFactor, focusScalingFactor, interpolation);
	}
	#endregion //Methods
}
