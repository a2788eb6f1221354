/*
 * Drives the GameScene camera and AR controls: it rotates the camera on touch drags or from a
 * slider, cycles the camera through three views, scales the game base from a slider, fades out the
 * AR instruction overlay, and gates AR mode behind a camera permission check. Update reads the
 * state that the UI callbacks set. The pointer down and up handlers and UpdateCameraBlock decide
 * whether a one-finger drag turns the camera around middlePosition. In multiplayer,
 * SetCameraRotatePoint moves that pivot to the local player's area. The point light ranges are
 * saved in Start so that SliderChangeValue can always scale from the original values.
 */
using Dallatix.UI;
using AlertPopup = Dallatix.UI.AlertPopup;
using System;
using System.Collections.Generic;
using Dallatix.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using static Dallatix.Core.GameUtil;
using static Dallatix.Core.FrameworkConstant;

// This class handles the camera view change and camera drag for GameScene.
public class ARModeManager : MonoBehaviour
{

    /// <summary>
    /// Divides the caustics scale on ARKit devices; see SliderChangeValue.
    /// </summary>
    const float AR_KIT_SCALE_FACTOR = 0.03f;
    /// <summary>
    /// Halves the base slider value on ARKit devices before anything is scaled.
    /// </summary>
    const float arKitSliderScale = 0.5f;

    public Transform imageTarget;
    
    public GameObject gameBase;
    public Button arButton;
    public Button firstPersonButton;
    public GameObject spaceman;

    public GameObject[] toggleIcon;

    public Camera perspectiveCamera;
    public Canvas canvas;
    public Slider baseSlider;
    bool isArMode = false;

    int cameraView = 0;// 2 = 3rd person, 1 = 1st person, 0 = default view

    public GameObject player;
    public Slider cameraRotateSlider;

    /// <summary>
    /// The slider value at the last RotateCamera call, so only the change since then is applied.
    /// </summary>
    float lastCameraRotation;
    Vector3 minCameraPositionBoundry;
    Vector3 minCameraRotationBoundry;
    Vector3 maxCameraPositionBoundry;
    Vector3 maxCameraRotationBoundry;
    /// <summary>
    /// Each boundary pose is captured the first time the slider reaches its end, and the camera
    /// snaps back to it on later visits.
    /// </summary>
    bool isMinBoundarySet = false;
    bool isMaxBoundarySet = false;
    public float speed = 5.0f;
    float angleOfRotation = 90f;
    /// <summary>
    /// Starts blocked, so touch drags do nothing until UpdateCameraBlock(false) is called.
    /// </summary>
    bool blockCameraDrag = true;
    bool onPointerDown;

    public Renderer waterRenderer;

    // Tacker search image
    public Button openTrackerImageButton;
    public Text openTrackerImageButtonText;
    public GameObject openTrackerConfirmPanel;
    public Text openTrackerConfirmPanelCentreText;
    public Text openTrackerConfirmPanelConfirmText;

    public GameObject cameraSlider;

    public GameObject gameScnARObject;

    Vector3 originalGameBaseRotation;
    /// <summary>
    /// The pivot for touch rotation; the arrays below give one pivot per seat, indexed by the
    /// user's order in the room list.
    /// </summary>
    Vector3 middlePosition = new Vector3(8.5f, 0, 9);
    Vector3[] twoPlayerPositionArray = { new Vector3(5.5f, 0, 8), new Vector3(11.5f, 1, 8) };
    Vector3[] fourPlayerPositionArray = { new Vector3(5.5f, 0, 4.5f), new Vector3(11.5f, 1, 4.5f), new Vector3(11.5f, 1, 10.5f), new Vector3(5.5f, 1, 10.5f) };

    // AR instruction
    public Image arInstructionImg;
    public Image arInstructionMask;
    public Text arInstructionText;
    static readonly Color maskOriginalColor = new Color(0f, 0f, 0f, 150f / 255f);
    const float fadeOutAnimationLength = 3f;
    bool isARInstructionFadingOut;
    float arInstructionFadeOutTimer;
    
    [Header("Vuforia Object")]
    public Camera vuforiaCam;
    bool isTrackerFound;
    
    [Header("ARKit Object")]
    public FocusSquare focusSquareObj;
    /// <summary>
    /// Indices of gameBasePointLightRangeList match this list; Start fills it, and
    /// SliderChangeValue relies on that match.
    /// </summary>
    public List<Light> gameBasePointLightList = new List<Light>();
    List<float> gameBasePointLightRangeList = new List<float>();
    public Transform arKitEmptyParent;
    bool isARKitGameBaseFixed;
    
