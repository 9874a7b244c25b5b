/*
 * Runs the in-play screen of a flight, boat and car sim: it builds the on-screen menus, drives
 * per-frame label updates, times the balloon and target games, toggles autopilot panels and reacts
 * to crashes. Start counts the load, and Update defers building until the ad manager allows it,
 * then calls init once. init spawns the model and landscape, applies the stored autopilot values
 * and registers each UIMenu with a create and an optional update delegate. After that, the int
 * flag fields decide which menus Update shows each frame. Button delegates flip those flags and
 * shared Context values, freezing time with Time.timeScale while an autopilot panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelMenu : MonoBehaviour
{

	[SerializeField]
	private Context ctx;
	UIUtil ui = null;

	/// <summary>
	/// Menu slots indexed by fixed numbers; init fills 0–3 and 5–10 and Update drives exactly
	/// those, so a new menu needs a slot here, in init and in Update.
	/// </summary>
	UIMenu[] mn;
	private int menuNum = 20;
	/// <summary>
	/// Show/hide switches passed to UIMenu.update each frame; 1 means the menu should be up and 0
	/// hidden.
	/// </summary>
	private int showMenuFlag;
	private int recButtonFlag = 1;
	private int boatBallMenuFlag;
	private int boatMazeMenuFlag;

	private Quaternion rot;
	private Vector3 pos;
	private bool stickMoved;

	/// <summary>
	/// Static, so the best balloon or target time survives a Reset that reloads the play level; 999
	/// is the "no time yet" value that the result text checks for.
	/// </summary>
	static float bestTime = 999;
	private float time1 = 0;
	/// <summary>
	/// Cleared to 0 whenever a balloon mode (7 or 8) runs its per-frame menu logic.
	/// </summary>
	private float flag = 1;
	/// <summary>
	/// Float used as a bool: 0 until init has run (or given up on the UI), 1 afterwards.
	/// </summary>
	private float inited = 0;

	private int apPlaneMenuFlag;
	private int apHeliMenuFlag;
	private int afterCrashMenuFlag;
	/// <summary>
	/// Public static constants that nothing else here reads.
	/// </summary>
	public static int M_APSETTINGS1 = 1;
	public static int M_APSETTINGS2 = 2;

	private ModelControl mc;
	/// <summary>
	/// Play mode picked in init from the model's load method, transform state, subtype and game
	/// type; it decides which buttons mainMenu builds and how mainMenuUpdate labels them.
	/// </summary>
	private int mode;
	private WorldControl wc;
	private int i;
	/// <summary>
	/// Balloon/target game phase: 0 before setup, 5 during the countdown, 1 while the run is timed,
	/// 2 once a result is recorded.
	/// </summary>
	private float start;
	private int lev;
	private int mainMenuFlag;
	private int speedTextFlag;
	private int ctrlHelpFlag;
	private float showHelpTimer;
	private int ctrlHelpPanelFlag;
	private float skill;
	/// <summary>
	/// Seconds since a crash was handled; -1 means no crash is being timed, and handleModelCrash
	/// starts it at 0.
	/// </summary>
	private float time = -1;

	/// <summary>
	/// Label prefixes for the five transform buttons; mainMenuUpdate appends each conversion amount
	/// as a percentage.
	/// </summary>
	private string stMode1 = "He:";
	private string stMode2 = "Pl:";
	private string stMode3 = "Bt:";
	private string stMode4 = "Ca:";
	private string stMode5 = "Dr:";
	private string stat1 = "";
	private string stat2 = "";
	private string stat3 = "";
	private string stat4 = "";
	private string stat5 = "";
	/// <summary>
	/// Seconds the controls help panel stays up after init; the Help button instead gives it 60.
	/// </summary>
	private float showHelpTime = 10;

	ScreenShot pic = new ScreenShot();


	/// <summary>
	/// Runs before the first Update and leaves the camera clearing nothing; init later switches it
	/// to the skybox once the scene is built.
	/// </summary>
	void Start()
	{
		inited = 0;
		ctx = Context.getContext();
		// Counts this scene load for the ad manager before anything is built; the log line then
		// shows that count next to purchase and usage totals.
		ctx.addMan.loadCount++;
		GameObject.Find("GameCamera").GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
		UnityEngine.Debug.Log(" totalPurch=" + ctx.totalPurchased + " addFreq=" + ctx.addMan.addFreq + " loadCount=" + ctx.addMan.loadCount + " TotalUseTime=" + ctx.getTotalUseTime());

	}

	/// <summary>
	/// One-time setup that Update calls while inited is 0. Order matters: the model must exist
	/// before getAPValues/setAPValues push autopilot values to its receivers and before
	/// ModelControl is fetched. If CreateUI reports failure, inited is still set so setup is not
	/// retried, mn stays null and Update returns early on every frame.
	/// </summary>
	void init()
	{

		start = 0;
		GameObject.Find("GameCamera").GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;
		ctx = Context.getContext();
		// With no context, inited stays 0, so Update tries again next frame.
		if (ctx == null)
			return;

		ctx.lakeLevel = ctx.lakeLevelStart;
		ctx.instantiateModel();
		ctx.instantiateLandscape();
		timeSecF=0;
		time1 = 0;
		// Copies the in-play stick preference into the live setting; OnDestroy clears the live one
		// again.
		ctx.showControlSticks = ctx.showInplaySticks;
		// Loads the stored autopilot settings and writes them straight back, which also pushes
		// them to the new model's receivers.
		getAPValues();
		setAPValues();


		RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
		// The final true argument is passed only from here; Update passes false on every frame.
		ctx.addMan.Update(Time.deltaTime, Context.LEVEL_PLAY, true);

		ui = new UIUtil();
		if (ui.CreateUI() > 0)
		{
			UnityEngine.Debug.Log("Unable to init UI - state=" + ui.state);
			ui = null;
			inited = 1;
			return;
		}

		// Each UIMenu gets a builder delegate and, where its contents change over time, an update
		// delegate; slot 4 stays null.
		mn = new UIMenu[menuNum];
		mn[0] = new UIMenu(1, new create(recButton), new update(updateRecButton), null);
		mn[1] = new UIMenu(1, new create(showMenu), null, null);
		mn[2] = new UIMenu(1, new create(mainMenu), new update(mainMenuUpdate), null);
		mn[3] = new UIMenu(1, new create(speedTextMenu), new update(speedTextMenuUpdate), null);
		mn[5] = new UIMenu(1, new create(apPlaneMenu), new update(apPlaneMenuUpdate), null);
		mn[6] = new UIMenu(1, new create(apHeliMenu), new update(apHeliMenuUpdate), null);
		mn[7] = new UIMenu(1, new create(afterCrashMenu), null, null);
		mn[8] = new UIMenu(1, new create(boatBallMenu), null, null);
		mn[9] = new UIMenu(1, new create(boatMazeMenu), null, null);
		mn[10] = new UIMenu(1, new create(CtlHelpPanel), null, null);

		// The main menu, speed/height text and help panel start visible; the help panel closes
		// itself once showHelpTimer runs out.
		mainMenuFlag = 1;
		speedTextFlag = 1;
		recButtonFlag = 1;
		ctrlHelpPanelFlag = 1;
		showHelpTimer = showHelpTime;

		// Does nothing with its body empty; mainMenuUpdate also calls it.
		showCtlHelpCheck();

		mc = ctx.model.GetComponent<ModelControl>();


		// Mode choice: a loaded model with transform state 0 gives 1 for subtype 0, 3 for subtype
		// 2 and 10 otherwise; any other transform state gives 4. Load method 0 gives 5, which
		// becomes 7 or 8 for the two balloon game types. Example: loadMethod 1, transform state 2
		// → mode 4.
		if (ctx.getModelGameItem(ctx.curModel).loadMethod > 0)
		{
			if (ctx.modelTransState == 0)
			{
				if (ctx.getModelGameItem(ctx.curModel).modelSubType == 0)
					mode = 1;
				else if (ctx.getModelGameItem(ctx.curModel).modelSubType == 2)
					mode = 3;
				else
					mode = 10;
			}
			else
			{
				mode = 4;
			}
		}
		else
		{
			mode = 5;
			if (ctx.gType == Context.G_BALPOP1)
				mode = 7;
			if (ctx.gType == Context.G_BALPOP2)
				mode = 8;
		}

		inited = 1;
	}

	/// <summary>
	/// Original record-button and label colours, captured the first time recording is seen;
	/// default(Color) marks "not captured yet".
	/// </summary>
	Color recColor = new Color();
	Color recTextColor = new Color();


	/// <summary>
	/// Per-frame driver. Each return here skips all later steps: while the ad manager is in
	/// ADD_STATE3, nothing (including init) runs. After init, every menu is refreshed from its flag
	/// before the crash, Escape and game-timer logic.
	/// </summary>
	void Update()
	{
		ctx = Context.getContext();

		if (ctx == null)
			return;
		if (ctx.ctl == null)
			return;
		ctx.addMan.Update(Time.deltaTime, Context.LEVEL_PLAY, false);
		if (ctx.addMan.addState == ctx.addMan.ADD_STATE3)
			return;
		if (inited == 0)
			init();
		if (mn == null)
			return;

		// Forced to 0 every frame before the record menu is updated, whatever a button set it to.
		recButtonFlag = 0;
		mn[0].update(recButtonFlag);
		mn[1].update(showMenuFlag);
		mn[2].update(mainMenuFlag);
		mn[3].update(speedTextFlag);
		mn[5].update(apPlaneMenuFlag);
		mn[6].update(apHeliMenuFlag);
		mn[7].update(afterCrashMenuFlag);
		mn[8].update(boatBallMenuFlag);
		mn[9].update(boatMazeMenuFlag);
		mn[10].update(ctrlHelpPanelFlag);

		// Two seconds after a crash is handled, the play menus give way to the crash menu; this
		// keeps firing on each frame after that.
		if (time > 2)
		{
			hideMainMenu();
			afterCrashMenuFlag = 1;
		}

		// World control is looked up lazily and kept once found; mode 8 needs it for sector and
		// level state.
		if (wc == null)
			wc = ctx.getGX().getWorldControl();

		// time1 drives the 3-second start countdown in mainMenuUpdate; both timers use scaled
		// delta time, so they stop while the game is frozen.
		time1 = time1 + Time.deltaTime;
		showHelpTimer = showHelpTimer - Time.deltaTime;
		if (showHelpTimer < 0)
			ctrlHelpPanelFlag = 0;

		handleModelCrash();

		// Escape uses the same exit as the Home button.
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.LoadLevel(Context.LEVEL_MENU);

		menuState = ctx.gType;

		// Balloon run: the timer only advances while the run is active and balloons remain.
		// Example: balTot 5, balPop 5 → 0 remaining, so the run ends, lapTime takes the elapsed
		// seconds, and bestTime drops if lapTime is lower.
		if (menuState == Context.G_BALPOP1)
		{
			if (start == 1 && balTot - balPop > 0)
				timeSecF = timeSecF + Time.deltaTime;
			if (start == 1 && balTot - balPop <= 0)
			{
				start = 2;
				lapTime = timeSecF;
				if (lapTime < bestTime)
					bestTime = lapTime;
			}
		}

		// Target run: the timer advances every frame, even before the countdown ends. Clearing
		// every target marks the current sector done, and a result is only recorded once the world
		// control reports the whole level complete.
		if (menuState == Context.G_BALPOP2)
		{
			// Returns before timeSec is refreshed below.
			if (wc == null)
				return;

			timeSecF = timeSecF + Time.deltaTime;

			if (start == 1 && balTot - balPop <= 0)
			{
				wc.curLevel.curSector.sectorCompleted = true;
				if (wc.curLevel.levelCompleted)
				{
					start = 2;
					lapTime = timeSecF;
					if (lapTime < bestTime)
						bestTime = lapTime;
				}
			}

		}
		// Whole seconds copied from the float timer.
		timeSec = (int)timeSecF;
	}

	/// <summary>
	/// Builds the crash menu that Update enables two seconds after a crash: a caption and three
	/// evenly spaced buttons. The model and field buttons load the purchase scene after seeding
	/// PurchaseMenu's static fields with the current selection.
	/// </summary>
	void afterCrashMenu(UIMenu uim)
	{
		ui.CreateText(0.4f, 0.5f, 0.2f, 0.1f, "crash", "Crash!");
		uim.topMargin = 0.7f;
		uim.rMargin = 0.19f;
		uim.lMargin = 0.19f;
		uim.bXSize = 0.2f;
		uim.bYSize = 0.1f;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(1, 3), "b1", "Try Another Model", delegate ()
				{
					PurchaseMenu.gInd = ctx.curModel;
					PurchaseMenu.gItems = ctx.modelItems;
					PurchaseMenu.type = 0;
					// The purchase scene opens on the current model's type.
					PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
					Application.LoadLevel(Context.LEVEL_PURCHASE);
				}));
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(2, 3), "b3", "Reset", delegate ()
				{
					Application.LoadLevel(Context.LEVEL_PLAY);
				}));
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(3, 3), "b2", "Try Another Field", delegate ()
			{
				PurchaseMenu.gInd = ctx.curLandscape;
				PurchaseMenu.gItems = ctx.landItems;
				PurchaseMenu.type = 1;
				// Picks the purchase tab from the field's flags; later checks override earlier
				// ones. Example: boat 0, heli 1, plane 0, car 0 → first 1, then 2. Boat 1 and car
				// 1 → 3, then 4.
				GameItem gi = ctx.getLandGameItem(ctx.curLandscape);
				if (gi.landBoatFlag == 0)
					PurchaseMenu.landTypeStart = 1;
				if (gi.landHeliFlag == 1 && gi.landPlaneFlag == 0 && gi.landBoatFlag == 0 && gi.landCarFlag == 0)
					PurchaseMenu.landTypeStart = 2;
				if (gi.landBoatFlag == 1)
					PurchaseMenu.landTypeStart = 3;
				if (gi.landCarFlag == 1)
					PurchaseMenu.landTypeStart = 4;
				Application.LoadLevel(Context.LEVEL_PURCHASE);
			}));
	}

	private void boatBallMenu(UIMenu uim)
	{
	}

	private void boatMazeMenu(UIMenu uim)
	{
	}

	/// <summary>
	/// Builds the lone Show button that stays up after Hide; pressing it brings back the main menu,
	/// speed text and record button.
	/// </summary>
	void showMenu(UIMenu uim)
	{
		uim.goList.Add(ui.CreateButton(uim.getHRect(1, 0), null, "Show", delegate ()
			{
				showMenuFlag = 0;
				mainMenuFlag = 1;
				speedTextFlag = 1;
				recButtonFlag = 1;
				return;
			}));
	}

	void showCtlHelpCheck()
	{
	}


	/// <summary>
	/// Returns to the normal play UI and closes both autopilot panels and the crash menu; the
	/// autopilot Set On/Off buttons end with this.
	/// </summary>
	void showMainMenu()
	{
		showMenuFlag = 0;
		mainMenuFlag = 1;
		speedTextFlag = 1;
		recButtonFlag = 1;

		apHeliMenuFlag = 0;
		apPlaneMenuFlag = 0;
		afterCrashMenuFlag = 0;
	}

	/// <summary>
	/// Clears the play menus and help panel without raising the Show button, unlike the Hide
	/// button; the autopilot toggle and the crash timer use it.
	/// </summary>
	void hideMainMenu()
	{
		showMenuFlag = 0;
		mainMenuFlag = 0;
		speedTextFlag = 0;
		recButtonFlag = 0;
		ctrlHelpPanelFlag = 0;
	}


	void OnGUI_Balpop1()
	{
	}

	void OnGUI_Balpop2()
	{
	}

	void mainMenuUpdate(UIMenu uim)
	{
		showCtlHelpCheck();

		string gearName = "Gear";
		string flapsName = "Flaps";
		string smokeName = "Smoke";
		string ssticks = "";
		string camLabel = "123";
		string helpLabel = "";
		foreach (GameObject go in uim.goList)
		{
			if (go.name == "sticks")
			{
				if (ctx.showControlSticks == 0)
					ssticks = "NoStks";
				else
					ssticks = "Stks";
				uim.setBText("sticks", ssticks);
			}

			if (go.name == "help")
			{
				if (ctrlHelpPanelFlag == 1)
					helpLabel = "Help:On";
				else
					helpLabel = "Help:Off";
				uim.setBText("help", helpLabel);
			}

			if (go.name == "camera")
			{
				uim.setBText("camera", camLabel);
			}

		}

		// For modes 7 and 8, each element first hides the four boat7x* banners and then reshows
		// the one for the current phase. The start transitions (0→5, 5→1) are checked on each
		// pass, so they happen on the first element.
		foreach (GameObject go in uim.goList)
		{
			if (mode == 7)
			{
				flag = 0;
				// Setup: throttle is locked while the countdown runs, and time1 restarts it.
				if (start == 0)
				{
					ctx.ctl.LockThrottle(-1, 1);
					time1 = 0;
					start = 5;
				}
				if (go.name == "boat7x1")
					go.SetActive(false);
				if (go.name == "boat7x2")
					go.SetActive(false);
				if (go.name == "boat7x3")
					go.SetActive(false);
				if (go.name == "boat7x4")
					go.SetActive(false);

				if (start == 5)
				{
					if (go.name == "boat7x1")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Pop all balloons for the fastest time";
					}
					if (go.name == "boat7x2")
					{
						go.SetActive(true);
						// Countdown text: time1 0.0–0.99 shows 3, 1.4 shows 2, 2.5 shows 1, and
						// once time1 passes 3 the run starts with the timer at 0 and the throttle
						// lock changed.
						go.GetComponentInChildren<Text>().text = "Start: " + (3 - (int)time1);
					}
					if (time1 > 3)
					{
						start = 1;
						timeSecF = 0;
						ctx.ctl.LockThrottle(-0.5f, 0);
					}
				}

				if (start == 2)
				{
					string bt = "";
					string bNew = " - Reset for new run.";
					// Best time is only appended when one has been recorded, i.e. bestTime is no
					// longer the 999 default.
					if (bestTime != 999)
						bt = " Best time=" + bestTime.ToString("0.00");
					if (go.name == "boat7x3")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Your time=" + lapTime.ToString("0.00") + bt;
					}
				}


				// Rounds the timer down to hundredths (12.347 → 12.34), though the text below
				// formats timeSecF directly.
				float t = ((int)(timeSecF * 100));
				t = t / 100.0f;
				if (start == 1)
				{
					if (go.name == "boat7x4")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = " Balloons=" + (balTot - balPop) + " Seconds=" + timeSecF.ToString("0.00");
					}

				}

			}
			else if (mode == 8)
			{
				// Mode 8 needs world control for level and sector text; without it the whole
				// method returns, skipping the label updates below.
				if (wc == null)
					wc = ctx.getGX().getWorldControl();
				if (wc == null)
					return;
				if (go.name == "boat7x1")
					go.SetActive(false);
				if (go.name == "boat7x2")
					go.SetActive(false);
				if (go.name == "boat7x3")
					go.SetActive(false);
				if (go.name == "boat7x4")
					go.SetActive(false);
				flag = 0;
				if (start == 0)
				{
					ctx.ctl.LockThrottle(-1, 1);
					time1 = 0;
					start = 5;
				}
				if (start == 5)
				{
					if (go.name == "boat7x1")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Hit all targets to finish the sector";
					}
					if (go.name == "boat7x2")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Start: " + (3 - (int)time1);
					}
					if (time1 > 3)
					{
						start = 1;
						timeSecF = 0;
						ctx.ctl.LockThrottle(-0.5f, 0);
					}
				}

				if (start == 2)
				{
					string bt = "";
					string bNew = " - Reset for new run.";
					if (bestTime != 999)
						bt = " Best time=" + bestTime.ToString("0.00");
					if (go.name == "boat7x3")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Level" + wc.curLevel.level + " Completed. Time=" + lapTime.ToString("0.00") + bt;
					}
				}

				float t = ((int)(timeSecF * 100));
				t = t / 100.0f;
				if (start == 1)
				{
					// Sector index is read from world control each frame while the run is live.
					lev = ctx.getGX().getWorldControl().getSectorInd();
					if (go.name == "boat7x4")
					{
						go.SetActive(true);
						go.GetComponentInChildren<Text>().text = "Sector" + lev + " Targets: " + (balTot - balPop) + " Time=" + timeSecF.ToString("0.00");
					}

				}

			}

		}




		// Default labels for the right-hand toggles; heli models and active plane/heli transform
		// switches swap in other names.
		string throttleLabel = gearName;
		string idleupLabel = flapsName;


		if (ctx.model == null)
			return;

		if (mc == null)
			return;
		if (mc.modelType == ModelControl.MODELTYPE_HELI)
		{
			throttleLabel = "ThrHld";
			idleupLabel = "IdlUp";
		}

		// An active plane or heli transform switch overrides the model-type labels with shorter
		// ones.
		if (mc.transPlaneSwitch == 1)
		{
			throttleLabel = "Gr";
			idleupLabel = "Fl";
			smokeName = "Sm";
		}
		else if (mc.transHeliSwitch == 1)
		{
			throttleLabel = "THld";
			idleupLabel = "IdUp";
			smokeName = "Sm";
		}
		// smokeFlag 1 or 2 shows the level; 0 leaves the label at ":Off".
		string smokeLabel = smokeName + ":Off";
		if (mc.smokeFlag >= 0)
		{
			if (mc.smokeFlag == 1)
				smokeLabel = smokeName + ":1";
			if (mc.smokeFlag == 2)
				smokeLabel = smokeName + ":2";
		}

		if (ctx.throttleHold == 1)
			throttleLabel = throttleLabel + ":On";
		else
			throttleLabel = throttleLabel + ":Off";
		if (ctx.idleUp == 1)
			idleupLabel = idleupLabel + ":On";
		else
			idleupLabel = idleupLabel + ":Off";
		foreach (GameObject go in uim.goList)
		{
			// Mode 4 shows each transform conversion as a whole percentage (transHeliConv 0.756 →
			// "He:75"). The bl3–bl6 buttons are only active while the plane or heli switch is on,
			// and their labels are set through GetComponentInChildren(true) so hidden text is
			// still found.
			if (mode == 4)
			{
				if (go.name == "btr1")
					go.GetComponentInChildren<Text>().text = stMode1 + (int)(mc.transHeliConv * 100);
				if (go.name == "btr2")
					go.GetComponentInChildren<Text>().text = stMode2 + (int)(mc.transPlaneConv * 100);
				if (go.name == "btr3")
					go.GetComponentInChildren<Text>().text = stMode3 + (int)(mc.transBoatConv * 100);
				if (go.name == "btr4")
					go.GetComponentInChildren<Text>().text = stMode4 + (int)(mc.transCarConv * 100);
				if (go.name == "btr5")
					go.GetComponentInChildren<Text>().text = stMode5 + (int)(mc.transDroneConv * 100);
				if (mc.transPlaneSwitch == 1 || mc.transHeliSwitch == 1)
				{
					if (go.name == "bl3")
						go.SetActive(true);
					if (go.name == "bl4")
						go.SetActive(true);
					if (go.name == "bl5")
						go.SetActive(true);
					if (go.name == "bl6")
						go.SetActive(true);
				}
				else
				{

					if (go.name == "bl3")
						go.SetActive(false);
					if (go.name == "bl4")
						go.SetActive(false);
					if (go.name == "bl5")
						go.SetActive(false);
					if (go.name == "bl6")
						go.SetActive(false);
				}
				if (go.name == "bl4")
					go.GetComponentInChildren<Text>(true).text = throttleLabel;
				if (go.name == "bl5")
					go.GetComponentInChildren<Text>(true).text = idleupLabel;
				if (go.name == "bl6")
					go.GetComponentInChildren<Text>(true).text = smokeLabel;

			}
			else
			{
				if (go.name == "br1")
					go.GetComponentInChildren<Text>().text = throttleLabel;
				if (go.name == "br2")
					go.GetComponentInChildren<Text>().text = idleupLabel;
				if (go.name == "br3")
					go.GetComponentInChildren<Text>().text = smokeLabel;
			}
		}
	}

	/// <summary>
	/// Builds the main menu once, choosing which buttons exist from mode: the Hide, sticks and help
	/// buttons for every mode, then extra rows for modes 1, 4, 7 and 8. Labels left empty here are
	/// filled each frame by mainMenuUpdate.
	/// </summary>
	void mainMenu(UIMenu uim)
	{
		// Hide clears every play menu and raises the Show button so the player can bring them
		// back.
		uim.goList.Add(ui.CreateButton(uim.getHRect(1, 0), null, "Hide", delegate ()
			{
				showMenuFlag = 1;
				mainMenuFlag = 0;
				speedTextFlag = 0;
				recButtonFlag = 0;
				ctrlHelpPanelFlag = 0;
				boatBallMenuFlag = 0;
				boatMazeMenuFlag = 0;
			}));

		// Toggles the shared stick-display setting between 0 and 1; the label follows on the next
		// update.
		uim.goList.Add(ui.CreateButton(uim.getHRect(2, 0), "sticks", "", delegate ()
		{
			if (ctx.showControlSticks == 0)
			{
				ctx.showControlSticks = 1;
			}
			else
			{
				ctx.showControlSticks = 0;
			}
			return;
		}));

		// Reopening help resets its timer to 60 seconds; closing just clears the flag.
		uim.goList.Add(ui.CreateButton(uim.getHRect(3, 0), "help", "Help:On", delegate ()
		{
			if (ctrlHelpPanelFlag == 1)
			{
				ctrlHelpPanelFlag = 0;
			}
			else
			{
				ctrlHelpPanelFlag = 1;
				showHelpTimer = 60;
			}
			return;
		}));

		// The camera toggle button exists only for modes 1, 3 and 4 or heli models in mode 5, and
		// not when camMode is 4. It flips showCloseCam, which also gates the speed readout in
		// speedTextMenuUpdate.
		if (mode == 1 || mode == 3 || mode == 4 || (mode == 5 && ctx.mType == Context.M_HELI))
		{
			if (ctx.camMode != 4)
			{
				uim.goList.Add(ui.CreateButton(0.43f, 0.86f, 0.14f, 0.14f, "cam", "", new UIStyle("ButtonTransp0", null, null), delegate ()
				{
					if (ctx.showCloseCam)
					{
						ctx.showCloseCam = false;
					}
					else
					{
						ctx.showCloseCam = true;
					}
				}));
			}
		}


		uim.goList.Add(ui.CreateButton(uim.getVRect(1, 0), "bl1", "Home", delegate ()
		{
			Application.LoadLevel(Context.LEVEL_MENU);
		}));

		uim.goList.Add(ui.CreateButton(uim.getVRect(2, 0), "bl2", "Reset", delegate ()
		{
			Application.LoadLevel(Context.LEVEL_PLAY);
		}));

		string ap;

		// The autopilot button exists in modes 1 and 4. Pressing it flips autoPilotOn and its
		// label, then clears the main menu, freezes time and reloads every autopilot field,
		// autoPilotOn included, from the stored item. Transform state 0 picks the heli or plane
		// panel from the model's type; states 1 and 2 pick them directly. The panel's Set On/Off
		// buttons then unfreeze and return to the main menu.
		if (mode == 1 || mode == 4)
		{
			ap = "";
			if (autoPilotOn == 0)
				ap = "AP: Off";
			else
				ap = "AP: On";

			uim.goList.Add(ui.CreateButton(uim.getVRect(3, 0), "bl3", ap, delegate ()
			{
				if (autoPilotOn == 0)
				{
					autoPilotOn = 1;
				}
				else
				{
					autoPilotOn = 0;
				}
				if (autoPilotOn == 0)
					ap = "AP: Off";
				else
					ap = "AP: On";
				uim.setBText("bl3", ap);

				hideMainMenu();
				if (ctx.modelTransState == 0)
				{
					modelFreese(true);
					getAPValues();

					if (ctx.getModelGameItem(ctx.curModel).mType == Context.M_HELI)
						apHeliMenuFlag = 1;
					if (ctx.getModelGameItem(ctx.curModel).mType == Context.M_PLANE)
						apPlaneMenuFlag = 1;
				}
				if (ctx.modelTransState == 1 || ctx.modelTransState == 2)
				{
					modelFreese(true);
					getAPValues();
					if (ctx.modelTransState == 1)
						apHeliMenuFlag = 1;
					if (ctx.modelTransState == 2)
						apPlaneMenuFlag = 1;
				}
			}));

		}

		if (mode == 1)
		{
			// Throttle hold and idle-up are shared context toggles between 0 and 1.
			uim.goList.Add(ui.CreateButton(uim.getVRect(1, 1), "br1", "", delegate ()
			{
				if (ctx.throttleHold == 0)
				{
					ctx.throttleHold = 1;
				}
				else
				{
					ctx.throttleHold = 0;
				}
				return;
			}));

			uim.goList.Add(ui.CreateButton(uim.getVRect(2, 1), "br2", "", delegate ()
			{
				if (ctx.idleUp == 0)
				{
					ctx.idleUp = 1;
				}
				else
				{
					ctx.idleUp = 0;
				}
				return;
			}));


			// Smoke steps 0→1→2→0, starting the particle system at levels 1 and 2 and stopping it
			// at 0. The same cycle is repeated on bl6 for mode 4.
			uim.goList.Add(ui.CreateButton(uim.getVRect(3, 1), "br3", "", delegate ()
			{
				mc.smokeFlag++;
				if (mc.smokeFlag > 2)
					mc.smokeFlag = 0;
				if (mc.smokeFlag == 1)
					mc.smoke1System.Play();
				if (mc.smokeFlag == 0)
					mc.smoke1System.Stop();
				if (mc.smokeFlag == 2)
					mc.smoke1System.Play();
				return;
			}));
		}

		if (mode == 4)
		{
			// Each transform button works only if its bit is set in modelTransCapab (1, 2, 4, 8,
			// 16 in order). Picking a form sets its switch to 2 and all others to 0; pressing
			// again while it is above 0 sets it back to 0. The heli choice clears throttle hold
			// and idle-up, and the plane choice clears hold and sets idle-up.
			uim.goList.Add(ui.CreateButton(uim.getVRect(1, 1), "btr1", "He:0", delegate ()
				{
					if ((mc.modelTransCapab & 1) > 0)
					{
						if (mc.transHeliSwitch == 0)
						{
							mc.transHeliSwitch = 2;
							mc.transPlaneSwitch = 0;
							mc.transDroneSwitch = 0;
							mc.transBoatSwitch = 0;
							mc.transCarSwitch = 0;
							ctx.throttleHold = 0;
							ctx.idleUp = 0;
						}
						else if (mc.transHeliSwitch > 0)
						{
							mc.transHeliSwitch = 0;
						}
					}

				}));

			uim.goList.Add(ui.CreateButton(uim.getVRect(2, 1), "btr2", "Pl:100", delegate ()
				{
					if ((mc.modelTransCapab & 2) > 0)
					{
						if (mc.transPlaneSwitch == 0)
						{
							mc.transHeliSwitch = 0;
							mc.transPlaneSwitch = 2;
							mc.transDroneSwitch = 0;
							mc.transBoatSwitch = 0;
							mc.transCarSwitch = 0;
							ctx.throttleHold = 0;
							ctx.idleUp = 1;
						}
						else if (mc.transPlaneSwitch > 0)
						{
							mc.transPlaneSwitch = 0;
						}
					}

				}));

			uim.goList.Add(ui.CreateButton(uim.getVRect(3, 1), "btr3", "Bt:0", delegate ()
				{
					if ((mc.modelTransCapab & 4) > 0)
					{
						if (mc.transBoatSwitch == 0)
						{
							mc.transHeliSwitch = 0;
							mc.transPlaneSwitch = 0;
							mc.transDroneSwitch = 0;
							mc.transBoatSwitch = 2;
							mc.transCarSwitch = 0;
						}
						else if (mc.transBoatSwitch > 0)
						{
							mc.transBoatSwitch = 0;
						}
					}

				}));
			uim.goList.Add(ui.CreateButton(uim.getVRect(4, 1), "btr4", "Ca:0", delegate ()
				{
					if ((mc.modelTransCapab & 8) > 0)
					{
						if (mc.transCarSwitch == 0)
						{
							mc.transHeliSwitch = 0;
							mc.transPlaneSwitch = 0;
							mc.transDroneSwitch = 0;
							mc.transBoatSwitch = 0;
							mc.transCarSwitch = 2;
						}
						else if (mc.transCarSwitch > 0)
						{
							mc.transCarSwitch = 0;
						}
					}

				}));

			uim.goList.Add(ui.CreateButton(uim.getVRect(5, 1), "btr5", "Dr:0", delegate ()
				{
					if ((mc.modelTransCapab & 16) > 0)
					{
						if (mc.transDroneSwitch == 0)
						{
							mc.transHeliSwitch = 0;
							mc.transPlaneSwitch = 0;
							mc.transDroneSwitch = 2;
							mc.transBoatSwitch = 0;
							mc.transCarSwitch = 0;
						}
						else if (mc.transDroneSwitch > 0)
						{
							mc.transDroneSwitch = 0;
						}
					}

				}));


			uim.goList.Add(ui.CreateButton(uim.getVRect(4, 0), "bl4", "", delegate ()
			{
				if (ctx.throttleHold == 0)
				{
					ctx.throttleHold = 1;
				}
				else
				{
					ctx.throttleHold = 0;
				}
				return;
			}));

			uim.goList.Add(ui.CreateButton(uim.getVRect(5, 0), "bl5", "", delegate ()
			{
				if (ctx.idleUp == 0)
				{
					ctx.idleUp =1;
				}
				else
				{
					ctx.idleUp = 0;
				}
				return;
			}));



			uim.goList.Add(ui.CreateButton(uim.getVRect(6, 0), "bl6", "", delegate ()
			{
				mc.smokeFlag++;
				if (mc.smokeFlag > 2)
					mc.smokeFlag = 0;
				if (mc.smokeFlag == 1)
					mc.smoke1System.Play();
				if (mc.smokeFlag == 0)
					mc.smoke1System.Stop();
				if (mc.smokeFlag == 2)
					mc.smoke1System.Play();
				return;
			}));
		}

		if (mode == 7)
		{
			// Balloon game banners; mainMenuUpdate hides or shows them and sets their text by game
			// phase. Start skips the countdown, and the result banner reloads the level for
			// another run.
			uim.goList.Add(ui.CreateButton(0.2f, 0.01f, 0.6f, 0.07f, "boat7x1", "Pop all balloons for the fastest time", delegate ()
		 	{
			}));
			uim.goList.Add(ui.CreateButton(0.4f, 0.94f, 0.2f, 0.05f, "boat7x2", "Start", delegate ()
		 	{
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle(-0.5f, 0);
			 }));
			uim.goList.Add(ui.CreateButton(0.3f, 0.01f, 0.4f, 0.07f, "boat7x3", "Your time", delegate ()
		 	{
				Application.LoadLevel(Context.LEVEL_PLAY);
			 }));
			uim.goList.Add(ui.CreateButton(0.3f, 0.01f, 0.4f, 0.07f, "boat7x4", "Baloons=", delegate ()
		 	{
			 }));

		}

		if (mode == 8)
		{
			// The label starts from the current control source (0 → "Jstk", 2 → "Tilt").
			string ctlStr = "Ctl";
			if (ctx.getGX().getControlSource() == 0)
				ctlStr = "Jstk";
			if (ctx.getGX().getControlSource() == 2)
				ctlStr = "Tilt";
			uim.goList.Add(ui.CreateButton(uim.getVRect(1, 1), "boatctl", ctlStr, delegate ()
		 	{
				// ctrlMode starts at 0 whatever the current source is, so the first press switches
				// to source 2, then presses alternate between 2 and 0.
				if (ctrlMode == 0)
					ctrlMode = 1;
				else
					ctrlMode = 0;

				if (ctrlMode == 0)
					ctx.getGX().setControlSource(0);
				if (ctrlMode == 1)
					ctx.getGX().setControlSource(2);
				if (ctx.getGX().getControlSource() == 0)
					ctlStr = "Jstk";
				if (ctx.getGX().getControlSource() == 2)
					ctlStr = "Tilt";
				uim.setBText("boatctl", ctlStr);
				UnityEngine.Debug.Log("ctlMode=" + ctrlMode + " str=" + ctlStr);
			 }));

			string scam = "";
			if (cam == 1)
				scam = "Cam:1";
			if (cam == 2)
				scam = "Cam:2";
			if (cam == 3)
				scam = "Cam:3";
			if (cam == 4)
				scam = "Cam:4";

			uim.goList.Add(ui.CreateButton(uim.getVRect(2, 1), "boatcam", scam, delegate ()
		 	{
				// cam cycles 1→2→3→4→1, setting camMode 8, 5, 6, 7 in that order; cam starts at 1
				// without setting camMode here.
				cam++;
				if (cam > 4)
					cam = 1;
				if (cam == 1)
					ctx.camMode = 8;
				if (cam == 2)
					ctx.camMode = 5;
				if (cam == 3)
					ctx.camMode = 6;
				if (cam == 4)
					ctx.camMode = 7;

				if (cam == 1)
					scam = "Cam:1";
				if (cam == 2)
					scam = "Cam:2";
				if (cam == 3)
					scam = "Cam:3";
				if (cam == 4)
					scam = "Cam:4";
				uim.setBText("boatcam", scam);
			 }));

			uim.goList.Add(ui.CreateButton(0.3f, 0.01f, 0.4f, 0.07f, "boat7x1", "Hit all targets to finish the sector", delegate ()
		 	{
				// Tapping the sector banner moves the current field to its next entry and reloads
				// play.
				ctx.landItems[ctx.curLandscape].curInd++;
				Application.LoadLevel(Context.LEVEL_PLAY);
			 }));
			uim.goList.Add(ui.CreateButton(0.4f, 0.94f, 0.2f, 0.05f, "boat7x2", "Start:", delegate ()
		 	{
				start = 1;
				timeSecF = 0;
				ctx.ctl.LockThrottle(-0.5f, 0);
			 }));
			uim.goList.Add(ui.CreateButton(0.2f, 0.3f, 0.6f, 0.07f, "boat7x3", "Level", delegate ()
		 	{
				Application.LoadLevel(Context.LEVEL_PURCHASE);
			 }));
			uim.goList.Add(ui.CreateButton(0.3f, 0.01f, 0.4f, 0.07f, "boat7x4", "Sector", delegate ()
		 	{
			 }));


		}

	}


	/// <summary>
	/// Per-frame refresh of the speed, height and wind readouts. Speeds go from m/s to mph:
	/// ×3600/1000 gives km/h, ×0.621371 gives mph, then they are cut to tenths and shown as whole
	/// numbers. Example: 10 m/s → 36 km/h → 22.37 mph → 22.3 → "22 mph".
	/// </summary>
	void speedTextMenuUpdate(UIMenu uim)
	{
		Text sp = null;

		// Wind speed is shown only when there is wind above 0.1 and the windsock is enabled;
		// otherwise the text keeps its last value.
		if (ctx.curWind > 0.1 && ctx.showWindsock)
		{
			float mag = ctx.wind.getWindVect(Context.getContext().getGameCamera().transform.position).magnitude;
			mag = mag * 3600 * 0.621371f / 1000; //mph
			mag = (int)(mag * 10);
			mag = mag / 10;
			sp = uim.getTextObject("WSpeed");
			if (sp != null)
				sp.text = "WS " + (int)mag + " mph";
		}

		// Model speed is shown only above 23 fps and while the close-cam toggle is on; without a
		// Rigidbody it reads 0.
		if (ctx.modelObject != null && ctx.fps > 23 && ctx.showCloseCam)
		{
			float mag = 0;
			if (ctx.modelObject.GetComponent<Rigidbody>() != null)
				mag = ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude;
			mag = mag * 3600 * 0.621371f / 1000; //mph
			mag = (int)(mag * 10);
			mag = mag / 10;
			sp = uim.getTextObject("Speed");
			if (sp != null)
				sp.text = "S: " + (int)mag + " mph";
		}

		sp = uim.getTextObject("Height");

		// Ground distance ×3.28 gives feet, minus 1, truncated and floored at 0. Example: 10 →
		// 32.8 − 1 = 31.8 → "31 ft"; 0.2 → −0.34 → 0.
		int di = (int)(ctx.groundDistance * 3.28f - 1);
		if (di < 0)
			di = 0;
		if (sp != null)
			sp.text = "H: " + di + " ft";

	}


	/// <summary>
	/// Creates the three named text slots that speedTextMenuUpdate looks up by name.
	/// </summary>
	void speedTextMenu(UIMenu uim)
	{
		uim.goList.Add(ui.CreateText(uim.getHRect(2, 1), "Speed", ""));

		uim.goList.Add(ui.CreateText(uim.getHRect(3, 1), "Height", ""));

		uim.goList.Add(ui.CreateText(uim.getHRect(4, 1), "WSpeed", ""));
	}


	void ctrlHelpMenu(UIMenu uim)
	{
	}


	/// <summary>
	/// Builds the controls help panel once, from controller type (0 touch, 1 gamepad, 2 keyboard),
	/// model type and control mode. Boats and cars get their own throttle/steering layout and
	/// return early. Other models get stick text that depends on controlMode 1–4. On touch, the two
	/// help areas are buttons that close the panel when tapped.
	/// </summary>
	void CtlHelpPanel(UIMenu uim)
	{
		string text1 = "";
		string text2 = "";
		string text3 = "";
		string text4 = "";
		string c = "";
		if (ctx.controllerType == 0) c = "Touch";
		if (ctx.controllerType == 1) c = "GamePad";
		if (ctx.controllerType == 2) c = "Keyboard";

		if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR)
		{
			if (ctx.controllerType == 0)
			{
				// controlModeBoat 5 puts steering text on the left and throttle on the right; 6
				// swaps them.
				if (ctx.controlModeBoat == 5)
				{
					text1 = "Rudder Control Area\n\nSlide sideways controls steering";
					text2 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text1 = "Steering Control Area\n\nSlide sideways controls steering";
				}
				if (ctx.controlModeBoat == 6)
				{
					text2 = "Rudder Control Area\n\nSlide sideways controls steering";
					text1 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text2 = "Steering Control Area\n\nSlide sideways controls steering";
				}
				text3 = "RC Boats use Throttle and Rudder.";
				if (ctx.mType == Context.M_CAR)
					text3 = "RC Cars use Throtle and Steering.";

				uim.goList.Add(ui.CreateText(0.2f, 0.1f, 0.6f, 0.2f, null, text3));

				uim.goList.Add(ui.CreateButton(0.01f, 0.37f, 0.4f, 0.55f, "LeftHelp", text1, new UIStyle(null, null, "SpriteWBTrans0"), delegate ()
				{
					ctrlHelpPanelFlag = 0;
				}));
				uim.goList.Add(ui.CreateButton(0.59f, 0.37f, 0.4f, 0.55f, "RightHelp", text2, new UIStyle(null, null, "SpriteWBTrans0"), delegate ()
				{
					ctrlHelpPanelFlag = 0;
				}));

			}
			if (ctx.controllerType == 1)
			{
				if (ctx.controlModeBoat == 5)
				{
					text1 = "Left/Right controls steering";
					text2 = "Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text1 = "Left/Right controls steering";
				}
				if (ctx.controlModeBoat == 6)
				{
					text2 = "Left/Right controls steering";
					text1 = "Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text2 = "Left/Right controls steering";
				}
				text3 = "RC Boats use Throttle and Rudder.";
				if (ctx.mType == Context.M_CAR)
					text3 = "RC Cars use Throtle and Steering.";
				uim.goList.Add(ui.CreateText(0.2f, 0.3f, 0.6f, 0.1f, null, text3));

				uim.goList.Add(ui.CreateText(0.01f, 0.82f, 0.3f, 0.1f, null, text1));
				uim.goList.Add(ui.CreateText(0.7f, 0.82f, 0.3f, 0.1f, null, text2));
			}
			if (ctx.controllerType == 2)
			{
				if (ctx.controlModeBoat == 5)
				{
					text1 = "Left/Right controls steering";
					text2 = "Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text1 = "Left/Right controls steering";
					uim.goList.Add(ui.CreateText(0.0f, 0.58f, 0.3f, 0.1f, null, "Keys a,d - Left/Right"));
					uim.goList.Add(ui.CreateText(0.68f, 0.58f, 0.3f, 0.1f, null, "U/D Arrows - Up/Down"));
				}
				if (ctx.controlModeBoat == 6)
				{
					text2 = "Left/Right controls steering";
					text1 = "Up/Down controls Throttle";
					if (ctx.mType == Context.M_CAR)
						text2 = "Left/Right controls steering";
					uim.goList.Add(ui.CreateText(0.0f, 0.58f, 0.3f, 0.1f, null, "Keys w,s - Up/Down"));
					uim.goList.Add(ui.CreateText(0.68f, 0.58f, 0.3f, 0.1f, null, "L/R Arrows - Left/Right"));
				}
				text3 = "RC Boats use Throttle and Rudder.";
				if (ctx.mType == Context.M_CAR)
					text3 = "RC Cars use Throtle and Steering.";
				uim.goList.Add(ui.CreateText(0.2f, 0.3f, 0.6f, 0.1f, null, text3));

				uim.goList.Add(ui.CreateText(0.01f, 0.82f, 0.3f, 0.1f, null, text1));
				uim.goList.Add(ui.CreateText(0.7f, 0.82f, 0.3f, 0.1f, null, text2));
			}

			return;
		}

		// Each control mode assigns throttle, elevator, rudder and ailerons to the two sticks;
		// touch users get longer area text, other controllers short lines.
		if (ctx.controlMode == 1)
		{
			text4 = "Mode1";
			if (ctx.controllerType == 0)
			{
				text1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
				text2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			}
			if (ctx.controllerType > 0)
			{
				text1 = "Up/Down - Elevator\nSideways - Rudder";
				text2 = "Up/Down - Throttle\nSideways - Ailerons";
			}
		}

		if (ctx.controlMode == 2)
		{
			text4 = "Mode2";
			if (ctx.controllerType == 0)
			{
				text1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
				text2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			}
			if (ctx.controllerType > 0)
			{
				text1 = "Up/Down - Throttle\nSideways - Rudder";
				text2 = "Up/Down - Elevator\nSideways - Ailerons";
			}
		}

		if (ctx.controlMode == 3)
		{
			text4 = "Mode3";
			if (ctx.controllerType == 0)
			{
				text1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
				text2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			}
			if (ctx.controllerType > 0)
			{
				text1 = "Up/Down - Elevator\nSideways - Ailerons";
				text2 = "Up/Down - Throttle\nSideways - Rudder";
			}
		}

		if (ctx.controlMode == 4)
		{
			text4 = "Mode4";
			if (ctx.controllerType == 0)
			{
				text1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
				text2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			}
			if (ctx.controllerType > 0)
			{
				text1 = "Up/Down - Throttle\nSideways - Ailerons";
				text2 = "Up/Down - Elevator\nSideways - Rudder";
			}
		}

		if (ctx.controllerType == 0)
		{
			uim.goList.Add(ui.CreateButton(0.01f, 0.37f, 0.4f, 0.55f, "LeftHelp", text1, new UIStyle(null, null, "SpriteWBTrans0"), delegate ()
			{
				ctrlHelpPanelFlag = 0;
			}));
			uim.goList.Add(ui.CreateButton(0.59f, 0.37f, 0.4f, 0.55f, "RightHelp", text2, new UIStyle(null, null, "SpriteWBTrans0"), delegate ()
			{
				ctrlHelpPanelFlag = 0;
			}));

		}
		if (ctx.controllerType == 1)
		{
			uim.goList.Add(ui.CreateText(0.0f, 0.82f, 0.3f, 0.1f, null, text1));
			uim.goList.Add(ui.CreateText(0.68f, 0.82f, 0.3f, 0.1f, null, text2));
		}
		if (ctx.controllerType == 2)
		{
			uim.goList.Add(ui.CreateText(0.0f, 0.58f, 0.3f, 0.1f, null, "Keys w,s - Up/Down\nKeys a,d - Left/Right"));
			uim.goList.Add(ui.CreateText(0.68f, 0.58f, 0.3f, 0.1f, null, "U/D Arrows - Up/Down\nL/R Arrows - Left/Right"));
			uim.goList.Add(ui.CreateText(0.0f, 0.82f, 0.3f, 0.1f, null, text1));
			uim.goList.Add(ui.CreateText(0.68f, 0.82f, 0.3f, 0.1f, null, text2));
		}
		if (ctx.controllerType == 0)
		{
			uim.goList.Add(ui.CreateText(0.2f, 0.05f, 0.6f, 0.4f, null, "Controls Help\nController: " + c + "\nControl mode: " + text4));
		}
		else
		{
			uim.goList.Add(ui.CreateText(0.4f, 0.7f, 0.2f, 0.2f, null, "Controls Help\nController: " + c + "\nControl mode: " + text4));
		}

	}

	/// <summary>
	/// Per-frame record-button colour. While recording, the first frame only captures the normal
	/// colours, and later frames paint the button and label red, keeping the original alpha. When
	/// recording stops, the captured colours are restored if any were taken.
	/// </summary>
	void updateRecButton(UIMenu uim)
	{
		GameObject recObj = uim.goList[0];
		Button button = recObj.transform.GetChild(0).gameObject.GetComponent<Button>();
		Text label = button.GetComponentInChildren<Text>();
		if (ctx.isRecording > 0)
		{
			if (recColor == default(Color))
			{
				recColor = button.GetComponent<Image>().color;
				recTextColor = label.color;
			}
			else
			{
				button.GetComponent<Image>().color = new Color(1.0f, 0, 0, recColor.a);
				label.color = Color.red;
			}
		}
		if (ctx.isRecording == 0)
		{
			if (recColor != default(Color))
			{
				button.GetComponent<Image>().color = recColor;
				label.color = recTextColor;
			}
		}
	}


	/// <summary>
	/// The record button toggles ctx.isRecording: starting calls Everyplay.StartRecording, and
	/// stopping opens Everyplay's sharing dialog.
	/// </summary>
	void recButton(UIMenu uim)
	{
		string s;
		s = "Rec";
		UIStyle uis = new UIStyle("RecordButton", null, null);
		uim.goList.Add(ui.CreateButton(uim.getHRect(1, 1), "Record", s, uis, delegate ()
		{
			UnityEngine.Debug.Log("Record p[ressed -------------------");
			if (ctx.isRecording == 0)
			{
				ctx.isRecording = 1;
				Everyplay.StartRecording();
				return;
			}
			if (ctx.isRecording > 0)
			{
				ctx.isRecording = 0;
				UnityEngine.Debug.Log("everyplay show -------------------");
				Everyplay.ShowSharingModal();
				return;
			}
		}));
	}

	/// <summary>
	/// Clears the live stick setting that init copied from the in-play preference.
	/// </summary>
	void OnDestroy()
	{
		ctx.showControlSticks = 0;
	}

	void OnGUI()
	{
	}


	/// <summary>
	/// Balloon counters: remaining targets are balTot − balPop, which Update and mainMenuUpdate use
	/// to end a run and to label it.
	/// </summary>
	public void addBaloon(int i)
	{
		balTot++;
	}
	public void popBaloon(int i)
	{
		balPop++;
	}

	public void resetBaloons()
	{
		balPop = 0;
		balTot = 0;
	}


	/// <summary>
	/// Builds an IMGUI label style copied from the current skin, with white text in the normal and
	/// hover states.
	/// </summary>
	private GUIStyle getLabelStyle()
	{
		GUIStyle labelStyle = new GUIStyle(GUI.skin.GetStyle("Label"));

		labelStyle.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		labelStyle.hover.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		return labelStyle;
	}

	/// <summary>
	/// Gives one IMGUI style the same text colour in its normal, hover and active states.
	/// </summary>
	void setBColor(GUIStyle gs, Color c)
	{
		gs.normal.textColor = c;
		gs.hover.textColor = c;
		gs.active.textColor = c;
	}

	private float menuState1;
	/// <summary>
	/// Holds the current game type, copied each Update and compared with the balloon game
	/// constants.
	/// </summary>
	private float menuState = Context.G_DEFAULT;
	private float cam = 1;
	private int balPop;
	private int balTot;
	private int timeSec;
	private float timeSecF;
	private float lapTime;


	/// <summary>
	/// Working copies of the model's autopilot settings. Coefficients are kept on a 0–100 scale and
	/// divided by 100 when sent to receivers or sliders.
	/// </summary>
	private int autoPilotOn = 0;
	private float cyclicGyroCoef;
	private float levelCoef;
	private float stopCoef;
	private float autoHeight;

	private float planeHoverCoef;
	private float propDampingCoef;

	private float autoAileronCoef;
	private float autoElevatorCoef;
	private float apLevel = 1;

	/// <summary>
	/// Refreshes every autopilot field from the current model's item after asking it to initialise
	/// its values; with no item, the fields stay as they were.
	/// </summary>
	private void getAPValues()
	{
		GameItem gi = ctx.getModelGameItem(ctx.curModel);
		if (gi == null)
			return;
		gi.initAutoPilotValues();

		apLevel = gi.apLevel;
		autoPilotOn = (int)gi.autoPilotOn;
		cyclicGyroCoef = gi.cyclicGyroCoef;
		levelCoef = gi.levelCoef;
		stopCoef = gi.stopCoef;
		autoHeight = gi.autoHeight;
		autoAileronCoef = gi.autoAileronCoef;
		autoElevatorCoef = gi.autoElevatorCoef;
		planeHoverCoef = gi.planeHoverCoef;
		propDampingCoef = gi.propDampingCoef;
	}

	/// <summary>
	/// Writes the autopilot fields back to the model's item, saves them, and pushes them to each
	/// receiver on the live model, scaled to 0–1. Example: levelCoef 50 → 0.5. Heli models get the
	/// heli call and planes the plane call; other types get neither.
	/// </summary>
	private void setAPValues()
	{
		GameItem gi = ctx.getModelGameItem(ctx.curModel);
		if (gi == null)
			return;
		gi.autoPilotOn = autoPilotOn;
		gi.cyclicGyroCoef = cyclicGyroCoef;
		gi.apLevel = apLevel;
		gi.levelCoef = levelCoef;
		gi.stopCoef = stopCoef;
		gi.autoHeight = autoHeight;
		gi.autoAileronCoef = autoAileronCoef;
		gi.autoElevatorCoef = autoElevatorCoef;
		gi.planeHoverCoef = planeHoverCoef;
		gi.propDampingCoef = propDampingCoef;
		gi.saveAutoPilotValues();
		ModelControl mc = ctx.model.GetComponent<ModelControl>();
		if (mc != null)
		{
			SimReceiver[] receivers = mc.getReceivers();
			if (receivers != null)
			{
				for (int i = 0; i < receivers.Length; i++)
				{
					if (mc.modelType == ModelControl.MODELTYPE_HELI)
					{
						receivers[i].setHeliAP(gi.autoPilotOn, gi.levelCoef / 100, gi.stopCoef / 100, gi.cyclicGyroCoef / 100, gi.autoHeight);
					}
					if (mc.modelType == ModelControl.MODELTYPE_PLANE)
					{
						receivers[i].setPlaneAP(gi.autoPilotOn, gi.autoAileronCoef / 100, gi.autoElevatorCoef / 100, gi.planeHoverCoef / 100, gi.propDampingCoef / 100, gi.cyclicGyroCoef / 100);
					}
				}
			}
		}
	}

	private void OnGUI_HeliAPSettings()
	{
	}

	/// <summary>
	/// Runs every frame while the heli panel is up: the sliders are the source of truth, their 0–1
	/// values are stored back as 0–100 coefficients, and the labels are rewritten. Example: slider
	/// 0.42 → levelCoef 42 → "Auto Level : 42".
	/// </summary>
	private void apHeliMenuUpdate(UIMenu uim)
	{
		foreach (GameObject go in uim.goList)
		{
			if (go.name == "slider1")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				levelCoef = slider.value * 100;
			}
			if (go.name == "slider2")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				stopCoef = slider.value * 100;
			}
			if (go.name == "slider3")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				cyclicGyroCoef = slider.value * 100;
			}

			if (go.name == "level")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Auto Level : " + (int)levelCoef;
			}
			if (go.name == "stop")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Auto Stop : " + (int)stopCoef;
			}
			if (go.name == "gyro")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "3D Gyro : " + (int)cyclicGyroCoef;
			}
		}
	}

	/// <summary>
	/// Moves the heli sliders to the given 0–100 values (÷100) and relabels the auto-height button
	/// from the autoHeight field.
	/// </summary>
	void setHeliSliders(UIMenu uim, float f1, float f2, float f3, float f4)
	{
		foreach (GameObject go in uim.goList)
		{
			if (go.name == "slider1")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f1 / 100;
			}
			if (go.name == "slider2")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f2 / 100;
			}
			if (go.name == "slider3")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f3 / 100;
			}
			if (go.name == "ah")
			{
				Button button = go.GetComponentInChildren<Button>();
				string title = "Auto Height:";
				string ahs = "";
				if (autoHeight == 0)
					ahs = title + " Off";
				else
					ahs = title + " On";
				button.GetComponentInChildren<Text>().text = ahs;
			}
		}
	}


	/// <summary>
	/// Builds the heli autopilot panel: a backdrop, Set On/Off buttons, three presets, three
	/// sliders and an auto-height toggle. Rows sit at y 0.35, 0.47 and 0.59, with the toggle at
	/// 0.67, and each label 0.09 above its slider. Sliders start from the current coefficients.
	/// </summary>
	private void apHeliMenu(UIMenu uim)
	{
		float ap = 0.35f;
		float ad = 0.01f;
		float adj = 0.01f;
		float yAdd = 10 * adj;

		uim.topMargin = 0.88f;
		uim.lMargin = 0.05f;
		uim.rMargin = 0.05f;
		uim.bXSize = 0.2f;
		uim.bYSize = 0.1f;
		uim.goList.Add(ui.CreateImage(0.05f, 0.02f, 0.9f, 0.8f, null, new UIStyle(null, null, "SpriteWBTrans30")));
		// Unfreezing first lets time run again. The receivers get the panel's values directly,
		// then setAPValues saves and re-sends them, and showMainMenu closes the panel.
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(1, 2), null, "Set On", delegate ()
		{
			menuState1 = 0;
			modelFreese(false);
			autoPilotOn = 1;
			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			SimReceiver[] receivers = mc.getReceivers();
			if (receivers != null)
			{
				for (int i = 0; i < receivers.Length; i++)
				{
					receivers[i].setHeliAP(autoPilotOn, levelCoef / 100, stopCoef / 100, cyclicGyroCoef / 100, autoHeight);
				}
			}
			setAPValues();
			showMainMenu();

		}));
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(2, 2), null, "Set Off", delegate ()
		{
			modelFreese(false);
			autoPilotOn = 0;
			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			SimReceiver[] receivers = mc.getReceivers();
			if (receivers != null)
			{
				for (int i = 0; i < receivers.Length; i++)
				{
					receivers[i].setHeliAP(autoPilotOn, levelCoef / 100, stopCoef / 100, cyclicGyroCoef / 100, autoHeight);
				}
			}
			setAPValues();
			showMainMenu();
		}));

		uim.goList.Add(ui.CreateText(0.2f, 0.0f, 0.6f, 0.15f, null, "Helicopter Auto Pilot (AP) will help you learn flying. Use preset AP levels or set exact AP values as needed."));

		uim.topMargin = 0.17f;
		uim.lMargin = 0.15f;
		uim.rMargin = 0.15f;
		uim.bXSize = 0.2f;
		uim.bYSize = 0.1f;
		// Presets set the stored level and coefficients, move the sliders to match, and mark the
		// chosen preset in yellow. Example: Intermediate → level 50, stop 50, gyro 0, auto height
		// off.
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(1, 3), "Beginner", "Beginner", delegate ()
		{
			apLevel = 1;
			levelCoef = 100;
			stopCoef = 100;
			cyclicGyroCoef = 0;
			autoHeight = 1;
			setHeliSliders(uim, levelCoef, stopCoef, cyclicGyroCoef, autoHeight);
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.yellow;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.white;
		}));
		yAdd = yAdd + 27 * adj;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(2, 3), "Intermediate", "Intermediate", delegate ()
		{
			apLevel = 2;
			levelCoef = 50;
			stopCoef = 50;
			cyclicGyroCoef = 0;
			autoHeight = 0;
			setHeliSliders(uim, levelCoef, stopCoef, cyclicGyroCoef, autoHeight);
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.yellow;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.white;
		}));
		yAdd = yAdd + 27 * adj;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(3, 3), "Expert", "Expert", delegate ()
		{
			apLevel = 3;
			levelCoef = 25;
			stopCoef = 25;
			cyclicGyroCoef = 100;
			autoHeight = 0;
			setHeliSliders(uim, levelCoef, stopCoef, cyclicGyroCoef, autoHeight);
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.yellow;
		}));
		// Highlights the preset that matches the stored level when the panel is built.
		if (apLevel == 1)
		{
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.yellow;
		}
		if (apLevel == 2)
		{
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.yellow;
		}
		if (apLevel == 3)
		{
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.yellow;
		}

		uim.goList.Add(ui.CreateText(0.1f, ap - 9 * ad, 0.3f, 0.1f, "level", "Auto Level : " + (int)levelCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 9 * ad, 0.7f, 0.1f, null, "Levels the model when sticks are released"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider1", null, levelCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 12 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 9 * ad, 0.3f, 0.1f, "stop", "Auto Stop : " + (int)stopCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 9 * ad, 0.7f, 0.1f, null, "Stops the model when sticks are released"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider2", null, stopCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 12 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 9 * ad, 0.3f, 0.1f, "gyro", "3D Gyro : " + (int)cyclicGyroCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 9 * ad, 0.7f, 0.1f, null, "From for flybar to 3D gyro head control (0-100)"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider3", null, cyclicGyroCoef / 100, delegate (float newValue)
		{
		}));

		ap = ap + 8 * ad;
		string ahs;
		string ahs2;
		ahs = "Auto Height:";
		ahs2 = "";
		if (autoHeight == 0)
			ahs2 = ahs + " Off";
		else
			ahs2 = ahs + " On";
		// Auto height flips between 0 and 1; the label is updated by name through setTText.
		uim.goList.Add(ui.CreateButton(0.1f, ap, 0.2f, 0.1f, "ah", ahs2, delegate ()
		{
			if (autoHeight == 0)
			{
				autoHeight = 1;
			}
			else
			{
				autoHeight = 0;
			}
			if (autoHeight == 0)
				ahs2 = ahs + " Off";
			else
				ahs2 = ahs + " On";
			uim.setTText("ah", ahs2);
		}));
		uim.goList.Add(ui.CreateText(0.3f, ap, 0.6f, 0.1f, null, "Auto Height - Keeps constant height at mid stick"));



	}

	/// <summary>
	/// Per-frame read of the five plane sliders into 0–100 coefficients, plus a refresh of their
	/// labels; the same pattern as the heli panel.
	/// </summary>
	private void apPlaneMenuUpdate(UIMenu uim)
	{
		foreach (GameObject go in uim.goList)
		{
			if (go.name == "slider1")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				autoAileronCoef = slider.value * 100;
			}
			if (go.name == "slider2")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				autoElevatorCoef = slider.value * 100;
			}
			if (go.name == "slider3")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				planeHoverCoef = slider.value * 100;
			}
			if (go.name == "slider4")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				propDampingCoef = slider.value * 100;
			}
			if (go.name == "slider5")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				cyclicGyroCoef = slider.value * 100;
			}

			if (go.name == "text1")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Auto Ailerons: " + (int)autoAileronCoef;
			}
			if (go.name == "text2")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Auto Elevator: " + (int)autoElevatorCoef;
			}
			if (go.name == "text3")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Auto Hover : " + (int)planeHoverCoef;
			}
			if (go.name == "text4")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "Prop Damping: " + (int)propDampingCoef;
			}
			if (go.name == "text5")
			{
				Text label = go.transform.GetChild(0).gameObject.GetComponent<Text>();
				label.text = "3D Gyro: " + (int)cyclicGyroCoef;
			}
		}
	}

	/// <summary>
	/// Moves the five plane sliders to the given 0–100 values.
	/// </summary>
	void setPlaneSliders(UIMenu uim, float f1, float f2, float f3, float f4, float f5)
	{
		foreach (GameObject go in uim.goList)
		{
			if (go.name == "slider1")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f1 / 100;
			}
			if (go.name == "slider2")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f2 / 100;
			}
			if (go.name == "slider3")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f3 / 100;
			}
			if (go.name == "slider4")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f4 / 100;
			}
			if (go.name == "slider5")
			{
				Slider slider = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
				slider.value = f5 / 100;
			}
		}
	}

	void OnGUI_PlaneAPSettings()
	{
	}

	/// <summary>
	/// Builds the plane autopilot panel with five slider rows at y 0.30, 0.40, 0.50, 0.60 and 0.70,
	/// each label 0.07 above its slider. Set On and Set Off also set the propeller damping.
	/// </summary>
	private void apPlaneMenu(UIMenu uim)
	{
		float ap = 0.3f;
		float ad = 0.01f;
		float adj = 0.01f;
		float yAdd = 10 * adj;

		uim.topMargin = 0.88f;
		uim.lMargin = 0.05f;
		uim.rMargin = 0.05f;
		uim.bXSize = 0.2f;
		uim.bYSize = 0.1f;
		uim.goList.Add(ui.CreateImage(0.05f, 0.02f, 0.9f, 0.8f, null, new UIStyle(null, null, "SpriteWBTrans30")));
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(1, 2), null, "Set On", delegate ()
		{
			menuState1 = 0;
			modelFreese(false);
			autoPilotOn = 1;

			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			SimReceiver[] receivers = mc.getReceivers();
			if (receivers != null)
			{
				for (int i = 0; i < receivers.Length; i++)
				{
					receivers[i].setPlaneAP(autoPilotOn, autoAileronCoef / 100, autoElevatorCoef / 100, planeHoverCoef / 100, propDampingCoef / 100, cyclicGyroCoef / 100);
				}
			}
			// Damping scales from 1 at coefficient 0 to 5 at 100. Example: 25 → 1 + 4 × 0.25 =
			// 2.0. Set Off returns it to 1.
			PhysicsProp[] props = mc.getProps();
			if (props != null)
			{
				for (int i = 0; i < props.Length; i++)
				{
					props[i].setPropDampingAdjustment(1.0f + 4.0f * propDampingCoef / 100);
				}
			}
			setAPValues();
			showMainMenu();
		}));
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(2, 2), null, "Set Off", delegate ()
		{
			menuState1 = 0;
			modelFreese(false);
			autoPilotOn = 0;
			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			SimReceiver[] receivers = mc.getReceivers();
			if (receivers != null)
			{
				for (int i = 0; i < receivers.Length; i++)
				{
					receivers[i].setPlaneAP(autoPilotOn, autoAileronCoef / 100, autoElevatorCoef / 100, planeHoverCoef / 100, propDampingCoef / 100, cyclicGyroCoef / 100);
				}
			}
			PhysicsProp[] props = mc.getProps();
			if (props != null)
			{
				for (int i = 0; i < props.Length; i++)
				{
					props[i].setPropDampingAdjustment(1.0f);
				}
			}
			setAPValues();
			showMainMenu();
		}));

		uim.goList.Add(ui.CreateText(0.2f, 0.0f, 0.6f, 0.15f, null, "Plane Auto Pilot (AP) will help you learn flying. Use preset AP levels or set exact AP values as needed."));

		uim.topMargin = 0.14f;
		uim.lMargin = 0.15f;
		uim.rMargin = 0.15f;
		uim.bXSize = 0.2f;
		uim.bYSize = 0.1f;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(1, 3), "Beginner", "Beginner", delegate ()
		{
			apLevel = 1;
			autoAileronCoef = 50;
			autoElevatorCoef = 100;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
			setPlaneSliders(uim, autoAileronCoef, autoElevatorCoef, planeHoverCoef, propDampingCoef, cyclicGyroCoef);

			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.yellow;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.white;
		}));
		yAdd = yAdd + 27 * adj;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(2, 3), "Intermediate", "Intermediate", delegate ()
		{
			apLevel = 2;
			autoAileronCoef = 50;
			autoElevatorCoef = 50;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
			setPlaneSliders(uim, autoAileronCoef, autoElevatorCoef, planeHoverCoef, propDampingCoef, cyclicGyroCoef);
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.yellow;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.white;
		}));
		yAdd = yAdd + 27 * adj;
		uim.goList.Add(ui.CreateButton(uim.getHorSpaced(3, 3), "Expert", "Expert", delegate ()
		{
			apLevel = 3;
			autoAileronCoef = 0;
			autoElevatorCoef = 0;
			planeHoverCoef = 25;
			propDampingCoef = 25;
			cyclicGyroCoef = 100;
			setPlaneSliders(uim, autoAileronCoef, autoElevatorCoef, planeHoverCoef, propDampingCoef, cyclicGyroCoef);
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.white;
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.yellow;
		}));
		// When apLevel is 1, 2 or 3, the stored coefficients are replaced by that preset's values
		// before the sliders are created, so the sliders open at the preset.
		UnityEngine.Debug.Log("ap level=" + apLevel);
		if (apLevel == 1)
		{
			uim.getButtonObject("Beginner").GetComponentInChildren<Text>().color = Color.yellow;
			autoAileronCoef = 50;
			autoElevatorCoef = 100;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
		}
		if (apLevel == 2)
		{
			uim.getButtonObject("Intermediate").GetComponentInChildren<Text>().color = Color.yellow;
			autoAileronCoef = 50;
			autoElevatorCoef = 50;
			planeHoverCoef = 0;
			propDampingCoef = 0;
			cyclicGyroCoef = 0;
		}
		if (apLevel == 3)
		{
			uim.getButtonObject("Expert").GetComponentInChildren<Text>().color = Color.yellow;
			autoAileronCoef = 0;
			autoElevatorCoef = 0;
			planeHoverCoef = 25;
			propDampingCoef = 25;
			cyclicGyroCoef = 100;
		}

		uim.goList.Add(ui.CreateText(0.1f, ap - 7 * ad, 0.3f, 0.1f, "text1", "Auto Ailerons: " + (int)autoAileronCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 7 * ad, 0.7f, 0.1f, null, "Levels the wings when sticks are released"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider1", null, autoAileronCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 10 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 7 * ad, 0.3f, 0.1f, "text2", "Auto Elevator: " + (int)autoElevatorCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 7 * ad, 0.7f, 0.1f, null, "Helps coordinated turns and height control"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider2", null, autoElevatorCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 10 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 7 * ad, 0.3f, 0.1f, "text3", "Auto Hover : " + (int)planeHoverCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 7 * ad, 0.7f, 0.1f, null, "Helps prop hang 3d planes"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider3", null, planeHoverCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 10 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 7 * ad, 0.3f, 0.1f, "text4", "Prop Damping: " + (int)propDampingCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 7 * ad, 0.7f, 0.1f, null, "Increase 3d plane hovering stability"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider4", null, propDampingCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 10 * ad;
		uim.goList.Add(ui.CreateText(0.1f, ap - 7 * ad, 0.3f, 0.1f, "text5", "3D Gyro: " + (int)cyclicGyroCoef));
		uim.goList.Add(ui.CreateText(0.3f, ap - 7 * ad, 0.7f, 0.1f, null, "3 axis plane gyro control"));
		uim.goList.Add(ui.CreateSlider(0.1f, ap, 0.8f, 0.04f, "slider5", null, cyclicGyroCoef / 100, delegate (float newValue)
		{
		}));
		ap = ap + 10 * ad;

	}

	/// <summary>
	/// Last freeze state applied, so repeated calls with the same value do nothing.
	/// </summary>
	bool frState;
	/// <summary>
	/// Freezing mutes the model and sets Time.timeScale to 0, which also stops every timer here
	/// that uses Time.deltaTime. Unfreezing restores sound and a timeScale of 1.
	/// </summary>
	private void modelFreese(bool fr)
	{
		if (fr != frState)
		{
			frState = fr;
			ModelControl mc = ctx.model.GetComponent<ModelControl>();
			if (frState)
			{
				if (mc != null)
				{
					mc.muteSound(true);
				}
				Time.timeScale = 0;
			}
			else
			{
				if (mc != null)
				{
					mc.muteSound(false);
				}
				Time.timeScale = 1;
			}
		}
	}

	private float ctrlMode;

	/// <summary>
	/// Called each Update. crashFlag 1 means a crash was just reported. For load method 0, the
	/// model and its shadow object are swapped for the crash version at the same position and
	/// rotation. Either way crashFlag becomes 2 so this runs once, and the crash timer starts. Past
	/// 3 seconds the game freezes; scaled delta time is then 0, so the timer stops there.
	/// </summary>
	protected void handleModelCrash()
	{
		if (ctx.modelObject != null && ctx.crashFlag == 1)
		{

			if (ctx.getModelC(ctx.curModel) != null && ctx.getModelGameItem(ctx.curModel).loadMethod == 0)
			{
				rot = ctx.modelObject.transform.rotation;
				pos = ctx.modelObject.transform.position;
				Shadow sha = ctx.modelObject.GetComponent<Shadow>();
				if (sha != null)
				{
					if (sha.shadow != null)
						Destroy(sha.shadow);
				}
				Object.Destroy(ctx.modelObject);
				Object goc = Instantiate(ctx.getModelC(ctx.curModel), pos, rot);
				// The new object takes the same name as the model it replaces.
				goc.name = "ModelObject";
				if (Context.debugFlag)
					Debug.Log("Loaded crashed model " + goc.name);
				time = 0;
				ctx.crashFlag = 2;
			}
			else
			{
				time = 0;
				ctx.crashFlag = 2;
			}
		}
		if (time >= 0)
		{
			time = time + Time.deltaTime;
			if(time > 3)
				Time.timeScale = 0;
		}
	}
}
