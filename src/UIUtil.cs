/*
 * Builds a runtime Unity UI from code: CreateUI makes a screen-space canvas, a full-screen
 * transparent top panel and an event system, then the Create* methods place one element each on
 * that panel. Positions are given as fractions of the panel, with y measured from the top, and
 * each element sits inside its own full-stretch wrapper object. Elements are copied from prefabs
 * held in a UIStyle, falling back to the default style when none is passed. The shared state
 * counter gates the work: image, text, button, slider and input creation return null until
 * CreateUI has finished with no failures.
 */
using System;
using System.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIUtil
{

	/// <summary>
	/// Top panel that every created element is parented to; replaced on each CreateUI call.
	/// </summary>
	public GameObject panel;


	GameObject canvas;
	GameObject esystem;
	/// <summary>
	/// EventSystem component taken from esystem, held so CreateUI can count its absence as a
	/// failure.
	/// </summary>
	UnityEngine.EventSystems.EventSystem eclass;
	UnityEngine.UI.Button button_;
	UnityEngine.UI.Text text_;

	/// <summary>
	/// Style used whenever a Create* method receives a null style; CreateUI replaces it with a
	/// fresh UIStyle.
	/// </summary>
	UIStyle defStyle;

	/// <summary>
	/// Running counter that makes generated names unique when a caller passes a null name, shared
	/// by all element kinds.
	/// </summary>
	int k;

    private readonly String path = "UI/UIElements/";
    private readonly float cwidth  = 800.0f;
    private readonly float cheight = 600.0f;

    /// <summary>
    /// Layer 5 is Unity's built-in UI layer, given to the canvas and the top panel.
    /// </summary>
    private const int LayerUI = 5;
	/// <summary>
	/// Failure count from the last CreateUI; zero means ready. Starting at 1 keeps element creation
	/// blocked until CreateUI runs.
	/// </summary>
	public float state = 1.0f;

	public UIUtil()
	{
	}
	/// <summary>
	/// Rebuilds the UI from scratch and returns the failure count. Earlier objects are destroyed
	/// immediately so repeated calls leave no duplicate canvas or event system. Each missing piece
	/// adds one, and the new default style's own failure count is added last, so a return of 0
	/// means every object and prefab loaded.
	/// </summary>
	public float CreateUI() {

		UnityEngine.Object.DestroyImmediate(panel);
		UnityEngine.Object.DestroyImmediate(canvas);
		UnityEngine.Object.DestroyImmediate(esystem);
		panel = null;
		canvas = null;
		esystem = null;
		eclass = null;
        state = 0;

		canvas = this.CreateCanvas(null);
		if(canvas == null) {
			state++;
		}
		panel = this.CreateTopPanel(canvas.transform);
		if(panel == null) {
			state++;
		}
		esystem = this.CreateEventSystem(canvas.transform);
		if(esystem == null) {
			state++;
		}
		eclass = esystem.GetComponent<UnityEngine.EventSystems.EventSystem>();
		if(eclass == null) {
			state++;
		}
		defStyle = new UIStyle();
		if(defStyle.state > 0) {
			UnityEngine.Debug.Log("**** ERROR **** UIStyle loading failed, some of prefabs ot found. state=" + defStyle.state);
		}
		state += defStyle.state;
		return state;
	}
	public void setStyle(UIStyle style) {
		defStyle = style;
	}
	public UIStyle getStyle() {
		return defStyle;
	}

	/// <summary>
	/// Adds a sliced image from the style's sprite at fractional rect (x, y, w, h); the returned
	/// wrapper stretches over the whole panel while the inner "Image" child carries the position.
	/// </summary>
	public GameObject CreateImage(float x, float y, float w, float h, string name, UIStyle style) {

		// Blocked until CreateUI reports no failures.
		if(state > 0) {
			return null;
		}
		if(style == null) {
			style = defStyle;
		}

		GameObject image = new GameObject();
		if(name != null) {
			image.name = name;
		} else {
			k++;
			image.name = "ImageObject"+k;
		}
		image.transform.SetParent(panel.transform);

		RectTransform rImage = image.AddComponent<RectTransform>();
		rImage.anchorMin = new Vector2(0, 0);
		rImage.anchorMax = new Vector2(1, 1);
		rImage.anchoredPosition = new Vector2(0, 0);
		rImage.sizeDelta = new Vector2(0, 0);
		rImage.localScale = new Vector3(1f, 1f, 1f);

		GameObject child = new GameObject();
		child.name = "Image";
		child.transform.parent = image.transform;
		Image iImage = child.AddComponent<Image>();
		// Each image gets its own copy of the style's sprite.
		iImage.sprite = UnityEngine.Object.Instantiate(style.sprite_);
		iImage.type = UnityEngine.UI.Image.Type.Sliced;

		RectTransform rImage2 = child.GetComponent<RectTransform>();
		// Flips y to Unity's bottom-up anchors: x=0.1, y=0.2, w=0.3, h=0.1 gives anchorMin (0.1,
		// 0.7) and anchorMax (0.4, 0.8), leaving the top 20% of the panel above it.
		rImage2.anchorMin = new Vector2(x, 1-h-y);
		rImage2.anchorMax = new Vector2(x+w, 1-y);
		rImage2.localPosition.Set(0, 0, 0);
		rImage2.anchoredPosition3D = new Vector3(0, 0, 0);
		rImage2.localScale = new Vector3(1f, 1f, 1f);
		rImage2.localPosition.Set(0, 0, 0);
		rImage2.pivot = new Vector2(0.5f, 0.5f);
		rImage2.anchoredPosition = new Vector2(0, 0);
		// Zero size delta with zero anchored position makes the rectangle exactly fill its anchor
		// box, whatever the screen size.
		rImage2.sizeDelta = new Vector2(0, 0);

		// noColor acts as a marker meaning keep the prefab's own color.
		if(style.spriteColor != UIStyle.noColor) {
			iImage.color = style.spriteColor;
		}

		return image;
	}

	/// <summary>
	/// These overloads fill in the default name "Text" and a null style, unpacking a Rect into x,
	/// y, width and height as fractions.
	/// </summary>
	public GameObject CreateText(Rect rect, string txt) {
		return CreateText(rect, "Text", txt, null);
	}
	public GameObject CreateText(Rect rect, string name, string txt) {
		return CreateText(rect, name, txt, null);
	}
	public GameObject CreateText(Rect rect, string name, string txt, UIStyle style) {
		return CreateText(rect.x, rect.y, rect.width, rect.height, name, txt, style);
	}
	public GameObject CreateText(float x, float y, float w, float h, string name, string txt) {
		return CreateText(x, y, w, h, name, txt, null);
	}
	/// <summary>
	/// Same layout as CreateImage, but the inner child is a copy of the style's Text prefab renamed
	/// "Text" and given the caption.
	/// </summary>
	public GameObject CreateText(float x, float y, float w, float h, string name, string txt, UIStyle style) {
		if(state > 0) {
			return null;
		}
		if(style == null) {
			style = defStyle;
		}

		GameObject label = new GameObject();
		if(name != null) {
			label.name = name;
		} else {
			k++;
			label.name = "TextObject"+k;
		}
		label.transform.SetParent(panel.transform);
		
		RectTransform rImage = label.AddComponent<RectTransform>();
		rImage.anchorMin = new Vector2(0, 0);
		rImage.anchorMax = new Vector2(1, 1);
		rImage.anchoredPosition = new Vector2(0, 0);
		rImage.sizeDelta = new Vector2(0, 0);
		rImage.localScale = new Vector3(1f, 1f, 1f);

		Text labelText = UnityEngine.Object.Instantiate(style.text_);
		labelText.gameObject.name = "Text"; 
		labelText.transform.SetParent(label.transform);
		RectTransform rLabel = labelText.GetComponent<RectTransform>();
		rLabel.anchorMin = new Vector2(x, 1-h-y);
		rLabel.anchorMax = new Vector2(x+w, 1-y);
		rLabel.localPosition.Set(0, 0, 0);
		rLabel.anchoredPosition3D = new Vector3(0, 0, 0);
		rLabel.localScale = new Vector3(1f, 1f, 1f);
		rLabel.localPosition.Set(0, 0, 0);
		rLabel.pivot = new Vector2(0.5f, 0.5f);
		rLabel.anchoredPosition = new Vector2(0, 0);
		rLabel.sizeDelta = new Vector2(0, 0);
		labelText.text = txt;

		if(style.textColor != UIStyle.noColor) {
			labelText.color = style.textColor;
		}

		return label;
	}
	/// <summary>
	/// Shorter overloads default the name to "Button" and the style to null, which later becomes
	/// the default style.
	/// </summary>
	public GameObject CreateButton(Rect rect, string txt, UnityEngine.Events.UnityAction eventListner) {
		return this.CreateButton(rect, "Button", txt, null, eventListner);
	}
	public GameObject CreateButton(Rect rect, string name, string txt, UnityEngine.Events.UnityAction eventListner) {
		return this.CreateButton(rect, name, txt, null, eventListner);
	}
	public GameObject CreateButton(Rect rect, string txt, UIStyle style, UnityEngine.Events.UnityAction eventListner) {
		return this.CreateButton(rect, "Button", txt, style, eventListner);
	}
	public GameObject CreateButton(Rect rect, string name, string txt, UIStyle style, UnityEngine.Events.UnityAction eventListner) {
		return this.CreateButton(rect.x, rect.y, rect.width, rect.height, name, txt, style, eventListner);
	}
	public GameObject CreateButton(float x, float y, float w, float h, string name, string txt, UnityEngine.Events.UnityAction eventListner) {
		return this.CreateButton(x, y, w, h, name, txt, null, eventListner);
	}
	/// <summary>
	/// Wraps a copy of the style's button prefab; the click listener is attached directly and the
	/// caption goes into the first Text found under the button, so the prefab must contain one.
	/// </summary>
	public GameObject CreateButton(float x, float y, float w, float h, string name, string txt, UIStyle style, UnityEngine.Events.UnityAction eventListner) {

		if(state > 0) {
			return null;
		}
		if(style == null) {
			style = defStyle;
		}

		GameObject myButton = new GameObject();
		Button button = UnityEngine.Object.Instantiate(style.button_);
		button.transform.SetParent(myButton.transform);
		button.gameObject.name = "ButtonObject"; 
		myButton.transform.parent = panel.transform;
		if(name != null) {
			myButton.name = name;
		} else {
			k++;
			myButton.name = "ButtonObject"+k;
		}
		RectTransform rback = myButton.AddComponent<RectTransform>(); // parent :  base rect
		rback.anchorMin = new Vector2(0, 0);
		rback.anchorMax = new Vector2(1, 1);
		rback.anchoredPosition = new Vector2(0, 0);
		rback.sizeDelta = new Vector2(0, 0);
		rback.localPosition.Set(0, 0, 0);
		rback.localScale = new Vector3(1f, 1f, 1f);
		
		RectTransform r3 = button.GetComponent<RectTransform>();
		r3.anchorMin = new Vector2(x, 1-h-y);
		r3.anchorMax = new Vector2(x+w, 1-y);
		r3.localPosition.Set(0, 0, 0);
		r3.anchoredPosition3D = new Vector3(0, 0, 0);
		r3.localScale = new Vector3(1f, 1f, 1f);
		r3.localPosition.Set(0, 0, 0);
		
		button.onClick.AddListener(eventListner);
		Text label = button.GetComponentInChildren<UnityEngine.UI.Text>();
		label.text = txt;
		r3.pivot = new Vector2(0.5f, 0.5f);
		r3.anchoredPosition = new Vector2(0, 0);
		r3.sizeDelta = new Vector2(0, 0);

		if(style.buttonTextColor != UIStyle.noColor) {
			label.color = style.buttonTextColor;
		}
		// Button tint goes to the button's target image, separately from its text color.
		if(style.buttonImageColor != UIStyle.noColor) {
			button.image.color = style.buttonImageColor;
		}

		return myButton;
	}

	/// <summary>
	/// Places a copy of the style's slider prefab the same way as a button, subscribes the listener
	/// and then sets the starting value.
	/// </summary>
	public GameObject CreateSlider(float x, float y, float w, float h, string name, UIStyle style, float val, UnityEngine.Events.UnityAction<float> eventListner) {
		
		if(state > 0) {
			return null;
		}
		if(style == null) {
			style = defStyle;
		}
		
		// This local shadows the panel field, so the field is reached as this.panel below.
		GameObject panel = new GameObject();
		Slider slider = UnityEngine.Object.Instantiate(style.slider_);
		slider.transform.SetParent(panel.transform);
		slider.gameObject.name = "SliderObject"; 
		panel.transform.parent = this.panel.transform;
		if(name != null) {
			panel.name = name;
		} else {
			k++;
			panel.name = "SliderObject"+k;
		}
		RectTransform rback = panel.AddComponent<RectTransform>(); // parent :  base rect
		rback.anchorMin = new Vector2(0, 0);
		rback.anchorMax = new Vector2(1, 1);
		rback.anchoredPosition = new Vector2(0, 0);
		rback.sizeDelta = new Vector2(0, 0);
		rback.localPosition.Set(0, 0, 0);
		rback.localScale = new Vector3(1f, 1f, 1f);
		
		RectTransform r3 = slider.GetComponent<RectTransform>();
		r3.anchorMin = new Vector2(x, 1-h-y);
		r3.anchorMax = new Vector2(x+w, 1-y);
		r3.localPosition.Set(0, 0, 0);
		r3.anchoredPosition3D = new Vector3(0, 0, 0);
		r3.localScale = new Vector3(1f, 1f, 1f);
		r3.localPosition.Set(0, 0, 0);
		
		slider.onValueChanged.AddListener(eventListner);
		r3.pivot = new Vector2(0.5f, 0.5f);
		r3.anchoredPosition = new Vector2(0, 0);
		r3.sizeDelta = new Vector2(0, 0);

		// Assigned after the listener is attached, so the listener receives val when it differs
		// from the prefab's current value.
		slider.value = val;

		if(style.sliderColor != UIStyle.noColor) {
			slider.image.color = style.sliderColor;
		}
		
		return panel;
	}
	/// <summary>
	/// Same pattern for a copy of the style's input field prefab: the listener is attached before
	/// the initial text, so setting val can reach it as a change.
	/// </summary>
	public GameObject CreateInput(float x, float y, float w, float h, string name, UIStyle style, string val, UnityEngine.Events.UnityAction<string> eventListner) {
		
		if(state > 0) {
			return null;
		}
		if(style == null) {
			style = defStyle;
		}
		
		GameObject panel = new GameObject();
		InputField input = UnityEngine.Object.Instantiate(style.input_);
		input.transform.SetParent(panel.transform);
		input.gameObject.name = "InputFieldObject"; 
		panel.transform.parent = this.panel.transform;
		if(name != null) {
			panel.name = name;
		} else {
			k++;
			panel.name = "SliderObject"+k;
		}
		RectTransform rback = panel.AddComponent<RectTransform>(); // parent :  base rect
		rback.anchorMin = new Vector2(0, 0);
		rback.anchorMax = new Vector2(1, 1);
		rback.anchoredPosition = new Vector2(0, 0);
		rback.sizeDelta = new Vector2(0, 0);
		rback.localPosition.Set(0, 0, 0);
		rback.localScale = new Vector3(1f, 1f, 1f);
		
		RectTransform r3 = input.GetComponent<RectTransform>();
		r3.anchorMin = new Vector2(x, 1-h-y);
		r3.anchorMax = new Vector2(x+w, 1-y);
		r3.localPosition.Set(0, 0, 0);
		r3.anchoredPosition3D = new Vector3(0, 0, 0);
		r3.localScale = new Vector3(1f, 1f, 1f);
		r3.localPosition.Set(0, 0, 0);
		
		input.onValueChanged.AddListener(eventListner);
		r3.pivot = new Vector2(0.5f, 0.5f);
		r3.anchoredPosition = new Vector2(0, 0);
		r3.sizeDelta = new Vector2(0, 0);
		input.text = val;
		
		return panel;
	}

	/// <summary>
	/// Instantiates any prefab named by a Resources path and positions it like the other elements;
	/// it uses no style and runs regardless of state, but needs the top panel to exist.
	/// </summary>
	public GameObject CreatePanel(float x, float y, float w, float h, string name,
	string prefabPanelName) {
		
		GameObject customd = new GameObject();
		// Resources.Load resolves prefabPanelName relative to a Resources folder.
		GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabPanelName));
		panel.transform.SetParent(customd.transform);
		panel.gameObject.name = "CustomObject"; 
		customd.transform.parent = this.panel.transform;
		if(name != null) {
			customd.name = name;
		} else {
			k++;
			customd.name = "CustomObject"+k;
		}
		RectTransform rback = customd.AddComponent<RectTransform>(); // parent :  base rect
		rback.anchorMin = new Vector2(0, 0);
		rback.anchorMax = new Vector2(1, 1);
		rback.anchoredPosition = new Vector2(0, 0);
		rback.sizeDelta = new Vector2(0, 0);
		rback.localPosition.Set(0, 0, 0);
		rback.localScale = new Vector3(1f, 1f, 1f);
		
		RectTransform r3 = panel.GetComponent<RectTransform>();
		r3.anchorMin = new Vector2(x, 1-h-y);
		r3.anchorMax = new Vector2(x+w, 1-y);
		r3.localPosition.Set(0, 0, 0);
		r3.anchoredPosition3D = new Vector3(0, 0, 0);
		r3.localScale = new Vector3(1f, 1f, 1f);
		r3.localPosition.Set(0, 0, 0);

		r3.pivot = new Vector2(0.5f, 0.5f);
		r3.anchoredPosition = new Vector2(0, 0);
		r3.sizeDelta = new Vector2(0, 0);
		
		return customd;
	}

	/// <summary>
	/// The canvas scales with screen size against an 800x600 reference; matchWidthOrHeight 0.5
	/// weighs width and height equally, so a 1600x900 screen scales the UI by about 1.63, between
	/// the width ratio 2 and height ratio 1.5. The GraphicRaycaster lets UI graphics receive
	/// pointer events.
	/// </summary>
	private GameObject CreateCanvas(Transform parent) {
		GameObject can = new GameObject("Canvas");
		can.layer = LayerUI;
		RectTransform rect = can.AddComponent<RectTransform>();
		UnityEngine.Canvas canvas = can.AddComponent<UnityEngine.Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.pixelPerfect = true;
		
		CanvasScaler scaler = can.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = new Vector2(cwidth, cheight);
		scaler.screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		scaler.matchWidthOrHeight = 0.5f;
		
		GraphicRaycaster gr = can.AddComponent<GraphicRaycaster>();
		
		can.transform.SetParent(parent);
		
		return can;
	}
	/// <summary>
	/// Holds the EventSystem plus both a standalone module, reading the Horizontal and Vertical
	/// input axes, and a touch input module; a drag starts after 5 pixels of movement.
	/// </summary>
	private GameObject CreateEventSystem(Transform parent) {

		GameObject eventS = new GameObject("EventSystem");
	
		UnityEngine.EventSystems.EventSystem es = eventS.AddComponent<UnityEngine.EventSystems.EventSystem>();
		es.sendNavigationEvents = true;
		es.pixelDragThreshold = 5;
		
		 StandaloneInputModule sim = eventS.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
		sim.horizontalAxis = "Horizontal";
		sim.verticalAxis = "Vertical";
		
		TouchInputModule tim = eventS.AddComponent<UnityEngine.EventSystems.TouchInputModule>();
        		
		eventS.transform.SetParent(parent);
		
		return eventS;
	}
    
	/// <summary>
	/// Full-screen panel stretched over its parent with zero offsets; its Image has alpha 0, so it
	/// is invisible but still a graphic.
	/// </summary>
	private GameObject CreateTopPanel(Transform parent) {
		GameObject panel = new GameObject("Panel");
		panel.transform.SetParent(parent);
		panel.layer = LayerUI;
		RectTransform rect = panel.AddComponent<RectTransform>(); // parent :  base rect
		rect.anchorMin = new Vector2(0,0);
		rect.anchorMax = new Vector2(1, 1);
		rect.anchoredPosition3D = new Vector3(0, 0, 0);
		rect.anchoredPosition = new Vector2(0, 0);
		rect.offsetMin = new Vector2(0, 0);
		rect.offsetMax = new Vector2(0, 0);
		rect.localPosition = new Vector3(0, 0, 0);
		rect.sizeDelta = new Vector2(0, 0);
		rect.localScale = new Vector3(1f, 1f, 1f);

		CanvasRenderer renderer = panel.AddComponent<CanvasRenderer>();
		Image color = panel.AddComponent<Image>();
		color.color = new Color(0.5F, 0.5F, 0.5F, 0);
		return panel;
	}

}