    // Start is called before the first frame update
    void Start()
    {        
        // Seeds the baseline so the first RotateCamera call only turns by the real change.
        lastCameraRotation = cameraRotateSlider.value;

        if (!GameDataCtx.isSinglePlayer) {
            // This enable other players rotate the camera at their middle place
            SetCameraRotatePoint();
        }

        this.waterRenderer.material.shader = Shader.Find("MK4/Mobile/Water");
        // Records each light's starting range once, so repeated slider changes scale from these
        // values and do not build on each other.
        foreach (var pointLight in gameBasePointLightList) {
            gameBasePointLightRangeList.Add(pointLight.range);
        }
    }

    void OnGUI() {
    }

    // Update is called once per frame
    void Update()
    {
        // Fades the image, text and mask toward clear over fadeOutAnimationLength seconds. For
        // example, 1.5 s into the fade the ratio is 0.5, so the colors are halfway.
        if (arInstructionMask.gameObject.activeSelf && isARInstructionFadingOut) {
            arInstructionFadeOutTimer += Time.deltaTime;

            if (arInstructionFadeOutTimer < fadeOutAnimationLength) {
                arInstructionImg.color = Color.Lerp(Color.white, Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
                arInstructionText.color = Color.Lerp(Color.white, Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
                arInstructionMask.color = Color.Lerp(maskOriginalColor , Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
            }
            else if (arInstructionFadeOutTimer > fadeOutAnimationLength) {
                arInstructionMask.gameObject.SetActive(false);
                this.isARInstructionFadingOut = false;
            }
        }
        
        // Do not allow drag camera when command is dragging
        if (CommandManager.instance.isAnyCommandDragging) {
            return;
        }
        
        // Touch drag and rotate
        if (isArMode)
        {
        }
        else
        {
            // Block dragging if blockDrag = true
            if (blockCameraDrag) {
                return;
            }

            if (!onPointerDown) {
                return;
            }

            // Controll rotation using just 1 finger in game
            if (Input.touchCount == 1) {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Moved) {
                    MonoBehaviour.print("middle position:::" + middlePosition);
                    perspectiveCamera.transform.RotateAround(middlePosition, Vector3.up, touch.deltaPosition.x * 0.25f);
                }
            }
        }
    }

    public void UpdateCameraBlock(bool blockCameraDrag) {
        // This make unity can active or disactive camera drag
        if (this.blockCameraDrag == blockCameraDrag) {
            return;
        }

        this.blockCameraDrag = blockCameraDrag;
        MonoBehaviour.print("block camera drag:::" + this.blockCameraDrag);
    }

    public void SetCameraRotatePoint() {
        int count = 0;
        int userInRoomCount = GameSocket.instance.GetUserInRoomCount();
        // Two-user rooms use the two-seat layout; any other count uses the four-seat layout.
        Vector3[] positionArray = (userInRoomCount == 2) ? twoPlayerPositionArray : fourPlayerPositionArray;
        List<GameSocket.UsersInRoomJson> userInRoom = GameSocket.instance.GetUsersInRoomJson();
        // count counts every user in the list, not just players, so the local player's pivot is
        // the one at their position in the room list.
        foreach (var user in userInRoom)
        {
            if (user.amsID == AccountManager.instance.AmsId)
            {
                // double check, i am player??
                if (user.role.Contains("player"))
                {
                    this.middlePosition = positionArray[count];
                }
            }

            count++;
        }
    }

    public void RotationPointerDown()
    {
        onPointerDown = true;
    }

    public void RotationPointerUp()
    {
        onPointerDown = false;
    }

    /// <summary>
    /// Turns the camera around the player by the slider change times 90 degrees. For example,
    /// moving the slider from 0.5 to 0.25 gives a delta of 0.25, which is 22.5 degrees.
    /// </summary>
    public void RotateCamera()
    {
        float currentValue = cameraRotateSlider.value;
        float valueDelta = lastCameraRotation - currentValue;

        lastCameraRotation = currentValue;

        perspectiveCamera.transform.RotateAround(player.transform.position, Vector3.up, valueDelta * angleOfRotation);

        // At either end of the slider, the first visit records the camera pose, and later visits
        // restore it, so small errors from repeated rotations cannot push the camera past the
        // ends.
        if (Mathf.Approximately(cameraRotateSlider.value,1f))
        {
            if (!isMaxBoundarySet)
            {
                maxCameraPositionBoundry = perspectiveCamera.transform.position;
                maxCameraRotationBoundry = perspectiveCamera.transform.eulerAngles;
                isMaxBoundarySet = true;
            }
            else
            {
                perspectiveCamera.transform.position = maxCameraPositionBoundry;
                perspectiveCamera.transform.eulerAngles = maxCameraRotationBoundry;
            }
        }
            
        else if (Mathf.Approximately(currentValue,0)) 
        {
            if (!isMinBoundarySet)
            {
                minCameraPositionBoundry = perspectiveCamera.transform.position;
                minCameraRotationBoundry = perspectiveCamera.transform.eulerAngles;
                isMinBoundarySet = true;
            }
            else
            {
                perspectiveCamera.transform.position = minCameraPositionBoundry;
                perspectiveCamera.transform.eulerAngles = minCameraRotationBoundry;
            }
        }
        
    }

    public void BackButton()
    {
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        SceneManager.LoadScene("StageMap");
    }

    public void IsShowArMode(bool _isShow)
    {
        // Multiplayer always hides the AR button, whatever is asked.
        if (!GameDataCtx.isSinglePlayer) {
            // multiplayer can't open ar mode, close the ar mode button
            arButton.gameObject.SetActive(false);
            return;
        }

        if (_isShow) {
            arButton.gameObject.SetActive(true);
            arButton.interactable = true;
        } else {
            arButton.gameObject.SetActive(false);
        }
    }

    public void OnArModeToggleClick() {
        // Only a granted permission enters AR; a refusal shows a popup whose confirm button opens
        // the settings app.
        Action<bool> onPermissionGranted = delegate(bool isPermissionGranted) {
            if (isPermissionGranted) {
                InitializeVuforia();

                ARModeToggle();
            } else {
                // Dialog asking user to enter setting page
                ShowNoPermissionAlertPopup(() =>
                {
                    // Enter Setting
                    GameUtil.instance.IosOpenSettingsApp();
                }, null);
            }
        };

        // Check of ios camera permission perform here
        GameUtil.instance.CheckPermissionGranted(PermissionType.Camera, onPermissionGranted);
        // The AR action is logged whatever the permission result turns out to be.
        MicroBehaviourManager.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.AR);
    }

    void ShowNoPermissionAlertPopup(Action onConfirmBtnClick, Action onCancelBtnClick)
    {
        // The flag stays set while the popup is showing, and each button clears it before calling
        // its own action.
        CommandManager.instance.isCameraPermissionOpen = true;
        // cancel button action
        Action cancel = () =>
        {
            CommandManager.instance.isCameraPermissionOpen = false;
            // Action checked
            if (onCancelBtnClick != null)
            {
                onCancelBtnClick();
            }
        };

        // on confirm button action
        Action confirm = () =>
        {
            CommandManager.instance.isCameraPermissionOpen = false;
            // Action checked
            if (onConfirmBtnClick != null)
            {
                onConfirmBtnClick();
            }
        };

        // Language checked
        string title = "NO_CAMERA_PERMISSION_TITLE";
        
        string[] desc = null;
        string msg = "PLEASE_ENABLE_CAMERA_SETTINGS";

        string typeKey = "APP_NAME_LC";

        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS) {
            typeKey = "APP_NAME_MERS";
        }

        string[] msgArgs = { LanguageManager.Instance.GetWord(typeKey) };

        List<AlertPopup.AlertPopupButtonDetails> btns = new List<AlertPopup.AlertPopupButtonDetails>();
        string cancelText = "CANCEL";
        AlertPopup.AlertPopupButtonDetails cancelBtn = new AlertPopup.AlertPopupButtonDetails(cancelText, StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, false, true, cancel);
        btns.Add(cancelBtn);

        string confirmText = "CONFIRM";
        AlertPopup.AlertPopupButtonDetails confirmBtn = new AlertPopup.AlertPopupButtonDetails(confirmText, StandardUIEnum.StandardButtonStyle.GeneralYellow_LC, true, true, confirm);
        btns.Add(confirmBtn);

        // Combine AlertPopupDetails
        AlertPopup.AlertPopupDetails details = new AlertPopup.AlertPopupDetails(title, desc, msg, msgArgs, btns);

        // Put it into alertpopup view with content provided
        AlertPopup.AlertPopupViewControllerBase viewController = CreateAlertPopupInstance(details);
        viewController.Show();
    }

