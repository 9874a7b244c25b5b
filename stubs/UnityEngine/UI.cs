// Stand-in for the game engine's uGUI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, Canvas and
// RectTransform): plain components that keep their values. A Button's onClick, a Slider's and an InputField's
// onValueChanged invoke their listeners; the host presses and types through them (Press, SetValue, Type).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // a copy (Instantiate) keeps no listener added by code
        internal UnityEventBase CopyPersistent() => (UnityEventBase)Activator.CreateInstance(GetType(), true);
        public abstract int listenerCount { get; }
        public abstract void RemoveAllListeners();
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) { if (a != null) calls.Add(a); }
        public void RemoveListener(UnityAction a) => calls.Remove(a);
        public override void RemoveAllListeners() => calls.Clear();
        public override int listenerCount => calls.Count;
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { if (a != null) calls.Add(a); }
        public void RemoveListener(UnityAction<T0> a) => calls.Remove(a);
        public override void RemoveAllListeners() => calls.Clear();
        public override int listenerCount => calls.Count;
        public void Invoke(T0 v) { foreach (UnityAction<T0> a in calls.ToArray()) a(v); }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class RectTransform : Transform
    {
        /// <summary>
        /// offsetMin and offsetMax are plain fields here, not kept in step with anchors,
        /// anchoredPosition and sizeDelta as Unity keeps them.
        /// </summary>
        public Vector2 anchorMin, anchorMax = Vector2.one, anchoredPosition, sizeDelta, pivot = new Vector2(0.5f, 0.5f), offsetMin, offsetMax;
        public Vector3 anchoredPosition3D { get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); set { anchoredPosition = new Vector2(value.x, value.y); } }
        /// <summary>
        /// rect comes from sizeDelta and pivot alone, ignoring anchors, so a stretched element
        /// reports only its sizeDelta; for example pivot (0.5, 0.5) and sizeDelta (100, 40) give x
        /// -50, y -20, 100 wide and 40 high.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(int axis, float size) { Vector2 s = sizeDelta; s[axis] = size; sizeDelta = s; }
        internal void CopyRect(RectTransform o)
        {
            anchorMin = o.anchorMin; anchorMax = o.anchorMax; anchoredPosition = o.anchoredPosition;
            sizeDelta = o.sizeDelta; pivot = o.pivot; offsetMin = o.offsetMin; offsetMax = o.offsetMax;
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public bool pixelPerfect, overrideSorting;
        public int sortingOrder;
        public Camera worldCamera;
        public float scaleFactor = 1f, planeDistance = 100f;
        /// <summary>
        /// Does nothing here, unlike Unity, which rebuilds the canvas layout.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasRenderer : Component { public void SetAlpha(float a) { } public void SetColor(Color c) { } }
    public class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : EventSystems.UIBehaviour, UIGraphicMarker
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// CrossFadeAlpha and CrossFadeColor change color at once and ignore the duration, unlike
        /// Unity, which fades the canvas renderer over time and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
        public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
        public void SetAllDirty() { }
    }
    public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite, overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect, fillCenter = true;
        public void SetNativeSize() { }
    }
    public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14, resizeTextMinSize = 10, resizeTextMaxSize = 40;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool resizeTextForBestFit, supportRichText = true;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
    }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        /// <summary>
        /// Falls back to the Image on the same object when targetGraphic is not an Image, unlike
        /// Unity, which gives only targetGraphic as an Image.
        /// </summary>
        public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
        public virtual void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// The host's press: the engine invokes onClick when the button is active and interactable.
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOn_;
        public bool isOn { get => isOn_; set { if (isOn_ == value) return; isOn_ = value; onValueChanged.Invoke(value); } }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public Direction direction;
        public RectTransform fillRect, handleRect;
        float value_;
        public float value
        {
            get => value_;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == value_) return;
                value_ = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue { get => Mathf.InverseLerp(minValue, maxValue, value_); set => value = Mathf.Lerp(minValue, maxValue, value); }
    }

    public class InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public LineType lineType;
        public ContentType contentType;
        public InputType inputType;
        public int characterLimit;
        public Text textComponent;
        public Graphic placeholder;
        public bool readOnly;
        public bool isFocused { get; private set; }
        string text_ = "";
        public string text
        {
            get => text_;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == text_) return;
                text_ = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() => isFocused = false;
        /// The host's typing: replaces the text, then ends the edit.
        public void Type(string s)
        {
            if (!isActiveAndEnabled || readOnly) return;
            text = s;
            onEndEdit.Invoke(text_);
        }
    }

    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight, scaleFactor = 1f;
    }
    public class GraphicRaycaster : EventSystems.BaseRaycaster { }
    public class LayoutElement : EventSystems.UIBehaviour { public float minWidth, minHeight, preferredWidth, preferredHeight; }
    public class ScrollRect : EventSystems.UIBehaviour { public RectTransform content; public Vector2 normalizedPosition; }
    public class Mask : EventSystems.UIBehaviour { public bool showMaskGraphic = true; }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { public bool IsActive() => isActiveAndEnabled; }
    public class BaseRaycaster : UIBehaviour { }
    public class BaseInputModule : UIBehaviour { }
    public class PointerInputModule : BaseInputModule { }
    public class StandaloneInputModule : PointerInputModule
    {
        public string horizontalAxis = "Horizontal", verticalAxis = "Vertical", submitButton = "Submit", cancelButton = "Cancel";
        public bool forceModuleActive;
    }
    public class TouchInputModule : PointerInputModule { public bool forceModuleActive; }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
        /// <summary>
        /// Both overloads always give false with no raycast, unlike Unity, which checks whether the
        /// pointer is over UI.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int id) => false;
    }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta;
        public int pointerId;
        public GameObject pointerPress;
        public PointerEventData(EventSystem es) { }
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        /// <summary>
        /// The scene name is its build index as text, unlike Unity, which gives the scene's own
        /// name.
        /// </summary>
        public string name => buildIndex.ToString();
        public bool isLoaded => true;
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static void LoadScene(int index) => EngineHost.RequestLevel(index);
        public static void LoadScene(string name) => EngineHost.RequestLevel(name);
        /// <summary>
        /// The Additive mode is ignored, so the level is requested the same way as a single load,
        /// unlike Unity, which adds the scene to those already loaded.
        /// </summary>
        public static void LoadScene(int index, LoadSceneMode mode) => EngineHost.RequestLevel(index);
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.loadedLevel };
        public static int sceneCount => 1;
    }
}
