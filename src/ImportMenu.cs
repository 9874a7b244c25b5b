/*
 * Builds the model import screen. Start freezes and mutes the current model, creates the UI and
 * registers one UIMenu with menuMain as its build callback and menuMainUpdate as its per-update
 * callback. OnGUI drives that menu every GUI pass with menuState. The Import button starts a
 * download Job only for http or https text, after checking the same text for test commands.
 * menuMainUpdate polls that Job, and on success copies the current model's data into
 * PurchaseMenu's static fields and loads the purchase level. Start must create ui and mn first;
 * OnGUI does nothing while mn is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ImportMenu : MonoBehaviour {
    private Context ctx;
	private Vector3 pos;
	private bool exitFlag = false;
	/// <summary>
	/// Sets the size of the mn array. Only index 0 is filled and updated.
	/// </summary>
	int menuNum = 4;

	/// <summary>
	/// Held as a float but cast to int when passed to the menu's update. It switches to LEVEL_EXIT
	/// once the context reports its exit flag.
	/// </summary>
	float menuState = Context.LEVEL_MENU;
    /// <summary>
    /// The download job that the Import button configures and starts, and that menuMainUpdate
    /// polls.
    /// </summary>
    Job myJob;

    private UIUtil ui = null; 
	private UIMenu [] mn= null;

    private string inText1 = "http://simulator.example/Test1/Lazybee.zip";
    private string inText = String.Empty;
    private string url = String.Empty;
    private string zipName = String.Empty;

    private GameObject light;
    private TOD_Sky sky;

	void Awake() {
    }

	// Use this for initialization
	void Start () {
        ctx = Context.getContext();
        if (ctx == null) {
			return; // this happens when exiting the game
        }

		ctx.instantiateLandscape();  // force other landscapes to be cleaned up on exit
        // model
        if (ctx.model != null) {
            Rigidbody rb = ctx.model.GetComponent<Rigidbody>();
            if (rb != null) {
                rb.isKinematic = true; // don't sleep in menu
            }
            if (ctx.model.gameObject.GetComponent<AudioSource>() != null) {
                ctx.model.gameObject.GetComponent<AudioSource>().mute = true;
            }
        }
        Debug.Log("MainMenu PurchaseMenu.modelTypeStart=" + PurchaseMenu.modelTypeStart + " PurchaseMenu.landTypeStart=" + PurchaseMenu.landTypeStart);
		GameItem gi = ctx.getLandGameItem(ctx.curLandscape);

        myJob = new Job();

        // User Interface 
		ui = new UIUtil();
		// A positive return from CreateUI means failure. ui is cleared and mn is never built, so
		// OnGUI returns early on every later call.
		if (ui.CreateUI() > 0) {
			Debug.Log("Unable to init UI - state=" + ui.state);
			ui = null;
			return;
		}
		Debug.Log("UI Created");

        // UIMenu menu structure
		mn = new UIMenu[menuNum];
		// The level id, the build callback and the update callback are bundled here. UIMenu.update
		// later decides when each callback runs.
		mn[0] = new UIMenu(Context.LEVEL_MENU, menuMain, menuMainUpdate, null);
	}

    // Update is called once per frame
    void Update() {
        ctx = Context.getContext();
        if (ctx == null)
        {
            return; // this happens when exiting the game
        }

        // Runs on every frame, even in this menu. It passes LEVEL_PLAY rather than the menu level.
        ctx.addMan.Update(Time.deltaTime, Context.LEVEL_PLAY, false); // update menu purchase status

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Debug.Log("esc to main");
            Application.LoadLevel(Context.LEVEL_MENU); // override the exit button now and change it to a back menu button.
        }
    }

	protected void OnPreCull() {
        if (ctx == null)
        {
            return; // this happens when exiting the game
        }
        // On frames while sky is still unset, it only looks up the sky dome component and the
        // directional light. Resizing starts once sky has been found.
        if (sky == null) {
            if (ctx.skyDome) {
                sky = ctx.skyDome.GetComponent<TOD_Sky>();
            }
            light = GameObject.Find("DirectionalLight");
        } else {
            light.active = false;
            // Scales the dome to 95% of the camera's far clip distance and centres it on the
            // camera, so it sits just inside the clip range. For example, a far plane of 1000
            // gives a scale of 950 on each axis.
            float v = 0.95f * GetComponent<Camera>().farClipPlane;
            sky.transform.localScale = new Vector3(v, v, v);
            sky.transform.position = transform.position;
        }
    }
	
	void OnGUI () {
        ctx = Context.getContext();
        if (ctx == null || mn == null)
        {
            return; // this happens when exiting the game, or when the UI could not be created
        }

        // An exit flag of 1 overrides the current state, so the next menu update receives
        // LEVEL_EXIT.
        if (ctx.getExitFlag() == 1) {
			menuState = Context.LEVEL_EXIT;
        }

        //process menu states
		mn[0].update((int)menuState);
    }

	private void menuMainUpdate(UIMenu uim) {
		// Acts only when the job reports finished with return code 0. A failed job leaves this
		// screen open. After success, a fresh Job replaces the finished one.
		if (myJob.Finish() && myJob.retCode == 0) {
            PurchaseMenu.gInd = ctx.curModel;
			PurchaseMenu.gItems = ctx.modelItems;
            PurchaseMenu.type = 0;
            PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
            Application.LoadLevel(Context.LEVEL_PURCHASE);
			myJob = new Job();
        }
	}
	
    // menu functions
	private void menuMain(UIMenu uim) {
		// menu 0
		string text;

		text = "You can make new models using EvneRo for Windows:";
		uim.goList.Add(ui.CreateImage(0.05f, 0.05f, 0.9f, 0.25f, null, new UIStyle(null, null, "SpriteWBTrans0")));
		uim.goList.Add(ui.CreateText(0.05f, 0.06f, 0.9f, 0.15f, null, text)); 
		uim.goList.Add(ui.CreateButton(0.30f, 0.2f, 0.4f, 0.08f, null, "EvneRo RC Flight Simulator", delegate() {
			Application.OpenURL("http://simulator.example");
		}));

		text = "Importing extra models is easy, just read the instructions:";
		uim.goList.Add(ui.CreateImage(0.05f, 0.35f, 0.9f, 0.25f, null, new UIStyle(null, null, "SpriteWBTrans0")));
		uim.goList.Add(ui.CreateText(0.05f, 0.36f, 0.9f, 0.15f, null, text));
		uim.goList.Add(ui.CreateButton(0.30f, 0.5f, 0.4f, 0.08f, null, "Import Models Instructions", delegate() {
			Application.OpenURL("http://simulator.example/models1.html");
		}));

		string importTitle = "Import Models:";

		string urlPrompt = "Enter Model Import URL:";
        // The name "text3" lets later setTText calls overwrite this title with status text from
        // the test commands.
        GameObject titleObj = ui.CreateText(0.05f, 0.65f, 0.9f, 0.1f, "text3", importTitle);
		uim.goList.Add(titleObj);
		GameObject inputObj = ui.CreateInput(0.1f, 0.76f, 0.8f, 0.06f, null, null, null,
			delegate(string s) {
		});

		// The returned object is a wrapper, so the InputField is looked up among its children. The
		// Import handler reads and clears the field through the captured inf.
		InputField inf = inputObj.GetComponentInChildren<InputField>();
		inf.lineType = InputField.LineType.SingleLine;

		Text[] inputTexts = inf.gameObject.GetComponentsInChildren<Text>(); // Input Field contains placeholder:UnityEngine.UI.Text and Text child. The child is what is printed
		if (inputTexts[0].name == "Placeholder") {
			inputTexts[0].text = urlPrompt;
		} else {
			inputTexts[0].text = urlPrompt;
		}

		uim.goList.Add(inputObj);

		uim.goList.Add(ui.CreateButton(0.1f, 0.85f, 0.2f, 0.08f, null, "Back", delegate() {
			Application.LoadLevel(Context.LEVEL_MENU);
		}));
		uim.goList.Add(ui.CreateButton(0.7f, 0.85f, 0.2f, 0.08f, null, "Import", delegate() {
			// This local shadows the field of the same name. Only the text typed at the moment of
			// the press is used.
			string inText = inf.text;
			if (inText != null) {
				inText = inText.Trim();
				Debug.Log("intext=" + inf.text);

				// Each press first clears the purchase override. It is set again only when the
				// five-character check below matches.
				ctx.testPurchase = 0; // clear the purchase override
                // Any five-character input resets ctx.test. Only one specific code, compared
                // character by character, also turns on testPurchase and purchaseEnabled.
                if (inText.Length == 5) {
                    ctx.test = 0;
                    if (inText[4] == '2' && inText[3] == '7' && inText[2] == '1' && inText[1] == '5' && inText[0] == 't') {
                        ctx.testPurchase = 1;
                        ctx.purchaseEnabled = true;
                    }
                }
                // "setpurch a b" parses a into totalPurchasedTest and b into totalPurchasedValue.
                // Missing or non-numeric parts raise an exception, which is swallowed, so the
                // values stay at 1 and 0. For example, "setpurch 2 5" sets 2 and 5 and enables
                // purchasing, while "setpurch 3" disables it.
                if (inText.IndexOf("setpurch") >= 0) {
                    uim.setTText("text3", "1 purch=" + ctx.totalPurchased + " tme=" + ctx.getTotalUseTime() + " ic=" + ctx.getModelGameItem(ctx.curModel).importedContent);
                    ctx.totalPurchasedTest = 1;
                    ctx.totalPurchasedValue = 0;
                    inText = inText.Trim();
                    string[] ss = inText.Split(' ');
                    // setpurch i i
                    try {
                        ctx.totalPurchasedTest = Int32.Parse(ss[1]);
                        ctx.totalPurchasedValue = Int32.Parse(ss[2]);
                    } catch (Exception e) {
                        // take the default 1,0
                    }
                    if (ctx.totalPurchasedTest == 2) {
                        ctx.purchaseEnabled = true;
                    }
                    if (ctx.totalPurchasedTest == 3) {
                        ctx.purchaseEnabled = false;
                    }

                    Debug.Log("setpurch " + ctx.totalPurchasedTest + " " + ctx.totalPurchasedValue + " ctx.totalPurchased=" + ctx.totalPurchased  + " totTime " + ctx.addTestTotalTime + " total purch set to " + ctx.addTestTotalPurch + " Restart the app to revert to expected runtime add behavior");
                }
                // addtest1 and addtest2 differ only in the addTest mode they set. Both default to
                // the current use time and purchase count, and both replace them with the two
                // numbers that follow when those parse.
                if (inText.IndexOf("addtest1") >= 0) {
                uim.setTText("text3", "1 purch=" + ctx.totalPurchased + " tme=" + ctx.getTotalUseTime() + " ic=" + ctx.getModelGameItem(ctx.curModel).importedContent);
                    ctx.addTest = 1;
                    ctx.addTestTotalTime = ctx.getTotalUseTime();
                    ctx.addTestTotalPurch = ctx.totalPurchased;
                    inText = inText.Trim();
                    string[] ss = inText.Split(' ');
    // addtest i i
                    try {
                        ctx.addTestTotalTime = Int32.Parse(ss[1]);
                        ctx.addTestTotalPurch = Int32.Parse(ss[2]);
                    } catch (Exception e) {
                        // take the default time and total purchase
                    }
                    Debug.Log("1 testing adds enabled. totTime set to " + ctx.addTestTotalTime + " total purch set to " + ctx.addTestTotalPurch + " Restart the app to revert to expected runtime add behavior");
                }

                if (inText.IndexOf("addtest2") >= 0) {
                    uim.setTText("text3", "2 purch=" + ctx.totalPurchased + " tme=" + ctx.getTotalUseTime() + " ic=" + ctx.getModelGameItem(ctx.curModel).importedContent);
                    ctx.addTest = 2;
                    ctx.addTestTotalTime = ctx.getTotalUseTime();
                    ctx.addTestTotalPurch = ctx.totalPurchased;
                    inText = inText.Trim();
                    string[] ss = inText.Split(' ');
// addtest i i
                    try {
                        ctx.addTestTotalTime = Int32.Parse(ss[1]);
                        ctx.addTestTotalPurch = Int32.Parse(ss[2]);
                    } catch (Exception e) {
                        // take the default time and total purchase
                    }
                    Debug.Log("2 testing adds enabled. totTime set to " + ctx.addTestTotalTime + " total purch set to " + ctx.addTestTotalPurch + " Restart the app to revert to expected runtime add behavior");
                }


                if (!inText.StartsWith("http://") && !inText.StartsWith("https://")) {
                    inText = String.Empty;
                    Debug.Log("intext not start with http or https");
				}
				if (inText.Length > 0) {
					Debug.Log("load " + inText);
                    myJob.setURL(inText);
					myJob.Start();
				}
                // The field is emptied after every press, whether or not a download started.
                inText = String.Empty;
				Debug.Log("clear intext");
				inf.text = String.Empty;
				if (inputTexts[0].name == "Placeholder") {
					inputTexts[0].text = urlPrompt;
				} else {
					inputTexts[0].text = inText;
				}
			}
		}));
	}
}
