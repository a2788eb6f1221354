// Stand-in for Unity's UnityEngine.UI: graphics and controls are plain holders of the values the
// scripts set; Button, Toggle, Slider, InputField, ScrollRect and Dropdown raise their events when
// the start delivers a click, a value or typed text. No layout or drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public Material materialForRendering => material;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        public virtual Texture mainTexture => null;
        /// <summary>
        /// Unity fades the CanvasRenderer's alpha over the duration and leaves color as it is; this
        /// stub writes the alpha into color at once and ignores duration and ignoreTimeScale.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
        /// <summary>
        /// Unity tweens the CanvasRenderer's color over the duration without changing color; here
        /// color is replaced at once and useAlpha is ignored.
        /// </summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = targetColor;
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public float GetAlpha() => alpha;
        public void SetAlpha(float a) => alpha = a;
        public bool cull { get; set; }
        /// <summary>
        /// The color is dropped here, while Unity's CanvasRenderer keeps it for drawing.
        /// </summary>
        public void SetColor(Color c) { }
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; }
        public int resizeTextMaxSize { get; set; }
        public float lineSpacing { get; set; } = 1;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool alignByGeometry { get; set; }
        /// <summary>
        /// Unity measures these from the font's glyphs and wrapping; this stub estimates half a
        /// font size per character and 1.2 font sizes per line.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
        public float preferredHeight => (text.Count(c => c == '\n') + 1) * fontSize * 1.2f;
        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class TextGenerator
    {
        readonly Text owner;
        public TextGenerator() { }
        internal TextGenerator(Text t) { owner = t; }
        /// <summary>
        /// Only newline characters count, with no wrapping, unlike Unity's generator, which reports
        /// the wrapped lines it laid out.
        /// </summary>
        public int lineCount => owner == null ? 0 : owner.text.Count(c => c == '\n') + 1;
        public int characterCount => owner?.text.Length ?? 0;
        public int characterCountVisible => characterCount;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        public Sprite sprite { get; set; }
        /// <summary>
        /// Unity keeps overrideSprite apart from sprite and shows it only while set; here setting
        /// it overwrites sprite.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public float alphaHitTestMinimumThreshold { get; set; }
        public override Texture mainTexture => sprite?.texture;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Outline : Shadow { }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class RectMask2D : UIBehaviour { }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; }
        public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        /// <summary>
        /// Unity's version also returns false under a parent CanvasGroup that is not interactable;
        /// this stub checks only the flag.
        /// </summary>
        public bool IsInteractable() => interactable;
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity ignores clicks other than the left button; this stub fires for any button.
            if (IsActive() && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; }
        ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup?.Unregister(this); toggleGroup = value; toggleGroup?.Register(this); }
        }

        public bool isOn
        {
            get => on;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            if (on && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
            if (notify) onValueChanged.Invoke(on);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !interactable) return;
            if (on && toggleGroup != null && !toggleGroup.allowSwitchOff) return;
            isOn = !on;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        public void RegisterToggle(Toggle t) => Register(t);
        public void UnregisterToggle(Toggle t) => Unregister(t);
        /// <summary>
        /// The other toggles are switched off through isOn, so they always raise onValueChanged,
        /// even after SetIsOnWithoutNotify; Unity skips those callbacks when sendCallback is false.
        /// </summary>
        internal void NotifyToggleOn(Toggle t) { foreach (Toggle o in toggles.ToArray()) if (o != t) o.isOn = false; }
        /// <summary>
        /// sendCallback is ignored here, unlike Unity.
        /// </summary>
        public void NotifyToggleOn(Toggle t, bool sendCallback) => NotifyToggleOn(t);
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public void SetAllTogglesOff() { foreach (Toggle t in toggles.ToArray()) t.isOn = false; }
        /// <summary>
        /// sendCallback is ignored; every toggle that goes off notifies.
        /// </summary>
        public void SetAllTogglesOff(bool sendCallback) => SetAllTogglesOff();
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public Direction direction { get; set; }
        RectTransform fillRef, handleRef;
        public RectTransform fillRect { get => PlaceholderReference(ref fillRef, "Fill"); set => fillRef = value; }
        public RectTransform handleRect { get => PlaceholderReference(ref handleRef, "Handle"); set => handleRef = value; }
        public float normalizedValue { get => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); set => this.value = minValue + value * (maxValue - minValue); }

        public float value
        {
            get => current;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float v) => Set(v, false);

        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, minValue, maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (current == v) return;
            current = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float current;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        public Direction direction { get; set; }
        public RectTransform handleRect { get; set; }
        /// <summary>
        /// numberOfSteps has no effect here, while Unity snaps the value to that many steps when it
        /// is above 1.
        /// </summary>
        public float value { get => current; set { float v = Mathf.Clamp01(value); if (v == current) return; current = v; onValueChanged.Invoke(v); } }

        public override void OnPointerDown(PointerEventData eventData) => MoveHandleTo(eventData.position);
        public void OnDrag(PointerEventData eventData) => MoveHandleTo(eventData.position);

        /// <summary>The handle follows the pointer along the bar, left to right across its rect.</summary>
        void MoveHandleTo(Vector2 screenPoint)
        {
            Rect bar = transform is RectTransform rt ? rt.rect : new Rect(-50, -50, 100, 100);
            // direction, size and the camera are ignored: the value is the pointer's local x
            // across the bar, so a point at three quarters of the width gives 0.75.
            value = (((Vector2)transform.InverseTransformPoint(screenPoint)).x - bar.xMin) / bar.width;
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 normalized = new Vector2(0, 1);
        RectTransform contentRef, viewportRef;
        Scrollbar horizontalRef, verticalRef;
        public RectTransform content { get => PlaceholderReference(ref contentRef, "Content"); set => contentRef = value; }
        public RectTransform viewport { get => PlaceholderReference(ref viewportRef, "Viewport"); set => viewportRef = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get => PlaceholderReference(ref horizontalRef, "Scrollbar Horizontal"); set => horizontalRef = value; }
        public Scrollbar verticalScrollbar { get => PlaceholderReference(ref verticalRef, "Scrollbar Vertical"); set => verticalRef = value; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get => normalized;
            set { if (normalized == value) return; normalized = value; onValueChanged.Invoke(value); }
        }

        public float horizontalNormalizedPosition { get => normalized.x; set => normalizedPosition = new Vector2(value, normalized.y); }
        public float verticalNormalizedPosition { get => normalized.y; set => normalizedPosition = new Vector2(normalized.x, value); }

        bool dragging;

        public void StopMovement() => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) => dragging = true;

        /// <summary>The content follows the finger: a drag up by the viewport's height scrolls from the top to the bottom, and a pull past an end overshoots it.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content != null) content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
            Rect view = viewport.rect;
            // Unity derives the position from the content's bounds within the viewport; this stub
            // takes it only from the drag delta over the viewport size, and reads viewport.rect
            // without a null check.
            normalizedPosition = new Vector2(normalized.x - (horizontal ? eventData.delta.x / view.width : 0), normalized.y - (vertical ? eventData.delta.y / view.height : 0));
        }

        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

        /// <summary>After a drag, an overshoot springs back within the ends.</summary>
        void LateUpdate()
        {
            // Unity springs back over time with elasticity and carries on with inertia; this stub
            // clamps at once and never uses velocity.
            if (!dragging && movementType != MovementType.Unrestricted)
                normalizedPosition = new Vector2(Mathf.Clamp01(normalized.x), Mathf.Clamp01(normalized.y));
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        /// <summary>
        /// Unity scrolls the content by scrollSensitivity here; this stub does nothing.
        /// </summary>
        public virtual void OnScroll(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4 }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        Text textRef;
        Graphic placeholderRef;
        public Text textComponent { get => PlaceholderReference(ref textRef, "Text"); set => textRef = value; }
        public Graphic placeholder { get => PlaceholderReference(ref placeholderRef, "Placeholder"); set => placeholderRef = value; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public bool shouldHideMobileInput { get; set; }
        public int caretPosition { get; set; }
        public bool multiLine => lineType != LineType.SingleLine;

        public string text
        {
            get => value;
            set => Set(value, true);
        }

        public void SetTextWithoutNotify(string v) => Set(v, false);

        void Set(string v, bool notify)
        {
            v ??= "";
            // Unity also filters the new text by contentType and characterValidation; this stub
            // only cuts it to characterLimit.
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (value == v) return;
            value = v;
            if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', v.Length) : v;
            if (notify) onValueChanged.Invoke(v);
        }

        /// <summary>What the start calls for typed text: each character as the keyboard gives it, then end of editing.</summary>
        public void TypeText(string typed)
        {
            isFocused = true;
            string v = "";
            foreach (char ch in typed)
            {
                // characterValidation and contentType are not applied per character as in Unity;
                // only onValidateInput filters.
                char c = onValidateInput != null ? onValidateInput(v, v.Length, ch) : ch;
                if (c != '\0') v += c;
            }
            text = v;
            isFocused = false;
            onEndEdit.Invoke(value);
        }

        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;
        public void ForceLabelUpdate() { }
        public void MoveTextEnd(bool shift) => caretPosition = value.Length;
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumberPad = 4, EmailAddress = 7 }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        int current;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        Text captionRef;
        public Text captionText { get => PlaceholderReference(ref captionRef, "Label"); set => captionRef = value; }
        public int value { get => current; set { int v = Math.Max(0, Math.Min(value, options.Count - 1)); if (v == current) return; current = v; RefreshShownValue(); onValueChanged.Invoke(v); } }
        public void AddOptions(List<string> o) => options.AddRange(o.Select(s => new OptionData(s)));
        public void AddOptions(List<OptionData> o) => options.AddRange(o);
        public void ClearOptions() { options.Clear(); current = 0; }
        public void RefreshShownValue() { if (captionText != null && current < options.Count) captionText.text = options[current].text; }
        /// <summary>
        /// Unity builds and opens or closes the option list; these do nothing here.
        /// </summary>
        public void Show() { }
        public void Hide() { }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100;
        public string sortingLayerName { get; set; } = "Default";
        public bool pixelPerfect { get; set; }
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// No hits are ever added, unlike Unity, which appends the graphics under the pointer.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1;
    }

    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        /// <summary>
        /// Unity reports the size computed from the children; this stub always gives 0.
        /// </summary>
        public float preferredWidth => 0;
        public float preferredHeight => 0;
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }
    }

    /// <summary>
    /// No child is arranged, unlike Unity.
    /// </summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>Stacks the active children downward from the top, each by its height (100 without a RectTransform) and the spacing.</summary>
        void LateUpdate()
        {
            // Unlike Unity, padding.left, padding.bottom, childAlignment, reverseArrangement and
            // the child size and expand flags are ignored, and position is set directly, not
            // through the layout rebuild.
            float y = -padding.top;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(child.localPosition.x, y, child.localPosition.z);
                y -= (child is RectTransform rt ? rt.sizeDelta.y : 100) + spacing;
            }
        }
    }

    /// <summary>
    /// The cells are never arranged, unlike Unity.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        /// <summary>
        /// Unity resizes the rect to its content here; these do nothing.
        /// </summary>
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1;
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// Unity asks the layout elements on the rect; this stub just returns its sizeDelta.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) => rect.sizeDelta.x;
        public static float GetPreferredHeight(RectTransform rect) => rect.sizeDelta.y;
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
