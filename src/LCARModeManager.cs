/*
 * Switches the game board between a normal perspective view and an augmented-reality view, using
 * ARKit placement when the device supports it and Vuforia image tracking otherwise. Turning AR on
 * goes through OnOffARMode, which gates on tutorial completion and a camera permission check, then
 * InitializeVuforia and ARModeToggle; SwitchOffARIfSwitchingOn turns it off directly through
 * ARModeToggle. The point-light ranges captured in Start are the shared baseline that ARModeToggle
 * restores and OnSliderChangeValue scales, and the slider also drives board scale, gravity and
 * water caustics. Vuforia tracking results arrive through OnTrackableStateChanged and are
 * rebroadcast as events, while Update runs the fade-out of the AR instruction overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LCARModeManager : MonoBehaviour, Vuforia.ITrackableEventHandler
{
    #region Property
    /// <summary>
    /// Extra divisor applied to the caustics scale on ARKit devices only, after the slider-derived
    /// scale has also been divided by 10.
    /// </summary>
    private const float AR_KIT_SCALE_FACTOR = 0.03f;
    public LCARModeView lcArMoreUiManager;
    public Transform imageTarget;
    public List<Light> gameBasePointLightList = new List<Light>();
    /// <summary>
    /// Original point-light ranges, filled once in Start in the same order as
    /// gameBasePointLightList; entry i belongs to light i, so the light list must not be reordered
    /// or grown after Start.
    /// </summary>
    private List<float> gameBasePointLightRangeList = new List<float>();
    public GameObject gameBase;
    public UnityEngine.Camera perspectiveCamera;

    public Renderer waterRenderer_Lv1Base;
    public Renderer waterRenderer_Lv2Base;

    public UnityEngine.UI.Button openTrackerImageButton;
    public UnityEngine.UI.Text openTrackerImageButtonText;
    public GameObject openTrackerConfirmPanel;
    public UnityEngine.UI.Text openTrackerConfirmPanelCentreText;
    public UnityEngine.UI.Text openTrackerConfirmPanelConfirmText;

    public event Action vuforiaTrackerFoundEvent;
    public event Action vuforiaTrackerLostEvent;
    public event Action arKitFixedEvent;
    public event Action arKitUnfixedEvent;
    #endregion Property

    #region Rotation part
    public GameObject cameraSlider;

    private float angleOfRotation = 90;
    /// <summary>
    /// Camera rotation pivot; keeps this default in single-player and Classroom mode, otherwise
    /// SetCameraRotatePoint replaces it.
    /// </summary>
    private Vector3 middlePosition = new Vector3(8.5f, 0, 9);
    // 2p mode position
    private Vector3[] twoPlayerPositionArray = {
        new Vector3(5.5f, 0, 8),
        new Vector3(11.5f, 1, 8)
    };
    // 4p mode position
    private Vector3[] fourPlayerPositionArray = {
        new Vector3(5.5f, 0, 4.5f),
        new Vector3(11.5f, 1, 4.5f),
        new Vector3(11.5f, 1, 10.5f),
        new Vector3(5.5f, 1, 10.5f)
    };
    #endregion Rotation part

    #region AR Kit part
    public GameObject gameScnARObject;
    private Vector3 originalGameBaseRotation;

    /// <summary>
    /// True while the AR view is on; only ARModeToggle flips it.
    /// </summary>
    private bool isArMode;
    private int cameraView;
    private Vector3 minCameraPositionBoundry;
    private Vector3 minCameraRotationBoundry;
    private Vector3 maxCameraPositionBoundry;
    private Vector3 maxCameraRotationBoundry;
    private bool isMinBoundarySet;
    private bool isMaxBoundarySet;

    private bool onPointerDown;

    /// <summary>
    /// Starting colour of the instruction mask; the fade in Update lerps from it to clear, and
    /// ShowARInstruction resets the mask to it.
    /// </summary>
    private static readonly Color maskOriginalColor = new Color(0, 0, 0, 150f / 255);
    public UnityEngine.UI.Image arInstructionImg;
    public UnityEngine.UI.Image arInstructionMask;
    public UnityEngine.UI.Text arInstructionText;
    private bool isARInstructionFadingOut;
    private float arInstructionFadeOutTimer;
    /// <summary>
    /// Fade-out duration in seconds used by Update.
    /// </summary>
    private const float fadeOutAnimationLength = 3f;
    #endregion AR Kit part

    [Header("Vuforia Object")]
    public Camera vuforiaCam;
    public Vuforia.TrackableBehaviour mTrackableBehaviour;
    /// <summary>
    /// Set by OnTrackableStateChanged and read through GetIsTrackerFound.
    /// </summary>
    private bool isTrackerFound;

    [Header("ARKit Object")]
    public Camera arKitCam;
    public Transform arKitCamParent;
    public FocusSquare focusSquareObj;
    public Transform arKitEmptyParent;
    /// <summary>
    /// Cleared when AR turns off; read through GetIsARKitGameBaseFixed.
    /// </summary>
    private bool isARKitGameBaseFixed;

    /// <summary>
    /// On ARKit devices the slider value is halved before it sets the board scale and light ranges.
    /// </summary>
    private const float arKitSliderScale = 0.5f;
    /// <summary>
    /// True from the moment the no-permission popup is built until either of its buttons is
    /// clicked.
    /// </summary>
    private bool isCameraPermissionOpen;

    #region LifeCycle
    /// <summary>
    /// Prepares exactly one AR backend. With a Vuforia camera assigned, the runtime is shut down if
    /// it is already running and the camera is hidden, so AR starts off. Otherwise the ARKit camera
    /// is re-parented to arKitCamParent at zero local offset, deactivated around the move and
    /// reactivated after it.
    /// </summary>
    void Start()
    {
        if (vuforiaCam)
        {
            if (Vuforia.VuforiaRuntime.Instance.HasInitialized)
            {
                Vuforia.VuforiaRuntime.Instance.Deinit();
            }
            vuforiaCam.gameObject.SetActive(value: false);
        }
        else if (arKitCam)
        {
            arKitCam.gameObject.SetActive(value: false);
            arKitCam.transform.SetParent(arKitCamParent);
            arKitCam.transform.localPosition = Vector3.zero;
            arKitCam.gameObject.SetActive(value: true);
        }
        if (gameScnARObject)
        { gameScnARObject.SetActive(false); }

        // Multiplayer rooms need a per-player rotation pivot.
        if (!GameDataCtx.isSinglePlayer)
        {
            SetCameraRotatePoint();
        }

        waterRenderer_Lv1Base.material.shader = Shader.Find("MK4/Mobile/Water");
        waterRenderer_Lv2Base.material.shader = Shader.Find("MK4/Mobile/Water");

        openTrackerImageButtonText.text = Singleton<LanguageManager>.instance.GetWord("AR_TRACKER_BUTTON_TEXT");
        openTrackerConfirmPanelCentreText.text = Singleton<LanguageManager>.instance.GetWord("AR_TRACKER_DIALOG_CENTRE_TEXT");
        openTrackerConfirmPanelConfirmText.text = Singleton<LanguageManager>.instance.GetWord("AR_TRACKER_DIALOG_CONFIRM_TEXT");

        //keep the setting of point light when ar on / off
        foreach (Light temp in gameBasePointLightList)
        {
            // Must run before any AR toggle or slider change, because both index this list by each
            // light's position.
            gameBasePointLightRangeList.Add(temp.range);
        }
    }


    /// <summary>
    /// Advances the instruction fade only while the mask is showing and FadeOutARInstruction has
    /// started it. Each frame the colours lerp by timer divided by 3 s, so at 1.5 s all three are
    /// halfway to clear. Once the timer passes 3 s the mask is hidden and the flag cleared, which
    /// also stops the timer from advancing.
    /// </summary>
    void Update()
    {
        if (arInstructionMask.gameObject.activeSelf && isARInstructionFadingOut)
        {
            arInstructionFadeOutTimer += Time.deltaTime;
            if (arInstructionFadeOutTimer < fadeOutAnimationLength)
            {
                arInstructionImg.color = Color.Lerp(Color.white, Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
                arInstructionText.color = Color.Lerp(Color.white, Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
                arInstructionMask.color = Color.Lerp(maskOriginalColor, Color.clear, arInstructionFadeOutTimer / fadeOutAnimationLength);
            }
            else if (arInstructionFadeOutTimer > fadeOutAnimationLength)
            {
                arInstructionMask.gameObject.SetActive(false);
                isARInstructionFadingOut = false;
            }
        }
    }

    #endregion LifeCycle

    #region Interface action
    /// <summary>
    /// Picks the local player's pivot from their position in the room's user list. The index counts
    /// every user, but the pivot is taken only where the entry matches this account and its role
    /// contains "player". Two users select the two-player array and any other count the four-player
    /// one; for example, with four users and the local player third in the list, middlePosition
    /// becomes (11.5, 1, 10.5).
    /// </summary>
    public void SetCameraRotatePoint()
    {
        if (GameConfig.GameMode == GameConfigEnum.GameMode.Classroom)
            return;
        int index = 0;
        int userCount = Singleton<LCGameSocket>.instance.GetUserInRoomCount();
        Vector3[] arrayToUse = userCount == 2 ? twoPlayerPositionArray : fourPlayerPositionArray;
        List<LCGameSocket.UsersInRoomJson> usersInRoomList = Singleton<LCGameSocket>.instance.GetUsersInRoomJson();
        foreach (LCGameSocket.UsersInRoomJson userInRoom in usersInRoomList)
        {
            if (userInRoom.amsID == Singleton<AccountManager>.instance.AmsId && userInRoom.role.Contains("player"))
            {
                middlePosition = arrayToUse[index];
            }
            index++;
        }
    }

    /// <summary>
    /// Pointer state for the rotation control; set here and cleared in OnRotationPointerUp.
    /// </summary>
    public void OnRotationPointerDown()
    {
        onPointerDown = true;
    }

    public void OnRotationPointerUp()
    {
        onPointerDown = false;
    }
    #endregion Interface action

    public void BackButton()
    {
        // The loading screen is shown before the load starts so it covers the scene change.
        GeneralLoadingScreen.instance.ShowLoadingScreen();
        UnityEngine.SceneManagement.SceneManager.LoadScene("StageMap");
    }

    public void IsShowArMode(bool isShow)
    {
        lcArMoreUiManager.ShowArModeButton(isShow);
    }

    [System.Obsolete]
    public void OnArModeToggleClick()
    {
        OnOffARMode();
    }

    /// <summary>
    /// Toggles AR in either direction, but only after the tutorial is complete. The permission
    /// result arrives in a callback. If granted, it initialises Vuforia (a no-op after the first
    /// time), toggles, and reports true. If denied, it opens the no-permission popup, whose confirm
    /// button opens the device settings, and reports false without toggling.
    /// </summary>
    public void OnOffARMode(Action<bool> onFinishedOnOff = null)
    {
        if (!LCInGameTutorial.instance.GetIsTutorialFlowCompleted())
        {
            print("AR mode toggle is blocked before completion of tutorial.");
            return;
        }

        Action<bool> onFinishCheckPermission = (isPermissionGranted) =>
        {
            if (isPermissionGranted)
            {
                InitializeVuforia();
                ARModeToggle();
                if (onFinishedOnOff != null)
                {
                    onFinishedOnOff(true);
                }
            }
            else
            {
                this.ShowNoPermissionAlertPopup(Singleton<Dallatix.Core.GameUtil>.instance.IosOpenSettingsApp, null);
                if (onFinishedOnOff != null)
                {
                    onFinishedOnOff(false);
                }

            }
        };
        Singleton<Dallatix.Core.GameUtil>.Instance.CheckPermissionGranted(Dallatix.Core.FrameworkConstant.PermissionType.Camera, onFinishCheckPermission);
        // The AR action is logged on every call that passes the tutorial check, whatever the
        // permission outcome.
        Singleton<MicroBehaviourManager>.instance.AddGeneralActionLog(MicroBehaviourEnum.InGameActionType.AR);
    }

    /// <summary>
    /// Builds and shows a two-button alert. Both caller actions are wrapped so that
    /// isCameraPermissionOpen returns to false before the caller's action runs, whichever button is
    /// pressed; null actions are allowed.
    /// </summary>
    private void ShowNoPermissionAlertPopup(Action onConfirmBtnClick, Action onCancelBtnClick)
    {
        isCameraPermissionOpen = true;
        Action onCancelBtnClickWithCloseAlert = () =>
        {
            isCameraPermissionOpen = false;
            if (onCancelBtnClick != null)
            {
                onCancelBtnClick();
            }
        };
        Action onConfirmBtnClickWithCloseAlert = () =>
        {
            isCameraPermissionOpen = false;
            if (onConfirmBtnClick != null)
            {
                onConfirmBtnClick();
            }
        };

        string titleKey = "NO_CAMERA_PERMISSION_TITLE";
        string[] titleParams = null;
        string messageKey = "PLEASE_ENABLE_CAMERA_SETTINGS";
        string appNameKey = "APP_NAME_LC";
        // The message takes the localised app name for the current game mode as its single
        // parameter.
        if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS)
        {
            appNameKey = "APP_NAME_MERS";
        }
        string[] messageParams = new string[] { Singleton<LanguageManager>.Instance.GetWord(appNameKey) };

        List<Dallatix.UI.AlertPopup.AlertPopupButtonDetails> buttonActionInfoList = new List<Dallatix.UI.AlertPopup.AlertPopupButtonDetails>();
        {
            var cancelButton = new Dallatix.UI.AlertPopup.AlertPopupButtonDetails(
                "CANCEL",
                StandardUIEnum.StandardButtonStyle.GeneralYellow_LC,
                false, true, onCancelBtnClickWithCloseAlert);
            buttonActionInfoList.Add(cancelButton);
        }
        {
            var confirmButton = new Dallatix.UI.AlertPopup.AlertPopupButtonDetails(
                "CONFIRM",
                StandardUIEnum.StandardButtonStyle.GeneralYellow_LC,
                true, true, onConfirmBtnClickWithCloseAlert);
            buttonActionInfoList.Add(confirmButton);
        }

        var alertProperties = new Dallatix.UI.AlertPopup.AlertPopupDetails(
            titleKey,
            titleParams,
            messageKey,
            messageParams,
            buttonActionInfoList,
            null,
            null);

        Dallatix.UI.AlertPopup.AlertPopupViewControllerBase alert = Dallatix.Core.GameUtil.CreateAlertPopupInstance(alertProperties);
        alert.Show();
    }

    /// <summary>
    /// Only ever turns AR off; if AR is already off, it does nothing.
    /// </summary>
    public void SwitchOffARIfSwitchingOn()
    {
        if (isArMode)
        {
            this.ARModeToggle();
        }
    }

    #region General AR Mode setting
    /// <summary>
    /// Flips isArMode and reconfigures the scene for the new state, but refuses to run if neither
    /// camera is assigned. Turning on hides the perspective camera, fog and camera slider. On ARKit
    /// devices it only records the board's rotation; on other devices it parents the board to the
    /// image target at a fixed local offset, scales it to the slider value, scales gravity, stops
    /// the water waves and shows the tracker button and scale slider. Turning off undoes these
    /// settings and restores the light ranges, particle ring, gravity and waves.
    /// </summary>
    private void ARModeToggle()
    {
        if (vuforiaCam == null && arKitCam == null)
        {
            Debug.LogError("AR mode manager is not set up properly in this game scene!");
            return;
        }
        isArMode = !isArMode;
        if (isArMode)
        {
            gameScnARObject.SetActive(true);
            cameraSlider.SetActive(false);
            lcArMoreUiManager.SwitchArButtonOn(true);
            if (Dallatix.Core.GameUtil.IsSupportedARKit())
            {
                originalGameBaseRotation = gameBase.transform.localEulerAngles;
            }
            else
            {
                vuforiaCam.gameObject.SetActive(true);
                // Passing false keeps the board's local transform values and applies them relative
                // to the image target; the next two lines then overwrite position and scale.
                gameBase.transform.SetParent(imageTarget, false);
                gameBase.transform.localPosition = new Vector3(0, 0.275f, -0.24f);
                gameBase.transform.localScale = new Vector3(lcArMoreUiManager.baseSlider.value, lcArMoreUiManager.baseSlider.value, lcArMoreUiManager.baseSlider.value);
                openTrackerImageButton.gameObject.SetActive(true);

                imageTarget.GetComponent<ARGameBaseTrackableEventHandler>().OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status.TRACKED, Vuforia.TrackableBehaviour.Status.NO_POSE);
                // Gravity is scaled by the target's y-scale and the slider value; for example, a
                // y-scale of 1 and a slider of 0.1 give -0.981.
                Physics.gravity = new Vector3(0f, -9.81f * imageTarget.transform.localScale.y * lcArMoreUiManager.baseSlider.value, 0f);
                waterRenderer_Lv1Base.material.SetFloat("_WaveScale", 0);
                waterRenderer_Lv1Base.material.SetTextureScale("_Caustics", new Vector2(1, 1));
                waterRenderer_Lv2Base.material.SetFloat("_WaveScale", 0);
                waterRenderer_Lv2Base.material.SetTextureScale("_Caustics", new Vector2(1, 1));
                lcArMoreUiManager.baseSlider.gameObject.SetActive(true);
            }
            RenderSettings.fog = false;
            perspectiveCamera.gameObject.SetActive(false);
        }
        else
        {
            // Turning off also hides the instruction overlay, even mid-fade.
            arInstructionMask.gameObject.SetActive(false);
            gameScnARObject.SetActive(false);
            cameraSlider.SetActive(true);
            openTrackerImageButton.gameObject.SetActive(false);
            if (!Dallatix.Core.GameUtil.IsSupportedARKit())
            {
                imageTarget.GetComponent<ARGameBaseTrackableEventHandler>().OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status.NO_POSE, Vuforia.TrackableBehaviour.Status.TRACKED);
                vuforiaCam.gameObject.SetActive(false);
            }
            lcArMoreUiManager.SwitchArButtonOn(false);
            gameBase.transform.SetParent(null, false);
            gameBase.transform.localPosition = new Vector3(8.55f, 7.54f, 2.34f);
            gameBase.transform.localScale = new Vector3(1, 1, 1);
            // Uses the rotation saved in the ARKit branch when AR was turned on.
            gameBase.transform.localEulerAngles = originalGameBaseRotation;
            //restore the light
            for (int i = 0; i < gameBasePointLightList.Count; i++)
            {
                // Returns each light to the range captured in Start, undoing the slider's scaling.
                gameBasePointLightList[i].range = gameBasePointLightRangeList[i];
            }

            // restore the ring to original state
            ParticleSystem[] particleSystems = gameBase.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                // Only the first particle system named Ring is reset; the loop stops after it.
                if (particleSystem.gameObject.name == "Ring")
                {
                    ParticleSystem.MainModule particleSystemMain = particleSystem.main;
                    particleSystemMain.gravityModifier = new ParticleSystem.MinMaxCurve(-0.02f);

                    ParticleSystemRenderer particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
                    particleSystemRenderer.maxParticleSize = 0.5f;
                    break;
                }
            }

            RenderSettings.fog = true;
            perspectiveCamera.gameObject.SetActive(true);
            lcArMoreUiManager.baseSlider.gameObject.SetActive(false);
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            ((SingleModeCodingGameManager)CodingGameManagerBase.Instance).GetCurrentInUseCommandManager().SetStartButton(false);

            waterRenderer_Lv1Base.material.SetFloat("_WaveScale", 0.3f);
            waterRenderer_Lv1Base.material.SetTextureScale("_Caustics", new Vector2(1f, 1f));
            waterRenderer_Lv2Base.material.SetFloat("_WaveScale", 0.3f);
            waterRenderer_Lv2Base.material.SetTextureScale("_Caustics", new Vector2(1f, 1f));

            isARKitGameBaseFixed = false;
        }
        // Logged for both directions of the toggle.
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "ar_button");
    }

    /// <summary>
    /// Applies the scale slider to the board, lights, gravity and water caustics. On ARKit the
    /// value is halved and applied to arKitEmptyParent. Otherwise it scales the board directly, and
    /// each light gets value × 100 × its original range, so a value of 0.01 leaves the lights at
    /// their AR-off range. The caustics scale is 1 − 0.9 × the value's fraction of the slider
    /// range, further divided by 10 and by 0.03 on ARKit. With min 0.01, max 0.1 and value 0.055,
    /// other devices get 0.55; ARKit uses 0.0275, a fraction of about 0.194, then 0.825, then 2.75.
    /// </summary>
    public void OnSliderChangeValue()
    {
        float sliderValue = lcArMoreUiManager.baseSlider.value;
        if (Dallatix.Core.GameUtil.IsSupportedARKit())
        {
            sliderValue *= arKitSliderScale;
        }
        float sliderRange = lcArMoreUiManager.baseSlider.maxValue - lcArMoreUiManager.baseSlider.minValue;
        float percentage = (sliderValue - lcArMoreUiManager.baseSlider.minValue) / sliderRange;
        float scale = 1 - percentage * 0.9f;
        if (Dallatix.Core.GameUtil.IsSupportedARKit())
        {
            arKitEmptyParent.transform.localScale = new Vector3(sliderValue, sliderValue, sliderValue);
            for (int i = 0; i < gameBasePointLightList.Count; i++)
            {
                gameBasePointLightList[i].range = sliderValue * gameBasePointLightRangeList[i];
            }
            scale = scale / 10f / AR_KIT_SCALE_FACTOR;
        }
        else
        {
            //Keep the light range look the same like AR off
            gameBase.transform.localScale = new Vector3(sliderValue, sliderValue, sliderValue);
            for (int i = 0; i < gameBasePointLightList.Count; i++)
            {
                gameBasePointLightList[i].range = sliderValue * 100f * gameBasePointLightRangeList[i];
            }
        }
        if (imageTarget != null)
        {
            // Gravity uses the raw slider value, not the value halved for ARKit.
            Physics.gravity = new Vector3(0f, -9.81f * imageTarget.transform.localScale.y * lcArMoreUiManager.baseSlider.value, 0f);
        }
        waterRenderer_Lv1Base.material.SetTextureScale("_Caustics", new Vector2(scale, scale));
        waterRenderer_Lv2Base.material.SetTextureScale("_Caustics", new Vector2(scale, scale));
    }

    public void HideARTrackerButton()
    {
        openTrackerImageButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only opens the confirmation panel; the tracker image link is opened from
    /// TrackerDialogGoOnClick.
    /// </summary>
    public void TrackerButtonOnClick()
    {
        Debug.Log("TrackerButtonOnClick");
        Singleton<PLLogManager>.instance.logEvent("Button", PLLog.TouchEventType.TouchEventTypeTouchUp, string.Empty, "print_ARTracker");
        openTrackerConfirmPanel.SetActive(true);
    }

    public void TrackerDialogGoOnClick()
    {
        Debug.Log("TrackerDialogGoOnClick");
        openTrackerConfirmPanel.SetActive(false);
        GameManager.OpenURL(GameDataConstant.arTrackerImageUrl, true, string.Empty);
    }

    public void TrackerDialogCancelOnClick()
    {
        Debug.Log("TrackerDialogCancelOnClick");
        openTrackerConfirmPanel.SetActive(false);
    }

    public void SetARModeUIComponentInteractable(bool isInteractable)
    {
        lcArMoreUiManager.ChangeArModeInteractable(isInteractable);
    }

    public bool GetIsARMode()
    {
        return this.isArMode;
    }

    /// <summary>
    /// Resets all three colours to their starting values and cancels any running fade before
    /// showing the overlay, so a repeat call starts from a fully visible state.
    /// </summary>
    public void ShowARInstruction()
    {
        isARInstructionFadingOut = false;
        arInstructionImg.color = Color.white;
        arInstructionText.color = Color.white;
        arInstructionMask.color = maskOriginalColor;
        arInstructionMask.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts the fade only if the mask is showing and not already fading, so repeated calls do not
    /// restart the timer.
    /// </summary>
    public void FadeOutARInstruction()
    {
        if (!arInstructionMask.gameObject.activeSelf || (arInstructionMask.gameObject.activeSelf && isARInstructionFadingOut))
        {
            return;
        }
        isARInstructionFadingOut = true;
        arInstructionFadeOutTimer = 0;
    }

    public bool GetIsCameraPermissionOpen()
    {
        return isCameraPermissionOpen;
    }
    #endregion General AR Mode setting

    #region Vuforia part
    /// <summary>
    /// Vuforia callback, registered in InitializeVuforia. DETECTED, TRACKED and EXTENDED_TRACKED
    /// count as found: the flag is set, the tracker button is hidden and vuforiaTrackerFoundEvent
    /// is raised. Every other status counts as lost and raises vuforiaTrackerLostEvent. The events
    /// fire on each call, even when the found state has not changed.
    /// </summary>
    public void OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status previousStatus, Vuforia.TrackableBehaviour.Status newStatus)
    {
        if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED || newStatus == Vuforia.TrackableBehaviour.Status.TRACKED || newStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            // target tracked
            isTrackerFound = true;
            Debug.Log("Tracker tracked");
            //hide the button
            HideARTrackerButton();
            // raise the event
            if (vuforiaTrackerFoundEvent != null)
            {
                vuforiaTrackerFoundEvent();
            }
        }
        else
        {
            // target lost
            isTrackerFound = false;
            Debug.Log("Tracker lost");

            // raise the event
            if (vuforiaTrackerLostEvent != null)
            {
                vuforiaTrackerLostEvent();
            }
        }
    }

    /// <summary>
    /// Runs only while the Vuforia runtime is uninitialised and a Vuforia camera is assigned, so
    /// later AR toggles skip it. The camera is active during init and component setup, then
    /// deactivated; ARModeToggle activates it again when AR turns on on a non-ARKit device.
    /// </summary>
    private void InitializeVuforia()
    {
        bool vuforiaHasInit = Vuforia.VuforiaRuntime.Instance.HasInitialized;
        if (!vuforiaHasInit && vuforiaCam != null)
        {
            vuforiaCam.gameObject.SetActive(true);
            Vuforia.VuforiaRuntime.Instance.InitVuforia();
            vuforiaCam.GetComponent<Vuforia.VuforiaBehaviour>().enabled = true;
            vuforiaCam.GetComponent<ARCameraFocusController>().RegisterCallBack();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
            vuforiaCam.gameObject.SetActive(false);
        }
    }

    public bool GetIsTrackerFound()
    {
        return isTrackerFound;
    }
    #endregion Vuforia part

    #region AR Kit part
    public bool GetIsARKitGameBaseFixed()
    {
        return isARKitGameBaseFixed;
    }
    #endregion AR Kit part
}
