/*
 * Runs a step-by-step controller calibration scene. The user holds each stick to a prompted end
 * stop, and met1.setChan is given the ControlerData slot for that direction. Start builds one
 * UIMenu per stage with a create callback and an optional update callback, and OnGUI passes the
 * current stage to each of them on every GUI pass. Stages 2 to 5 poll the Meter1 instance, advance
 * when it reports a channel, and jump to stage 7 when it reports no movement. Stage 6 enables the
 * new mapping and offers Save, which stores the mapping text in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void create(UIMenu uim);
public delegate void update(UIMenu uim);
public delegate void destroy(UIMenu uim);

public class ControllerMenu : MonoBehaviour
{
	private Context ctx;
	private Quaternion rot;
	private Vector3 pos;
	private bool stickMoved;
	private float timer1;
	private float flag=1;
	private float timer2;
	/// <summary>
	/// Wait and sample times handed to met1.init when the Start button is pressed.
	/// </summary>
	private float stickWaitTime = 10;
	private float stickSampleTime = 0.1f;

	private Meter1 met1;
	private UIUtil ui;
	/// <summary>
	/// Eight slots are allocated, but only indices 0 to 6, for stages 1 to 7, are filled and
	/// updated.
	/// </summary>
	private int menuNum=8;
	private UIMenu [] mn;
	/// <summary>
	/// Current wizard stage, 1 to 7. Button and update callbacks change it, and OnGUI passes it to
	/// every menu.
	/// </summary>
	private int stage=1;
	private int cancelMenu;

	void Start(){
		ctx = Context.getContext();
		if (ctx == null) {
			return;
		}
		
		ctx.instantiateLandscape ();

		RenderSettings.ambientLight = new Color (0.5f,0.5f,0.5f);
		
		met1 = new Meter1 ();
		ctx.controllerType = 0.0f;

		ui = new UIUtil ();
		// A result above 0 from CreateUI means failure; mn then stays null, so OnGUI draws
		// nothing.
		if (ui.CreateUI () > 0.0f) {
			Debug.Log ("Unable to init UI - state=" + ui.state);
			ui = null;
			return;
		}

		Debug.Log ("UI Created");
		mn = new UIMenu[menuNum];
		mn[ 0] = new UIMenu(   1, new create(stage1), null, null);
		mn[ 1] = new UIMenu(   2, new create(stage2), new update(stage2Update), null);
		mn[ 2] = new UIMenu(   3, new create(stage3), new update(stage3Update), null);
		mn[ 3] = new UIMenu(   4, new create(stage4), new update(stage4Update), null);
		mn[ 4] = new UIMenu(   5, new create(stage5), new update(stage5Update), null);
		mn[ 5] = new UIMenu(   6, new create(stage6), null, null);
		mn[ 6] = new UIMenu(   7, new create(stage7), null, null);
	}
	
	private void setTimer1(float f) {
		timer1 = f;
	}
	private float getTimer1() {
		return timer1;
	}
	private void updateTimer1() {
		timer1 = timer1 - Time.deltaTime;
	}
	private void setTimer2(float f) {
		timer2 = f;
	}
	private float getTimer2() {
		return timer2;
	}
	private void updateTimer2() {
		timer2 = timer2 - Time.deltaTime;
	}
	
	void Update(){
		updateTimer1 ();
		updateTimer2 ();

		if (ctx != null)
			ctx.addMan.Update (Time.deltaTime, Context.LEVEL_PLAY, false);
		if (met1 != null) {
			met1.update (Time.deltaTime);
		}
		
		ctx = Context.getContext();
		if (ctx == null) {
			return;
		}
		if (ctx.ctl == null)
			return;

		// Escape sets controllerType to 2 when ctx.winFlag is above 0, otherwise to 0, and then
		// leaves. Unlike Cancel, it keeps ctlConnected and mainMenuSubmenu as they were.
		if (Input.GetKeyDown(KeyCode.Escape)){
			GUI.skin.GetStyle("Label").normal.textColor = new Color(1.0f,1.0f,1.0f,1.0f);
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			Application.LoadLevel (Context.LEVEL_MENU);
		}
	}
	
	void OnGUI(){
		if (ctx == null || mn == null)
			return;

		// Scales GUI drawn in design coordinates to the current screen size.
		GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (Screen.width / Context.getDesignWidth (), Screen.height / Context.getDesignHeight (), 1));		
		ctx.setGUIStyle();
		ctx.updateResolution ();

		if (stage == 0) {
			cancelMenu = 0;
		} else {
			cancelMenu = 7;//index into array - 7 is the last sub-menu - note no "back" button on this one
		}

		mn[ 0].update (stage);
		mn[ 1].update (stage);
		mn[ 2].update (stage);
		mn[ 3].update (stage);
		mn[ 4].update (stage);
		mn[ 5].update (stage);
		mn[ 6].update (stage);
	}

	/// <summary>
	/// Shown when met1.check reports -2 in any stick stage. Retry goes back to stage 1, so the
	/// whole sequence restarts.
	/// </summary>
	private void stage7(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.1f, null, "No stick movement detected"));

		uim.goList.Add(ui.CreateButton(0.4f, 0.8f, 0.2f, 0.1f, null, "Retry", delegate{
			stage = 1;
		}));

		// Cancel clears ctlConnected, so Controller.getAxis stops reading the mapped axes, and
		// returns to the controller selection submenu.
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));

	}
	
	private void stage1(UIMenu uim) {
		ctx.showControlSticks=0;

		uim.goList.Add(ui.CreateText (0.10f, 0.5f, 0.8f, 0.2f, null, "We need to examine and assign the controller controls."));

		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "Center all sticks, \nthen start the setup:"));

		uim.goList.Add(ui.CreateButton(0.4f, 0.8f, 0.2f, 0.1f, "button2", "Start", delegate{

			// directDrive 1 makes getAxis return chExt1 for channels 1 to 4. The values the stage
			// update callbacks set are therefore what getAxis hands out during calibration.
			met1.init(stickWaitTime, stickSampleTime);
			ctx.ctl.directDrive = 1;// allows the controller to be monitored
			ctx.showControlSticks=1;
			stage = 2;
		}));

		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
		
	}

	/// <summary>
	/// Stages 2 to 5 share one pattern. Each sets one of chExt1[1..4] to 1, polls met1.check, goes
	/// to stage 7 on -2, and on any channel of 0 or above calls setChan with this direction's slot,
	/// resets the meter and advances; other results keep waiting. Here channel 3 is driven and slot
	/// 2 is assigned, since slot n feeds channel n+1 in Controller.getAxis.
	/// </summary>
	private void stage2Update(UIMenu uim) {
		Controller.chExt1 [1] = 0.0f;
		Controller.chExt1 [2] = 0.0f;
		Controller.chExt1 [3] = 1.0f;
		Controller.chExt1 [4] = 0.0f;
		
		int chan = met1.check();
		
		if(chan == -2) {
			stage = 7;// failure - wont move
		} else if(chan >= 0) {
			met1.setChan(ctx,2);
			met1.reset();
			stage = 3;
		}
	}

	private void stage2(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "1. Hold LEFT stick full FORWARD"));
		
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
	}

	private void stage3Update(UIMenu uim) {
		Controller.chExt1 [1] = 0.0f;
		Controller.chExt1 [2] = 0.0f;
		Controller.chExt1 [3] = 0.0f;
		Controller.chExt1 [4] = 1.0f;
		
		int chan = met1.check();
		
		if(chan == -2) {
			stage = 7;// failure - wont move
		} else if(chan >= 0) {
			// Slot 3 feeds channel 4, matching the chExt1[4] driven above.
			met1.setChan(ctx,3);
			met1.reset();
			stage = 4;
		}
	}
		
	private void stage3(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "2. Hold LEFT stick full RIGHT"));
		
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
	}

	private void stage4Update(UIMenu uim) {
		Controller.chExt1 [1] = 0.0f;
		Controller.chExt1 [2] = 1.0f;
		Controller.chExt1 [3] = 0.0f;
		Controller.chExt1 [4] = 0.0f;
		
		int chan = met1.check();
		
		if(chan == -2) {
			stage = 7;// failure - wont move
		} else if(chan >= 0) {
			// Slot 1 feeds channel 2, matching the chExt1[2] driven above.
			met1.setChan(ctx,1);
			met1.reset();
			stage = 5;
		}
	}
		
	private void stage4(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "3. Hold RIGHT stick full FORWARD"));
		
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
	}

	private void stage5Update(UIMenu uim) {
		Controller.chExt1 [1] = 1.0f;
		Controller.chExt1 [2] = 0.0f;
		Controller.chExt1 [3] = 0.0f;
		Controller.chExt1 [4] = 0.0f;
		
		int chan = met1.check();
		
		if(chan == -2) {
			stage = 7;// failure - wont move
		} else if(chan >= 0) {
			// Slot 0 feeds channel 1, the last of the four stick directions.
			met1.setChan(ctx,0);
			met1.reset();
			stage = 6;
		}
	}
		
	private void stage5(UIMenu uim) {
		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "4. Hold RIGHT stick full RIGHT"));
		
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
	}

	/// <summary>
	/// The side effects run when this stage is built. The meter stops, the new mapping is enabled
	/// and direct drive is turned off, so with controllerType 1 getAxis now reads only ch1.
	/// </summary>
	private void stage6(UIMenu uim) {
		met1.stop ();
		ctx.cd.ctlConnected=1.0f;
		ctx.ctl.directDrive = 0.0f;
		ctx.controllerType = 1.0f;// turn them back on for testing

		uim.goList.Add(ui.CreateText (0.30f, 0.6f, 0.4f, 0.2f, null, "Control Sticks Assigned\nCheck the movement then Save"));

		// Start Again returns to stage 1, whose create turns showControlSticks off until Start is
		// pressed.
		uim.goList.Add(ui.CreateButton(0.30f, 0.8f, 0.15f, 0.1f, null, "Start Again", delegate{
			stage = 1;
		}));

		uim.goList.Add(ui.CreateButton(0.55f, 0.8f, 0.15f, 0.1f, null, "Save", delegate{

			// Save writes the 20-value mapping text under the key from getKey, the format
			// ControlerData.fromString reads back, and sets controllerDataExist to 1.
			ctx.controllerDataExist = 1f;
			Debug.Log ("saved=" + ctx.cd.toString());
			PlayerPrefs.SetString(ctx.cd.getKey(), ctx.cd.toString()); 
			PlayerPrefs.Save();
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSETUP;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
		
		uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.1f, 0.1f, "cancel", "Cancel", delegate {
			if (ctx.winFlag > 0.0f) {
				ctx.controllerType = 2;	
			} else {
				ctx.controllerType = 0;	
			}
			ctx.cd.ctlConnected=0;
			ctx.mainMenuSubmenu = Context.LEVEL_CTLSELECT;
			Application.LoadLevel (Context.LEVEL_MENU);
		}));
	}
}
