/*
 * Drives three UIMenu instances from OnGUI to exercise menu switching: a menu is built when its
 * onFlag matches its ID and torn down when it stops matching. The create callbacks place UIUtil
 * elements into the menu's goList, and button callbacks change onFlag values to close or reopen
 * menus.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/*
 * ver 2 of UI2 
 * 
 * DEPRICATED
 * 
 */

public class UITest2 : MonoBehaviour {
	private UIUtil ui;
	int menuNum = 3;
	UIMenu[] mn;

	// Use this for initialization
	// we do not need Hashtable here, these figures would go into context 'ht'
	void Start () {
		ui = new UIUtil();
		// accessing the UI resources
		if (ui.CreateUI () > 0) {
			Debug.Log ("Unable to init UI - state=" + ui.state);
			// A null ui makes OnGUI return at once, so no menu is created if UIUtil could not
			// initialise.
			ui = null;
		}
		// The IDs here are 1, 3 and 5, so the starting flags 1, 0 and 5 show menus 0 and 2 and
		// keep menu 1 hidden until menu 3's button sets its flag to 3.
		mn = new UIMenu[menuNum];
		mn [0] = new UIMenu (1, createMenu1, updateMenu1, destroyMenu);
		mn [1] = new UIMenu (3, createMenu2, updateMenu, destroyMenu);
		mn [2] = new UIMenu (5, createMenu3, null, null);
		mn [0].onFlag = 1;
		mn [1].onFlag = 0;
		mn [2].onFlag = 5;
	}

	// called only from here to check loop, - without LevelCntroll,etc...
	void OnGUI() {
		if (ui == null) {
			return;
		}
		mn [0].update ();
		mn [1].update ();
		mn [2].update ();
	}

	private void createMenu1(UIMenu uim) {
		UIStyle us = new UIStyle ();
		if (us.state > 0) {
			Debug.Log ("**** ERROR **** UIStyle loading failed, some of prefabs ot found. state=" + us.state);
		}
		us.buttonTextColor = Color.red;
		us.textColor = Color.yellow;
		us.buttonTextColor = Color.blue;
		us.buttonImageColor = new Color (1f, 0f, 0f, 0.5f);
		us.spriteColor = new Color (0f, 1f, 0f, 0.2f);
		uim.goList.Add (ui.CreatePanel (0.2f, 0.2f, 0.6f, 0.6f, "panel1", "UIPrefabs/ReviewPanel1"));
		uim.goList.Add(ui.CreateText (0.2f, 0f, 0.6f, 0.4f, "text1", "Testing New UI 1",us));
		// canvas - bottom/middle
		uim.goList.Add(ui.CreateButton (0f, 0f, 0.2f, 0.1f, null, "Menu1", us, () => {
			Debug.Log(gameObject.name + "Menu1 button pressed");
			// Clearing this menu's own flag makes its next update call destroyMenu and remove its
			// objects.
			uim.onFlag = 0;
		}));
	}

	private void createMenu2(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.4f, 0.2f, 0.2f, 0.1f, "text1", "Testing New UI 2"));
		uim.goList.Add(ui.CreateButton (0.4f, 0.45f, 0.2f, 0.1f, null, "Menu2", () => {
			Debug.Log(gameObject.name + "Menu2 button pressed");
			uim.onFlag = 0;
		}));
	}

	private void createMenu3(UIMenu uim) {
		uim.goList.Add(ui.CreateButton (0.8f, 0.9f, 0.2f, 0.1f, "ButtonName3", "Menu3", () => {
			Debug.Log(gameObject.name + "Menu3 button pressed");
			// Restoring the flags reopens menus 0 and 1 if closed; menu 2 already matches and is
			// left as is.
			mn [0].onFlag = 1;
			mn [1].onFlag = 3;
			mn [2].onFlag = 5;
		}));
	}

	private void updateMenu1(UIMenu uim) {
		foreach (DictionaryEntry dre in uim.ht) {
			
		}
	}

	private void destroyMenu1(UIMenu uim) {
		Debug.Log ("Custom menu1 destroy called");
	}

	private void updateMenu(UIMenu uim) {
	}

	private void destroyMenu(UIMenu uim) {
		Debug.Log ("User level destroy menu called");
	}

	// provide f - between 0 and 1 only
	private float getX(float f) {
		// The input is clamped to 0..1, so f = 1.4 returns the full design width.
		if (f < 0f) {
			f = 0f;
		}
		if (f > 1f) {
			f = 1f;
		}
		return Context.getDesignWidth () * f;
	}
	private float getY(float f) {
		if (f < 0f) {
			f = 0f;
		}
		if (f > 1f) {
			f = 1f;
		}
		return Context.getDesignHeight () * f;
	}
}
