/*
 * Loads five UI prefabs (button, text, sprite, slider and input field) from Resources under one
 * path, and carries the colors a caller wants applied to them. The state field counts how many of
 * the five failed to load, so zero means all were found.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStyle {

	// loadable
	public string path = "UI/UIElements/";
	public float cwidth = 800;
	public float cheight = 600;
	public string btName = "Button";
	public string txtName = "Text";
	public string sprName = "SpriteWBTrans20";
	public string sliderName = "Slider";
	public string inputName = "InputField";

	// make sure new colours are not equal 'noColor' to be 'applicable'
	public static Color noColor = new Color (0.00123f,0f,0f,0f);
	public Color textColor = noColor;
	public Color buttonTextColor = noColor;
	public Color buttonImageColor = noColor;
	public Color spriteColor = noColor;
	public Color sliderColor = noColor;

	// not loadable - load from resources only
	public Button button_;
	public Text text_;
	public Sprite sprite_;
	public Slider slider_;
	public InputField input_;

	public int state=0;

	/* 
	 * load UI elements from Resources
	 */
	public UIStyle(string bn, string tn, string sn) {
		// A null argument keeps the default name, so new UIStyle(null, null, null) loads the same
		// prefabs as the parameterless constructor.
		if (bn != null) {
			btName = bn;
		}
		if (tn != null) {
			txtName = tn;
		}
		if (sn != null) {
			sprName = sn;
		}
		load ();
	}

	public UIStyle() {
		load ();
	}

	/// <summary>
	/// Each missing prefab adds one to state, so the result ranges from 0 to 5; a missing sprite
	/// and slider, for example, return 2.
	/// </summary>
	private int load() {
		button_ = Resources.Load<Button> (path + btName);
		if (button_ == null) {
			state = state + 1;
		}
		text_ = Resources.Load<Text> (path + txtName);
		if (text_ == null) {
			state = state + 1;
		}
		sprite_ = Resources.Load<Sprite> (path + sprName);
		if (sprite_ == null) {
			state = state + 1;
		}
		slider_ = Resources.Load<Slider> (path + sliderName);
		if (slider_ == null) {
			state = state + 1;
		}
		input_ = Resources.Load<InputField> (path + inputName);
		if (input_ == null) {
			state = state + 1;
		}
		return state;
	}
}