    public void ARModeToggle()
    {
    }

    public void SliderChangeValue()
    {
        float modifiedScale = baseSlider.value;
        
        if (Dallatix.Core.GameUtil.IsSupportedARKit()) {
            modifiedScale *= arKitSliderScale;
        }

        float t = (modifiedScale - baseSlider.minValue) / (baseSlider.maxValue - baseSlider.minValue);
        float scale = 1 - (t * 0.9f);

        // ARKit scales the empty parent and the light ranges, while other devices scale only
        // gameBase.
        if (Dallatix.Core.GameUtil.IsSupportedARKit())
        {
            this.arKitEmptyParent.transform.localScale = new Vector3(modifiedScale, modifiedScale, modifiedScale);

            for (int i = 0; i < gameBasePointLightList.Count; i++)
            {
                gameBasePointLightList[i].range = modifiedScale * gameBasePointLightRangeList[i];
            }
            
            scale = scale / 10f / AR_KIT_SCALE_FACTOR;
        }
        else
        {
            gameBase.transform.localScale = new Vector3(modifiedScale, modifiedScale, modifiedScale);
        }

        waterRenderer.material.SetTextureScale("_Caustics", new Vector2(scale, scale));
    }

    /// <summary>
    /// Cycles the view 0, 1, 2, 0; the two spaceman-parented views turn the AR button off, and the
    /// default view turns it back on.
    /// </summary>
    public void ToggleCameraView()
    {
        cameraView += 1;
        if (cameraView >= 3) cameraView -= 3;

        if (cameraView == 1)
        {
            // Crystal game use this, but now our game is not crystal game,
            // so disable this ar button
            arButton.interactable = false;

            perspectiveCamera.transform.SetParent(spaceman.transform);
            perspectiveCamera.transform.localPosition = new Vector3(0f, 1.52f, 0.34f);
            perspectiveCamera.transform.localEulerAngles = Vector3.zero;
        }
        else if (cameraView == 2)
        {
            arButton.interactable = false;
            perspectiveCamera.transform.SetParent(spaceman.transform);
            perspectiveCamera.transform.localPosition = new Vector3(0f, 5.19f, -3.07f);
            perspectiveCamera.transform.localEulerAngles = new Vector3(47.25f, 0f, 0f);
        }
        else
        {
            arButton.interactable = true;
            // Unparenting with worldPositionStays false lets the local position that follows act
            // as a world position.
            perspectiveCamera.transform.SetParent(null, false);
            perspectiveCamera.transform.localPosition = StageMapManager.instance.cameraPosition[4];
            perspectiveCamera.transform.localEulerAngles = new Vector3(36.189f, 0f, 0f);
        }
    }

    public void HideARTrackerButton()
    {
        openTrackerImageButton.gameObject.SetActive(false);
    }

    public void TrackerButtonOnClick()
    {
        Debug.Log("TrackerButtonOnClick");
        openTrackerConfirmPanel.SetActive(true);
    }

    public void TrackerDialogGoOnClick()
    {
        Debug.Log("TrackerDialogGoOnClick");
        openTrackerConfirmPanel.SetActive(false);
        Application.OpenURL(GameDataConstant.arTrackerImageUrl);
    }

    public void TrackerDialogCancelOnClick()
    {
        Debug.Log("TrackerDialogCancelOnClick");
        openTrackerConfirmPanel.SetActive(false);
    }

    /// <summary>
    /// Unity's bool check on an object skips a reference that is unassigned or destroyed.
    /// </summary>
    public void SetARModeUIComponentInteractable(bool isInteractable) {
        if (arButton) {
            this.arButton.interactable = isInteractable;
        }
        
        if (baseSlider) {
            this.baseSlider.interactable = isInteractable;
        }
    }

    public bool GetIsARMode() {
        return isArMode;
    }

    /// <summary>
    /// Resets every color to fully visible, because a finished fade leaves them clear.
    /// </summary>
    public void ShowARInstruction() {
        this.isARInstructionFadingOut = false;
        
        this.arInstructionImg.color = Color.white;
        this.arInstructionText.color = Color.white;
        this.arInstructionMask.color = maskOriginalColor;
        this.arInstructionMask.gameObject.SetActive(true);
    }

    public void FadeOutARInstruction() {
        // Returns when the overlay is hidden or already fading, so a repeat call cannot restart
        // the timer.
        if (!this.arInstructionMask.gameObject.activeSelf || (this.arInstructionMask.gameObject.activeSelf && this.isARInstructionFadingOut)) {
            return;
        }

        this.isARInstructionFadingOut = true;
        this.arInstructionFadeOutTimer = 0f;
    }

    void InitializeVuforia()
    {
    }

    public bool GetIsTrackerFound() {
        return isTrackerFound;
    }

    public bool GetIsARKitGameBaseFixed() {
        return isARKitGameBaseFixed;
    }
}
