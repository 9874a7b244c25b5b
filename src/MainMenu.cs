/*
 * Runs the main menu scene as a set of panels chosen by the float menuState. Start registers each
 * panel in the mn table as a UIMenu with a level number and create, update and destroy callbacks.
 * OnGUI hands every entry the current state on each call. Panel buttons steer the flow only by
 * writing menuState, by changing settings on the shared Context, or by loading another scene.
 * Update turns the displayed model and aims this camera at it, and OnPreCull fits the TOD_Sky dome
 * around the camera. The review prompt keeps its schedule in PlayerPrefs as space-separated
 * floats.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Sits on a camera object: OnPreCull only runs for camera scripts, and the sky code reads
/// GetComponent&lt;Camera&gt;(). All panel code reads and writes the shared ctx rather than keeping
/// its own copies of settings.
/// </summary>
public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Size of the mn table. Start fills slots 0 to 14 and OnGUI drives only those slots.
    /// </summary>
    int menuNum = 20;
    /// <summary>
    /// Shared game state. Update and OnGUI fetch it again on each call; Start and OnPreCull return
    /// early while it is missing.
    /// </summary>
    Context ctx = null;
    /// <summary>
    /// Set to null when CreateUI reports failure. mn then stays null as well, which makes OnGUI do
    /// nothing.
    /// </summary>
    UIUtil ui = null;
    /// <summary>
    /// Panel table built in Start. Slot 0 is the record button, driven by recButtonFlag. Slots 1 to
    /// 14 are driven by menuState.
    /// </summary>
    UIMenu[] mn = null;
    Vector3 pos = new Vector3();
	/// <summary>
	/// Set by the Exit button. Update calls Application.Quit once it gets past its early returns,
	/// so the quit waits for the next Update in which ctx and ctx.modelObject exist.
	/// </summary>
	bool exitFlag = false;

    public MainMenu()
    {
    }
    /// <summary>
    /// Found by name "DirectionalLight" on the first OnPreCull pass that runs while sky is still
    /// null. It is switched off on every later pass.
    /// </summary>
    UnityEngine.GameObject light = null;
    /// <summary>
    /// Cached sky component. While it stays null, OnPreCull keeps retrying the lookup instead of
    /// scaling the dome.
    /// </summary>
    TOD_Sky sky = null;
    UnityEngine.GameObject review1 = null;
    UnityEngine.GameObject review2 = null;
    UnityEngine.GameObject review3 = null;
    UnityEngine.GameObject eventSystem = null;
    int rState = 0;

    void Awake()
    {
    }
    /// <summary>
    /// Level value for the record button entry: it is 1 when Start passes it to the constructor of
    /// mn[0]. MainPanel sets it to 1 and MainPanelClosed sets it to 0, yet OnGUI also sets it to 0
    /// right before handing it to mn[0].
    /// </summary>
    int recButtonFlag = 1;
    /// <summary>
    /// Normal button colours, saved the first time recording is seen. The all-zero default Color is
    /// the marker for "not captured yet", so updateRecButton compares against new Color().
    /// </summary>
    Color recColor = new Color();
    Color recTextColor = new Color();
    /// <summary>
    /// Current panel level, held as a float and cast to int for UIMenu. Every button callback moves
    /// between panels by assigning one of the Context LEVEL constants here.
    /// </summary>
    float menuState = Context.LEVEL_MENU;
    /// <summary>
    /// The table must exist before the first OnGUI, because OnGUI reads mn[0] to mn[14] by index.
    /// It stays null if the context is missing or the UI fails, and then OnGUI returns at once.
    /// </summary>
    void Start()
    {
        ctx = Context.getContext();
        if (ctx == null)
            return;

        ui = new UIUtil();

        // CreateUI reports a float status, and any value above zero is treated as failure.
        // ui.state is logged for diagnosis.
        if (ui.CreateUI() > 0f)
        {
            Debug.Log("Unable to init UI - state=" + ui.state);
            ui = null;
            return;
        }

        Debug.Log("UI Created");

        mn = new UIMenu[menuNum];
        // Slot 0 has an update callback but no destroy callback, so the record button's colours
        // are refreshed by updateRecButton.
        mn[0] = new UIMenu(recButtonFlag, new create(recButton), new update(updateRecButton), null);
        // MainPanel is the only entry with a destroy callback for the main panel. That callback
        // clears recButtonFlag when the panel is torn down.
        mn[1] = new UIMenu(Context.LEVEL_MENU, new create(MainPanel), null, new destroy(MainPanelClosed));
        mn[2] = new UIMenu(Context.LEVEL_CAMERA, new create(CameraPanel), null, null);
        // The destroy callback of the wind list loads the previewed wind when selWind differs from
        // curWind.
        mn[3] = new UIMenu(Context.LEVEL_WEATHER, new create(Weather1Panel), new update(Weather1PanelUpdate), new destroy(Weather1PanelClosed));
        mn[4] = new UIMenu(Context.LEVEL_WEATHER1, new create(Weather2Panel), new update(Weather2PanelUpdate), null);
        mn[5] = new UIMenu(Context.LEVEL_CTLSETUP, new create(CtlSetupPanel), new update(CtlSetupPanelUpdate), null);
        mn[6] = new UIMenu(Context.LEVEL_CTLMODE, new create(CtlModePanel), null, null);
        mn[7] = new UIMenu(Context.LEVEL_CTLSELECT, new create(CtlSelectPanel), null, null);
        mn[8] = new UIMenu(Context.LEVEL_CTLSELECT1, new create(CtlSelect1Panel), null, null);
        mn[9] = new UIMenu(Context.LEVEL_CTLHELP, new create(CtlHelpPanel), null, null);
        mn[10] = new UIMenu(Context.LEVEL_SKILL, new create(CtlSkillPanel), new update(CtlSkillPanelUpdate), null);
        mn[11] = new UIMenu(Context.LEVEL_EXIT, new create(ExitPanel), null, null);
        mn[12] = new UIMenu(Context.LEVEL_REVIEW1, new create(Review1Panel), null, null);
        mn[13] = new UIMenu(Context.LEVEL_REVIEW2, new create(Review2Panel), null, null);
        mn[14] = new UIMenu(Context.LEVEL_REVIEW3, new create(Review3Panel), null, null);

        // Model first, then landscape selection, then landscape instantiation. ctx.model is read
        // just below, so these calls must come before the freezing block.
        ctx.instantiateModel();     // if we are coming from editor check if
        // we need to instantiate a model
        ctx.getProperLandscape();   // if we are coming from editor switch

        ctx.instantiateLandscape(); // if we are coming form editor check

        // Fixed mid-grey ambient light for the menu scene, regardless of the landscape loaded.
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);

        // The menu only displays the model. It is frozen and silenced here, and Update then turns
        // it by hand.
        if (ctx.model != null)
        {
            // A kinematic body is not moved by physics, so gravity or collisions cannot disturb
            // the rotation that Update applies through the transform.
            Rigidbody rb = ctx.model.GetComponent<Rigidbody>();
            if (rb != null)
                rb.isKinematic = true;

            // Mutes the model's own AudioSource and also asks ModelControl to mute, so the sound
            // is silenced either way.
            if (ctx.model.gameObject.GetComponent<AudioSource>() != null)
                ctx.model.gameObject.GetComponent<AudioSource>().mute = true;

            ModelControl mc = ctx.model.GetComponent<ModelControl>();
            if (mc != null)
                mc.muteSound(true);
        }
    }

    /// <summary>
    /// Update callback for mn[0]. goList[0] is the object added by recButton, and its first child
    /// carries the Button. While recording it works in two phases: the first call only saves the
    /// normal colours, and later calls paint the button red. Example: isRecording becomes 1, the
    /// first call saves the colours, and the second call turns the image red with the saved alpha
    /// and the text red.
    /// </summary>
    void updateRecButton(UIMenu uim)
    {
        GameObject goo = uim.goList[0];

        Button b = goo.transform.GetChild(0).gameObject.GetComponent<Button>();
        Text t = b.GetComponentInChildren<Text>();
        // Checked separately from the zero case below, so a negative isRecording changes nothing.
        if (ctx.isRecording > 0f)
        {
            if (recColor == new Color())
            {
                recColor = b.GetComponent<Image>().color;
                recTextColor = t.color;
            }
            else
            {
                b.GetComponent<Image>().color = new Color(1, 0, 0, recColor.a);
                t.color = Color.red;
            }
        }
        // Puts back the saved colours once recording stops. recColor is kept afterwards, so the
        // next recording turns red on its first update.
        if (ctx.isRecording == 0f)
        {
            if (recColor != new Color())
            {
                b.GetComponent<Image>().color = recColor;
                t.color = recTextColor;
            }
        }
    }

    /// <summary>
    /// Builds the record button near the top-right corner. The click handler toggles on
    /// ctx.isRecording: 0 starts an Everyplay recording, and a positive value clears the flag and
    /// opens Everyplay's sharing modal. A negative value does nothing.
    /// </summary>
    void recButton(UIMenu uim)
    {
        string s = "Rec";
        UIStyle st = new UIStyle("RecordButton", null, null);

        uim.goList.Add(ui.CreateButton(0.91f, 0.94f, 0.08f, 0.05f, "Record", s, st, () =>
        {
            Debug.Log("Record p[ressed -------------------");
            if (ctx.isRecording == 0f)
            {
                ctx.isRecording = 1f;
                Everyplay.StartRecording();
            }
            else
                if (ctx.isRecording > 0f)
                {
                    ctx.isRecording = 0f;
                    Debug.Log("everyplay show -------------------");

                    Everyplay.ShowSharingModal();
                }
        }));
    }
    /// <summary>
    /// Needs both ctx and ctx.modelObject. Until both exist, the menu skips the ad manager tick,
    /// Escape handling, camera aiming and the quit check.
    /// </summary>
    void Update()
    {
        ctx = Context.getContext();

        if (ctx == null)
            return;


        if (ctx.modelObject == null)
            return;

        // Ticks the ad manager with this frame's time, tagged with the menu level.
        ctx.addMan.Update(Time.deltaTime, Context.LEVEL_MENU, false);

        // Escape on the main panel opens the exit panel, leaves the exit panel as it is, and
        // returns from any other panel to the main panel. The return skips the aiming, rotation
        // and quit steps for that frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuState == Context.LEVEL_MENU)
                menuState = Context.LEVEL_EXIT;
            else
                if (menuState == Context.LEVEL_EXIT)
                    menuState = Context.LEVEL_EXIT;
                else
                    menuState = Context.LEVEL_MENU;

            return;
        }


        // The look target is one unit above the model's localPosition, so the camera frames a
        // point slightly above the model's origin.
        Vector3 pos = ctx.modelObject.transform.localPosition;
        pos.y += 1f;

        transform.LookAt(pos);
        // Turns rotSpeed degrees per second about the vertical axis. Example: rotSpeed 30 and a
        // 0.02 s frame give 0.6 degrees this frame.
        ctx.modelObject.transform.Rotate(Vector3.up * Time.deltaTime * ctx.rotSpeed);

        if (exitFlag)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Runs before this camera culls. Passes with sky still null only look up the sky and the
    /// light. Once sky is set, each pass hides the light and scales and moves the dome.
    /// </summary>
    protected void OnPreCull()
    {
        if (!ctx)
            return;
        if (sky == null)
        {
            // If ctx.skyDome is missing, sky stays null and the lookup repeats on each pass.
            if (ctx.skyDome)
                sky = ctx.skyDome.GetComponent<TOD_Sky>();

            light = GameObject.Find("DirectionalLight");
        }
        else
        {
            light.active = false;

            // The dome is scaled to 95% of the far clip distance and centred on the camera, so it
            // stays inside the rendered range. Example: farClipPlane 1000 gives a scale of 950 on
            // each axis.
            float s = 0.95f * GetComponent<Camera>().farClipPlane;
            sky.transform.localScale = new Vector3(s, s, s);
            sky.transform.position = transform.position;
        }


    }

    /// <summary>
    /// Drives the panels first and then applies changes of state. A menuState change made further
    /// down is therefore only seen by the panels on the next OnGUI call.
    /// </summary>
    void OnGUI()
    {
        if (mn == null)
            return;

        // The record entry is always handed 0 here, whatever value MainPanel or MainPanelClosed
        // last stored.
        recButtonFlag = 0;
        mn[0].update(recButtonFlag);

        // Every panel entry gets the same state. Each was registered with its own level in Start.
        mn[1].update((int)menuState);
        mn[2].update((int)menuState);
        mn[3].update((int)menuState);
        mn[4].update((int)menuState);
        mn[5].update((int)menuState);
        mn[6].update((int)menuState);
        mn[7].update((int)menuState);
        mn[8].update((int)menuState);
        mn[9].update((int)menuState);
        mn[10].update((int)menuState);

        mn[11].update((int)menuState);
        mn[12].update((int)menuState);
        mn[13].update((int)menuState);
        mn[14].update((int)menuState);

        ctx = Context.getContext();

        // Other scenes and panels can ask for a submenu through ctx.mainMenuSubmenu. It is applied
        // once and reset to 0. Example: Accept in controller select sets it to LEVEL_CTLSETUP and
        // menuState to LEVEL_MENU, so one call runs with the main menu level before controls setup
        // takes over.
        if (ctx.mainMenuSubmenu > 0)
        {
            menuState = ctx.mainMenuSubmenu;
            ctx.mainMenuSubmenu = 0;
        }

        // The review check runs on every OnGUI call while the prompt is enabled. It changes the
        // panel only when its schedule falls due.
        if (ctx.enableReveiwPrompt == 1f)
        {
            reviewTestNew();
        }

        // An exit request held in the context forces the exit panel on each call for as long as
        // the flag reads 1.
        if (ctx.getExitFlag() == 1f)
        {
            menuState = Context.LEVEL_EXIT;
        }

        // Stick overlays show only on the control setup, mode, select, help and skill panels.
        // Every other state, LEVEL_CTLSELECT1 included, clears them.
        if (menuState != Context.LEVEL_CTLSETUP &&
            menuState != Context.LEVEL_CTLMODE &&
            menuState != Context.LEVEL_CTLSELECT &&
            menuState != Context.LEVEL_CTLHELP &&
            menuState != Context.LEVEL_SKILL
            )
        {
            ctx.showControlSticks = 0f;
        }

    }

    /// <summary>
    /// First review question. No leads to the feedback form (LEVEL_REVIEW3) and Yes leads to the
    /// rating request (LEVEL_REVIEW2).
    /// </summary>
    void Review1Panel(UIMenu uim)
    {
        String t;
        t = "Do you love Absolute RC Simulator?";
        uim.goList.Add(ui.CreateImage(0.25F, 0.35F, 0.5F, 0.3F, null, null));
        uim.goList.Add(ui.CreateText(0.30F, 0.38F, 0.4F, 0.15F, null, t));
        uim.goList.Add(ui.CreateButton(0.28F, 0.55F, 0.2F, 0.08F, null, "No", () =>
        {
            menuState = Context.LEVEL_REVIEW3;
        }));
        uim.goList.Add(ui.CreateButton(0.52F, 0.55F, 0.2F, 0.08F, null, "Yes", () =>
        {
            menuState = Context.LEVEL_REVIEW2;

        }));

    }

    /// <summary>
    /// Rating request with three choices: open a store page, postpone, or decline.
    /// </summary>
    void Review2Panel(UIMenu uim)
    {
        String t;
        t = "We are happy to hear that you like Absolute RC!" +
            "\n\nWould you take a moment to rate us in the App Store?";
        uim.goList.Add(ui.CreateImage(0.25F, 0.1F, 0.5F, 0.8F, null, null));
        uim.goList.Add(ui.CreateText(0.27F, 0.2F, 0.46F, 0.3F, null, t));
        uim.goList.Add(ui.CreateButton(0.4F, 0.5F, 0.2F, 0.09F, null, "Rate This App", () =>
        {
            Debug.Log("app store review ==================");
            // The default target is the first string. Each following check that matches modelType
            // and appType replaces it, and any other pairing keeps the default.
            String url = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
            if (ctx.modelType == Context.APP_HELI && ctx.appType == Context.APP_IAP)
                url = "market://details?id=com.wellafen.cvheli2";

            if (ctx.modelType == Context.APP_PLANE && ctx.appType == Context.APP_IAP)
                url = "market://details?id=com.wellafen.cvplane2";

            if (ctx.modelType == Context.APP_BOATS && ctx.appType == Context.APP_IAP)
                url = "market://details?id=com.wellafen.boat1";

            if (ctx.modelType == Context.APP_ALL && ctx.appType == Context.APP_IAP)
                url = "market://details?id=com.wellafen.cvall";

            if (ctx.modelType == Context.APP_HELI && ctx.appType == Context.APP_FULL)
                url = "market://details?id=com.wellafen.cvapp1";

            if (ctx.modelType == Context.APP_PLANE && ctx.appType == Context.APP_FULL)
                url = "market://details?id=com.wellafen.cvplane1";

            Application.OpenURL(url);
        }));

        uim.goList.Add(ui.CreateButton(0.4F, 0.62F, 0.2F, 0.09F, null, "Remind me Later", () =>
        {
            Debug.Log("remind me latter ==================");
            // Re-arms the prompt and sets its due time to the current total use plus the interval
            // in revParams[2]. Example: total use 500 and interval 300 give a due time of 800,
            // saved as text. This relies on revParams holding three values, which reviewTestNew
            // checks before it opens LEVEL_REVIEW1.
            revParams[0] = 1f;
            revParams[1] = ctx.getTotalUseTime() + revParams[2];
            ropt = floatsToString(revParams);
            PlayerPrefs.SetString(reviewKey, ropt);
            PlayerPrefs.Save();
            menuState = Context.LEVEL_MENU;
        }));

        // Only returns to the menu. reviewTestNew already set the armed flag to 0 and saved it, so
        // the prompt does not come back.
        uim.goList.Add(ui.CreateButton(0.4F, 0.74F, 0.2F, 0.09F, null, "No Thanks", () =>
        {
            menuState = Context.LEVEL_MENU;
        }));
    }

    /// <summary>
    /// Feedback form. The text typed in goIn is read only when Submit is pressed, so the change
    /// callback can stay empty.
    /// </summary>
    void Review3Panel(UIMenu uim)
    {
        String t;
        t = "Please give us your feedback and we will make the app better!";

        uim.goList.Add(ui.CreateImage(0.2F, 0.2F, 0.6F, 0.6F, null, null));
        GameObject goIn = ui.CreateInput(0.25F, 0.4F, 0.5F, 0.2F, null, null, null, (String v) =>
        {
        });

        uim.goList.Add(ui.CreateText(0.25F, 0.26F, 0.5F, 0.1F, null, t));
        uim.goList.Add(goIn);
        uim.goList.Add(ui.CreateButton(0.25F, 0.65F, 0.2F, 0.08F, null, "Cancel", () =>
        {
            menuState = Context.LEVEL_MENU;
        }));
        uim.goList.Add(ui.CreateButton(0.55F, 0.65F, 0.2F, 0.08F, null, "Submit", () =>
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", "comment");
            form.AddField("appid", "ABC");
            form.AddField("os", "iOS");
            form.AddField("apiKey", "ABC");

            InputField inp = goIn.GetComponentInChildren<InputField>();
            String val = inp.text;
            Debug.Log("txt=" + val);

            form.AddField("data", WWW.EscapeURL(val));

            WWW www;
            String sur = null;
            // Two-step send: a text file under ctx.webAddress names the endpoint, and its trimmed
            // contents become the POST target.
            String loc = ctx.webAddress + "/absoluteSimServerEndPoint.txt";
            www = new WWW(loc);
            // Waits in place until the request finishes before reading error or text.
            while (!www.isDone) { }
            if (www.error == null)
            {
                sur = www.text.Trim();
            }
            // When the endpoint lookup fails, nothing is posted and the panel simply closes.
            if (sur != null)
            {
                Debug.Log("server url=" + sur);
                www = new WWW(sur, form);
                while (!www.isDone) { }
                if (www.error == null)
                {
                    Debug.Log("comment sent");
                }
                else
                {
                    Debug.Log("failed to send a comment");
                }
            }
            
            // Returns to the main menu whether or not the comment was sent.
            menuState = Context.LEVEL_MENU;

        }));
    }

    /// <summary>
    /// Review schedule. [0] above zero means the prompt is armed, [1] is the total-use time at
    /// which it falls due, and [2] is the interval that "Remind me Later" adds.
    /// </summary>
    float[] revParams = null;
    /// <summary>
    /// Text form of revParams, as stored in PlayerPrefs under reviewKey.
    /// </summary>
    String ropt = null;
    String reviewKey = "Review1";
    float controlSelectMenu = 0f;
    /// <summary>
    /// Loads the schedule once: from PlayerPrefs if saved, otherwise from an option line. Then,
    /// while armed, it opens the first review panel once total use passes the due time. If neither
    /// source yields values, revParams stays null and the lookup repeats on each call.
    /// </summary>
    void reviewTestNew()
    {
        if (revParams == null)
        {
            ropt = PlayerPrefs.GetString(reviewKey, String.Empty);
            if (ropt == String.Empty)
            {
                // check options
                if (ctx.optionLines != null)
                {
                    for (int ii = 0; ii < ctx.optionLines.Length; ii++)
                    {
                        Debug.Log("ctx.optionLines=" + ctx.optionLines[ii]);
                        // The keyword may appear anywhere in the line, but the value is taken from
                        // a fixed offset of the keyword's length (12 characters). That matches the
                        // text after the keyword only when the line starts with it.
                        if (ctx.optionLines[ii].IndexOf("reviewParams") >= 0)
                        {
                            ropt = ctx.optionLines[ii].Substring("reviewParams".Length);
                            Debug.Log("set reviewOptions=" + ropt);
                            // now set it
                            revParams = stringToFloats(ropt);
                            // The due time in the option is relative and is made absolute here. A
                            // result with fewer than three values is kept in memory but not saved,
                            // and the length check below then stops the test.
                            if (revParams != null && revParams.Length > 2)
                            {
                                revParams[1] = revParams[1] + ctx.getTotalUseTime();
                                ropt = floatsToString(revParams);
                                PlayerPrefs.SetString(reviewKey, ropt);
                                PlayerPrefs.Save();
                            }
                        }
                    }
                }
            }
            else
            {
                revParams = stringToFloats(ropt);
            }
        }

        if (revParams == null)
            return;

        if (revParams.Length < 3)
            return;

        if (revParams[0] > 0f)
        {
            // Disarms and saves before opening the panel, so the prompt shows once per arming even
            // if the app stops during it.
            if (ctx.getTotalUseTime() > revParams[1])
            {
                Debug.Log("2ctx.getTotalUseTime=" + ctx.getTotalUseTime() + " revParams[1]=" + revParams[1]);
                revParams[0] = 0f;
                ropt = floatsToString(revParams);
                PlayerPrefs.SetString(reviewKey, ropt);
                PlayerPrefs.Save();
                menuState = Context.LEVEL_REVIEW1;
            }
        }
    }

    /// <summary>
    /// Parses space-separated floats with the invariant culture, so "2.5" reads the same in every
    /// locale. Null or blank input gives null. A token that fails to parse becomes -999. Example:
    /// "1 abc 2.5" gives [1, -999, 2.5].
    /// </summary>
    public float[] stringToFloats(String s)
    {
        if (s == null)
            return null;

        s = s.Trim();

        String[] sp = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (sp == null)
            return null;
        if (sp.Length == 0)
            return null;

        float[] f = new float[sp.Length];
        for (int ii = 0; ii < f.Length; ii++)
        {
            f[ii] = -999f;
            try
            {
                f[ii] = float.Parse(sp[ii], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {

            }
        }
        return f;
    }

    /// <summary>
    /// Writes each value with a leading space using the invariant culture. Example: [1, 700, 300]
    /// gives " 1 700 300", and the Trim in stringToFloats removes the leading space when it is read
    /// back.
    /// </summary>
    public String floatsToString(float[] f)
    {
        if (f == null)
            return null;

        String s = string.Empty;
        for (int ii = 0; ii < f.Length; ii++)
        {
            s = s + " " + f[ii].ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return s;
    }

    /// <summary>
    /// Exit confirmation. The middle button opens a website in the browser, Back returns to the
    /// main panel, and Exit only sets exitFlag, leaving the quit to Update.
    /// </summary>
    void ExitPanel(UIMenu uim)
    {
        String t1 = "Get the best sim for Windows PC:";
        String t2 = "EvneRo RC Flight Simulator";
        String t3 = "Wind or rain outside, start flying now!";

        uim.goList.Add(ui.CreateText(0.2F, 0.25F, 0.6F, 0.1F, null, t1));
        uim.goList.Add(ui.CreateButton(0.2F, 0.4F, 0.6F, 0.1F, null, t2, () =>
        {
            Application.OpenURL("http://wellafen.com");
        }));

        uim.goList.Add(ui.CreateText(0.2F, 0.55F, 0.6F, 0.1F, null, t3));

        uim.goList.Add(ui.CreateButton(0.2F, 0.7F, 0.2F, 0.1F, null, "Back", () =>
        {
            menuState = Context.LEVEL_MENU;
        }));
        uim.goList.Add(ui.CreateButton(0.6F, 0.7F, 0.2F, 0.1F, null, "Exit", () =>
        {
            exitFlag = true;
        }));

    }

    /// <summary>
    /// Destroy callback of the main panel.
    /// </summary>
    void MainPanelClosed(UIMenu uim)
    {
        recButtonFlag = 0;
    }
    /// <summary>
    /// Builds the main panel from context state and first brings camMode into line with the game
    /// mode and model type. Each button either opens a submenu through menuState or loads another
    /// scene.
    /// </summary>
    void MainPanel(UIMenu uim)
    {
        recButtonFlag = 1;

        String s1 = "Model: " + ctx.modelItems[ctx.curModel].title;
        // A title longer than 15 characters is shown without the "Model: " prefix.
        if (ctx.modelItems[ctx.curModel].title.Length > 15)
            s1 = ctx.modelItems[ctx.curModel].title;

        // A camMode outside 1 to 8 leaves the camera label empty.
        String s2 = String.Empty;
        if (ctx.camMode == 1)
            s2 = ctx.camMode1;
        if (ctx.camMode == 2)
            s2 = ctx.camMode2;
        if (ctx.camMode == 3)
            s2 = ctx.camMode3;
        if (ctx.camMode == 4)
            s2 = ctx.camMode4;

        if (ctx.camMode == 5)
            s2 = ctx.camMode5;
        if (ctx.camMode == 6)
            s2 = ctx.camMode6;
        if (ctx.camMode == 7)
            s2 = ctx.camMode7;
        if (ctx.camMode == 8)
            s2 = ctx.camMode8;

        String s4 = "Field: " + ctx.landItems[ctx.curLandscape].title;
        String s5 = "Wind: " + ctx.wName[ctx.curWind];

        String s6 = "Sign In";
        if (ctx.membersLogin == 1f)
            s6 = "Sign Out";

        // Game mode 0 uses camera 1 in place of 8, and game mode 1 uses 8 in place of 1.
        if (ctx.getGX().getGameMode() == 0 && ctx.camMode == 8)
            ctx.camMode = 1;

        if (ctx.getGX().getGameMode() == 1 && ctx.camMode == 1)
            ctx.camMode = 8;

        // Helicopters and planes use cameras 1 to 4, with 5 to 7 mapped down and 8 mapped to 1.
        // Other types map 2 to 4 up to 5 to 7. Example: a plane in game mode 1 with camMode 1 goes
        // to 8 above and back to 1 here.
        if (ctx.mType == Context.M_HELI || ctx.mType == Context.M_PLANE)
        {
            if (ctx.camMode == 5)
                ctx.camMode = 2;
            if (ctx.camMode == 6)
                ctx.camMode = 3;
            if (ctx.camMode == 7)
                ctx.camMode = 4;
            if (ctx.camMode == 8)
                ctx.camMode = 1;
        }
        else
        {
            if (ctx.camMode == 2)
                ctx.camMode = 5;
            if (ctx.camMode == 3)
                ctx.camMode = 6;
            if (ctx.camMode == 4)
                ctx.camMode = 7;
        }

        if (ctx.membersFlag == 1f)
        {
            uim.goList.Add(ui.CreateButton(0.84f, 0.01f, 0.15f, 0.1f, "button2", s6, () =>
            {
                if (ctx.membersLogin == 0)
                {
                    // SignInMenu.menuState is a static field set before the scene load: 0 asks for
                    // sign-in and 1 for sign-out.
                    SignInMenu.menuState = 0f;
                    Application.LoadLevel(Context.LEVEL_SIGNIN);
                }
                else
                {
                    SignInMenu.menuState = 1f;
                    Application.LoadLevel(Context.LEVEL_SIGNIN);
                }
            }));
        }

        uim.goList.Add(ui.CreateButton(0.15f, 0.25f, 0.3f, 0.1f, "button1", s1, () =>
        {
            // Passes the current model index, the model list and type 0 to the purchase scene
            // through static fields before loading it.
            PurchaseMenu.gInd = ctx.curModel;
            PurchaseMenu.gItems = ctx.modelItems;
            PurchaseMenu.type = 0;
            PurchaseMenu.modelTypeStart = ctx.getModelGameItem(ctx.curModel).mType;
            Application.LoadLevel(Context.LEVEL_PURCHASE);
        }));

        uim.goList.Add(ui.CreateButton(0.15f, 0.4f, 0.3f, 0.1f, "button2", "Camera: " + s2, () =>
        {
            menuState = Context.LEVEL_CAMERA;
        }));

        uim.goList.Add(ui.CreateButton(0.15f, 0.55f, 0.3f, 0.1f, "button2", "Controls Setup", () =>
        {
            menuState = Context.LEVEL_CTLSETUP;
        }));

        uim.goList.Add(ui.CreateButton(0.55f, 0.25f, 0.3f, 0.1f, "button2", s4, () =>
        {
            PurchaseMenu.gInd = ctx.curLandscape;
            PurchaseMenu.gItems = ctx.landItems;
            PurchaseMenu.type = 1;

            GameItem gi = ctx.getLandGameItem(ctx.curLandscape);

            // Checks that come later override earlier ones. A field without boats starts at 1, a
            // helicopter-only field at 2, a boat field at 3 and a car field at 4. Example: a field
            // with both the boat and car flags set ends at 4. If no check matches, the earlier
            // static value stays.
            if (gi.landBoatFlag == 0f)
                PurchaseMenu.landTypeStart = 1;

            if (gi.landHeliFlag == 1f && gi.landPlaneFlag == 0f && gi.landBoatFlag == 0f && gi.landCarFlag == 0f)
                PurchaseMenu.landTypeStart = 2;

            if (gi.landBoatFlag == 1f)
                PurchaseMenu.landTypeStart = 3;

            if (gi.landCarFlag == 1f)
                PurchaseMenu.landTypeStart = 4;

            Application.LoadLevel(Context.LEVEL_PURCHASE);
        }));

        uim.goList.Add(ui.CreateButton(0.55f, 0.4f, 0.3F, 0.1F, "button2", s5, () =>
        {
            menuState = Context.LEVEL_WEATHER;
        }));

        uim.goList.Add(ui.CreateButton(0.55F, 0.55F, 0.3F, 0.1F, "button2", "User Content", () =>
        {
            Application.LoadLevel(Context.LEVEL_IMPORT);
        }));
        uim.goList.Add(ui.CreateButton(0.35F, 0.85F, 0.3F, 0.1F, "button2", "Start", () =>
        {
            Application.LoadLevel(Context.LEVEL_PLAY);
        }));

        // Shows the banner only while nothing has been bought. The text object is found again by
        // addName so that its alignment can be set.
        if (ctx.totalPurchased == 0)
        {
            uim.goList.Add(ui.CreateText(new Rect(0.1F, 0.1F, 0.8F, 0.05F), addName, addText));
            uim.getTextObject(addName).alignment = TextAnchor.UpperCenter;
        }
    }

    /// <summary>
    /// Object name used to find the banner text through uim.getTextObject.
    /// </summary>
    string addName = "addText";
    string addText = "Any purchase stops adds for all stock models!";

    /// <summary>
    /// Returns a yellow-text style for the active camera button, or null for the default look. The
    /// control, mode, skill and wind helpers below follow the same pattern with their own context
    /// field.
    /// </summary>
    UIStyle getCameraStyle(int i)
    {
        UIStyle s = new UIStyle();
        s.buttonTextColor = Color.yellow;
        if (ctx.camMode == i)
            return s;
        else
            return null;
    }

    /// <summary>
    /// Camera choice panel. The first button is camera 1 in game mode 0 and camera 8 in game mode
    /// 1. Boats and cars get cameras 5 to 7 and the other types get 2 to 4. Each pick returns to
    /// the main panel.
    /// </summary>
    void CameraPanel(UIMenu uim)
    {
        String c1 = String.Empty;
        if (ctx.getGX().getGameMode() == 0f)
            c1 = ctx.camMode1;

        if (ctx.getGX().getGameMode() == 1f)
            c1 = ctx.camMode8;

        uim.goList.Add(ui.CreateButton(0.15F, 0.3F, 0.3F, 0.1F, "b1", c1, getCameraStyle(1), () =>
        {
            if (ctx.getGX().getGameMode() == 0f)
                ctx.camMode = 1;
            if (ctx.getGX().getGameMode() == 1f)
                ctx.camMode = 8;
            menuState = Context.LEVEL_MENU;
        }));

        if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR)
        {
            uim.goList.Add(ui.CreateButton(0.55f, 0.3f, 0.3f, 0.1f, "b2", ctx.camMode5, getCameraStyle(5), () =>
            {
                ctx.camMode = 5; menuState = Context.LEVEL_MENU;
            }));
            uim.goList.Add(ui.CreateButton(0.15f, 0.5f, 0.3f, 0.1f, "b2", ctx.camMode6, getCameraStyle(6), () =>
            {
                ctx.camMode = 6; menuState = Context.LEVEL_MENU;
            }));
            uim.goList.Add(ui.CreateButton(0.55f, 0.5f, 0.3f, 0.1f, "b2", ctx.camMode7, getCameraStyle(7), () =>
            {
                ctx.camMode = 7; menuState = Context.LEVEL_MENU;
            }));

        }
        else
        {
            uim.goList.Add(ui.CreateButton(0.55f, 0.3f, 0.3f, 0.1f, "b2", ctx.camMode2, getCameraStyle(2), () =>
            {
                ctx.camMode = 2; menuState = Context.LEVEL_MENU;
            }));
            uim.goList.Add(ui.CreateButton(0.15f, 0.5f, 0.3f, 0.1f, "b2", ctx.camMode3, getCameraStyle(3), () =>
            {
                ctx.camMode = 3; menuState = Context.LEVEL_MENU;
            }));
            uim.goList.Add(ui.CreateButton(0.55f, 0.5f, 0.3f, 0.1f, "b2", ctx.camMode4, getCameraStyle(4), () =>
            {
                ctx.camMode = 4; menuState = Context.LEVEL_MENU;
            }));
        }

        if (ctx.mType == Context.M_PLANE || ctx.mType == Context.M_HELI)
        {
            String v = String.Empty;
            if (ctx.showCloseCam)
                v = "Close UP Camera ON";
            else
                v = "Close Up Camera OFF";

            // The toggle does not rebuild the panel. It flips showCloseCam and then rewrites the
            // label of every object named "toggle" in goList.
            uim.goList.Add(ui.CreateButton(0.35f, 0.89f, 0.3f, 0.1f, "toggle", v, null, () =>
            {
                if (ctx.showCloseCam)
                    ctx.showCloseCam = false;
                else
                    ctx.showCloseCam = true;

                if (ctx.showCloseCam)
                    v = "Close UP Camera ON";
                else
                    v = "Close Up Camera OFF";

                foreach (GameObject go in uim.goList)
                {
                    if (go.name == "toggle")
                    {
                        Button b1 = go.transform.GetChild(0).gameObject.GetComponent<Button>();
                        Text t = b1.GetComponentInChildren<Text>();
                        t.text = v;
                    }
                }
            }));
        }
    }

    /// <summary>
    /// IMGUI version of the highlight: a yellow copy of the button style for the active controller
    /// type and a white copy otherwise.
    /// </summary>
    GUIStyle getCtrType(int i)
    {
        GUIStyle g = getStyle1(1f);

        if (ctx.controllerType == i)
            g = getStyle1(0f);
        return g;
    }
    UIStyle getControlStyle(int i)
    {
        UIStyle s = new UIStyle();
        s.buttonTextColor = Color.yellow;
        if (ctx.controllerType == i)
            return s;
        else
            return null;
    }

    /// <summary>
    /// Controller type picker. On desktop (winFlag &gt; 0) the choices are GamePad and Keyboard,
    /// and a touch setting is moved to GamePad when the panel is built. Elsewhere the choices are
    /// Touch and GamePad. GamePad always continues to LEVEL_CTLSELECT1.
    /// </summary>
    void CtlSelectPanel(UIMenu uim)
    {

        uim.goList.Add(ui.CreateButton(0.4f, 0.89f, 0.2f, 0.1f, null, "Accept", getCameraStyle(4), () =>
        {
            ctx.mainMenuSubmenu = Context.LEVEL_CTLSETUP;
            controlSelectMenu = 0f;
            menuState = Context.LEVEL_MENU;
            // Keeps the choice across sessions as a float preference named "controllerType".
            PlayerPrefs.SetFloat("controllerType", ctx.controllerType);
            PlayerPrefs.Save();
            Debug.Log("saved controller type=" + ctx.controllerType);

        }));
        if (ctx.winFlag > 0f)
        {
            if (ctx.controllerType == 0f)
                ctx.controllerType = 1f;

            uim.goList.Add(ui.CreateButton(0.29f, 0.5f, 0.2f, 0.1f, null, "GamePad", getControlStyle(1),
            () =>
            {
                ctx.controllerType = 1f;
                menuState = Context.LEVEL_CTLSELECT1;
            }));
            uim.goList.Add(ui.CreateButton(0.51f, 0.5f, 0.2f, 0.1f, null, "Keyboard", getControlStyle(2),
            () =>
            {
                ctx.controllerType = 2f;
                menuState = Context.LEVEL_CTLSETUP;
            }));
        }
        else
        {
            uim.goList.Add(ui.CreateButton(0.29f, 0.5f, 0.2f, 0.1f, null, "Touch", getControlStyle(0), () =>
            {
                ctx.controllerType = 0f;
                menuState = Context.LEVEL_CTLSETUP;
            }));
            uim.goList.Add(ui.CreateButton(0.51f, 0.5f, 0.2f, 0.1f, null, "GamePad", getControlStyle(1), () =>
            {
                ctx.controllerType = 1f;
                menuState = Context.LEVEL_CTLSELECT1;
            }));
        }


    }

    /// <summary>
    /// Gamepad follow-up. Without saved controller data it loads the controller setup scene
    /// straight away, before adding any buttons.
    /// </summary>
    void CtlSelect1Panel(UIMenu uim)
    {
        if (ctx.controllerDataExist == 0f)
        {
            // load the  configuration
            Application.LoadLevel(Context.LEVEL_CONTROLLER_SETUP);
            return;
        }
        uim.goList.Add(ui.CreateText(0.2f, 0.4f, 0.6f, 0.1f, null, "For new GamePad you need to assign the controls"));

        uim.goList.Add(ui.CreateButton(0.19f, 0.5f, 0.3f, 0.1f, null, "Use Saved Controls", null, () =>
        {
            ctx.controllerType = 1f;
            // Marks the saved controller as connected so the stored mapping is used.
            ctx.cd.ctlConnected = 1f;
            menuState = Context.LEVEL_CTLSETUP;
        }));
        uim.goList.Add(ui.CreateButton(0.51f, 0.5f, 0.3f, 0.1f, null, "Assign Controls", null, () =>
        {
            Application.LoadLevel(Context.LEVEL_CONTROLLER_SETUP);
        }));

        uim.goList.Add(ui.CreateButton(0.40F, 0.89f, 0.3F, 0.1F, null, "Cancel", null, () =>
        {
            ctx.mainMenuSubmenu = Context.LEVEL_CTLSETUP;
            // Resets to touch. On desktop touch is not offered, so it then becomes keyboard:
            // winFlag 1 gives 0 and then 2.
            ctx.controllerType = 0;
            if (ctx.winFlag > 0f)
            {
                if (ctx.controllerType == 0f)
                    ctx.controllerType = 2f;
            }
            menuState = Context.LEVEL_MENU;
        }));

    }

    /// <summary>
    /// Updates the first Text in the children of every goList object with the given name, so
    /// duplicate names are all updated.
    /// </summary>
    void setBText(UIMenu uim, String bname, String btext)
    {
        foreach (GameObject go in uim.goList)
        {
            if (go.name == bname)
            {
                Text t = go.GetComponentInChildren<Text>();
                t.text = btext;
            }
        }
    }

    /// <summary>
    /// Keeps the stick toggle label in step with showInplaySticks, because the toggle changes the
    /// flag without rebuilding the panel.
    /// </summary>
    void CtlSetupPanelUpdate(UIMenu uim)
    {
        String s;
        s = "Show Control Sticks";
        if (ctx.showInplaySticks == 1f)
            s = "Hide Control Sticks";

        setBText(uim, "Ctlsticks", s);
    }
    /// <summary>
    /// Controls overview. Each button shows a current setting and opens its panel. Showing this
    /// panel copies showInplaySticks into showControlSticks so the stick overlay previews the
    /// choice.
    /// </summary>
    void CtlSetupPanel(UIMenu uim)
    {
        String c2 = "1";
        String c3 = "2";
        String c4 = "3";
        String t = "Controls: ";

        ctx.showControlSticks = ctx.showInplaySticks;

        if (ctx.controllerType == 0)
            c4 = "Touch";

        if(ctx.controllerType==1)
            c4 = "GamePad";

        if(ctx.controllerType==2)
            c4 = "Keyboard";

        uim.goList.Add(ui.CreateButton(0.025f, 0.4f, 0.3f, 0.1f, null, t + c4, null, () =>
        {
            menuState = Context.LEVEL_CTLSELECT;
        }));

        // A controlMode outside 1 to 4 leaves the placeholder "1". For boats and cars, values 5
        // and 6 of controlModeBoat replace the mode label.
        if (ctx.controlMode == 1) c2 = "Mode1";
        if (ctx.controlMode == 2) c2 = "Mode2";
        if (ctx.controlMode == 3) c2 = "Mode3";
        if (ctx.controlMode == 4) c2 = "Mode4";
        
        if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR)
        {
            if (ctx.controlModeBoat == 5) c2 = "RThrot";
            if (ctx.controlModeBoat == 6) c2 = "LThrot";
        }

        uim.goList.Add(ui.CreateButton(0.35f, 0.4f, 0.3f, 0.1f, null, t + c2, null, () =>
        {
            menuState = Context.LEVEL_CTLMODE;
        }));

        // Rates outside 1 to 3 keep the generic "Control Rates" label.
        c3 = "Control Rates";
        if (ctx.curSkill == 1) c3 = "Low";
        if (ctx.curSkill == 2) c3 = "Medium";
        if (ctx.curSkill == 3) c3 = "High";

        uim.goList.Add(ui.CreateButton(0.675f, 0.4f, 0.3f, 0.1f, null, "Control rates: " + c3, null, () =>
        {
            menuState = Context.LEVEL_SKILL;
        }));

        String cs = "Show Control Sticks";
        if (ctx.showInplaySticks == 1f)
            cs = "Hide Control Sticks";
        uim.goList.Add(ui.CreateButton(0.188f, 0.55f, 0.3f, 0.1f, "Ctlsticks", cs, null, () =>
        {
            if (ctx.showInplaySticks == 1f)
                ctx.showInplaySticks = 0f;
            else
                ctx.showInplaySticks = 1f;

            // Applies the toggle to the live overlay as well, so the change shows while this panel
            // is open.
            ctx.showControlSticks = ctx.showInplaySticks;
        }));

        uim.goList.Add(ui.CreateButton(0.512f, 0.55f, 0.3f, 0.1f, null, "Help: " + c4+", "+c2, null, () =>
        {
            menuState = Context.LEVEL_CTLHELP;
        }));

        uim.goList.Add(ui.CreateButton(0.40F, 0.89f, 0.2F, 0.1F, null, "Accept", null, () =>
        {
            menuState = Context.LEVEL_MENU;
            PlayerPrefs.SetFloat("controllerType", ctx.controllerType);
            PlayerPrefs.Save();
            Debug.Log("saved controller type=" + ctx.controllerType);
        }));
    }

    UIStyle getCtlModeStyle(int i)
    {
        UIStyle s = new UIStyle();
        s.buttonTextColor = Color.yellow;
        if (ctx.controlMode == i)
            return s;
        else
            return null;
    }
    /// <summary>
    /// IMGUI highlight for the active control mode, built with getStyle1.
    /// </summary>
    GUIStyle getCtrlStyle(int i)
    {
        GUIStyle g = getStyle1(1f);
        if (ctx.controlMode == i)
            g = getStyle1(0f);
        return g;
    }

    /// <summary>
    /// Control mode picker. Boats and cars choose the throttle side, which sets both
    /// controlModeBoat and controlMode (6 with 2, 5 with 1). Aircraft choose Mode1 to Mode4. Every
    /// choice returns to controls setup.
    /// </summary>
    void CtlModePanel(UIMenu uim)
    {
        if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR)
        {
            uim.goList.Add(ui.CreateButton(0.1f, 0.45f, 0.3f, 0.1f, null, "Throttle on Left", null, () =>
            {
                ctx.controlModeBoat = 6;
                ctx.controlMode = 2;
                menuState = Context.LEVEL_CTLSETUP;
            }));
            uim.goList.Add(ui.CreateButton(0.6f, 0.45f, 0.3f, 0.1f, null, "Throttle on Right", null, () =>
            {
                ctx.controlModeBoat = 5;
                ctx.controlMode = 1;
                menuState = Context.LEVEL_CTLSETUP;
            }));
            return;
        }

        uim.goList.Add(ui.CreateButton(0.15F, 0.2F, 0.3f, 0.1f, null, "Controls: Mode1", getCtlModeStyle(1), () =>
        {
            ctx.controlMode = 1;
            menuState = Context.LEVEL_CTLSETUP;
        }));

        uim.goList.Add(ui.CreateButton(0.55f, 0.2f, 0.3F, 0.1f, null, "Controls: Mode2", getCtlModeStyle(2), () =>
        {
            ctx.controlMode = 2;
            menuState = Context.LEVEL_CTLSETUP;
        }));


        uim.goList.Add(ui.CreateButton(0.15f, 0.4f, 0.3f, 0.1f, null, "Controls: Mode3", getCtlModeStyle(3), () =>
        {
            ctx.controlMode = 3;
            menuState = Context.LEVEL_CTLSETUP;
        }));


        uim.goList.Add(ui.CreateButton(0.55f, 0.4f, 0.3F, 0.1F, null, "Controls: Mode4", getCtlModeStyle(4), () =>
        {
            ctx.controlMode = 4;
            menuState = Context.LEVEL_CTLSETUP;
        }));

    }

    /// <summary>
    /// Help text for the current controller and mode. Boats and cars are handled first and return
    /// early. The aircraft part describes which stick carries each axis.
    /// </summary>
    void CtlHelpPanel(UIMenu uim)
    {
        String s1 = String.Empty;
        String s2 = String.Empty;
        String s3 = String.Empty;
        String s4 = String.Empty;
        String s5 = String.Empty;

        if (ctx.controllerType == 0f)
            s5 = "Touch";

        if (ctx.controllerType == 1f)
            s5 = "GamePad";

        if (ctx.controllerType == 2f)
            s5 = "Keyboard";

        uim.goList.Add(ui.CreateButton(0.01f, 0.01f, 0.24f, 0.07f, null, "Back To Controls", null, () =>
        {
            menuState = Context.LEVEL_CTLSETUP;
        }));

        // For boats and cars, controlModeBoat decides which side carries throttle: 5 puts steering
        // text on the left and 6 on the right.
        if (ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR)
        {
            if (ctx.controllerType == 0)
            {
                if (ctx.controlModeBoat == 5)
                {
                    s1 = "Rudder Control Area\n\nSlide sideways controls steering";
                    s2 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s1 = "Steering Control Area\n\nSlide sideways controls steering";

                }
                if (ctx.controlModeBoat == 6)
                {
                    s2 = "Rudder Control Area\n\nSlide sideways controls steering";
                    s1 = "Throttle Control Area\n\nSlide Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s2 = "Steering Control Area\n\nSlide sideways controls steering";

                }
                s3 = "RC Boats use Throttle and Rudder.";
                if (ctx.mType == Context.M_CAR)
                    s3 = "RC Cars use Throtle and Steering.";

                uim.goList.Add(ui.CreateText(0.2f, 0.1f, 0.6f, 0.2f, null, s3));
                // Touch areas are drawn as large buttons with no click handler, covering the left
                // and right halves of the screen.
                uim.goList.Add(ui.CreateButton(0.01f, 0.39f, 0.4f, 0.6f, null, s1, null, null));
                uim.goList.Add(ui.CreateButton(0.59f, 0.39f, 0.4f, 0.6f, null, s2, null, null));
            }
            if (ctx.controllerType == 1)
            {
                if (ctx.controlModeBoat == 5)
                {
                    s1 = "Left/Right controls steering";
                    s2 = "Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s1 = "Left/Right controls steering";

                }
                if (ctx.controlModeBoat == 6)
                {
                    s2 = "Left/Right controls steering";
                    s1 = "Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s2 = "Left/Right controls steering";

                }
                s3 = "RC Boats use Throttle and Rudder.";
                if (ctx.mType == Context.M_CAR)
                    s3 = "RC Cars use Throtle and Steering.";

                uim.goList.Add(ui.CreateText(0.2f, 0.1f, 0.6f, 0.2f, null, s3));
                uim.goList.Add(ui.CreateText(0.01f, 0.9f, 0.4f, 0.1f, null, s1));
                uim.goList.Add(ui.CreateText(0.59f, 0.9f, 0.4f, 0.1f, null, s2));

            }
            if (ctx.controllerType == 2)
            {
                if (ctx.controlModeBoat == 5)
                {
                    s1 = "Left/Right controls steering";
                    s2 = "Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s1 = "Left/Right controls steering";

                    // Keyboard hints depend on the throttle side, so the key text is chosen per
                    // value of controlModeBoat.
                    uim.goList.Add(ui.CreateText(0.00f, 0.5f, 0.3f, 0.2f, null, "Keys a,d - Left/Right"));
                    uim.goList.Add(ui.CreateText(0.68f, 0.5f, 0.3f, 0.2f, null, "U/D Arrows -  - Up/Down"));

                }
                if (ctx.controlModeBoat == 6)
                {
                    s2 = "Left/Right controls steering";
                    s1 = "Up/Down controls Throttle";
                    if (ctx.mType == Context.M_CAR)
                        s2 = "Left/Right controls steering";

                    uim.goList.Add(ui.CreateText(0.00f, 0.5f, 0.3f, 0.2f, null, "Keys w,s - Up/Down"));
                    uim.goList.Add(ui.CreateText(0.68f, 0.5f, 0.3f, 0.2f, null, "L/R Arrows - Left/Right"));


                }
                s3 = "RC Boats use Throttle and Rudder.";
                if (ctx.mType == Context.M_CAR)
                    s3 = "RC Cars use Throtle and Steering.";

                uim.goList.Add(ui.CreateText(0.2f, 0.1f, 0.6f, 0.2f, null, s3));
                uim.goList.Add(ui.CreateText(0.01f, 0.9f, 0.4f, 0.1f, null, s1));
                uim.goList.Add(ui.CreateText(0.59f, 0.9f, 0.4f, 0.1f, null, s2));
            }
            return;
            // end boat/car
        }

        // The four aircraft modes differ only in which stick carries throttle or elevator and
        // rudder or ailerons. A mode outside 1 to 4 leaves all texts empty.
        if (ctx.controlMode == 1) 
        {
            s4 = "Mode1"; 
            if (ctx.controllerType == 0)
            {
                s1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
                s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
            }
            if (ctx.controllerType > 0)
            {
                s1 = "Up/Down - Elevator\nSideways - Rudder";
                s2 = "Up/Down - Throttle\nSideways - Ailerons";

            }

        }
        if (ctx.controlMode == 2) 
        { 
            s4 = "Mode2"; 
            if (ctx.controllerType == 0)
            {
                s1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
                s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
            }
            if (ctx.controllerType > 0)
            {
                s1 = "Up/Down - Throttle\nSideways - Rudder";
                s2 = "Up/Down - Elevator\nSideways - Ailerons";

            }

        }
        if (ctx.controlMode == 3) 
        { 
            s4 = "Mode3"; 
            if (ctx.controllerType == 0)
            {
                s1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
                s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
            }
            if (ctx.controllerType > 0)
            {
                s1 = "Up/Down - Elevator\nSideways - Ailerons";
                s2 = "Up/Down - Throttle\nSideways - Rudder";

            }

        }
        if (ctx.controlMode == 4) 
        { 
            s4 = "Mode4"; 
            if (ctx.controllerType == 0)
            {
                s1 = "Left Stick Control Area\n\nThumb slide here to\n move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
                s2 = "Right Stick Control Area\n\nThumb slide here to\n move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
            }

            if (ctx.controllerType > 0)
            {
                s1 = "Up/Down - Throttle\nSideways - Ailerons";
                s2 = "Up/Down - Elevator\nSideways - Rudder";

            }


        }

        // Touch gets large labelled areas. GamePad gets text near the bottom. Keyboard gets key
        // hints and the same stick texts.
        if (ctx.controllerType == 0)
        {
            uim.goList.Add(ui.CreateButton(0.01f, 0.39f, 0.4f, 0.6f, null, s1, null, null));
            uim.goList.Add(ui.CreateButton(0.59f, 0.39f, 0.4f, 0.6f, null, s2, null, null));
        }
        if (ctx.controllerType == 1)
        {
            uim.goList.Add(ui.CreateText (0.00f, 0.8f, 0.3f, 0.2f, null, s1));
            uim.goList.Add(ui.CreateText(0.68f, 0.8f, 0.3f, 0.2f, null, s2));


        }
        if (ctx.controllerType == 2)
        {
            uim.goList.Add(ui.CreateText(0.00f, 0.5f, 0.3f, 0.2f, null, "Keys w,s - Up/Down\nKeys a,d - Left/Right"));
            uim.goList.Add(ui.CreateText(0.68f, 0.5f, 0.3f, 0.2f, null, "L/R Arrows - Left/Right\nU/D Arrows - Up/Down"));

            uim.goList.Add(ui.CreateText (0.00f, 0.8f, 0.3f, 0.2f, null, s1));
            uim.goList.Add(ui.CreateText(0.68f, 0.8f, 0.3f, 0.2f, null, s2));
        }


        // Touch moves the heading up so it clears the large touch areas.
        if (ctx.controllerType == 0f)
            uim.goList.Add(ui.CreateText(0.2F, 0.05f, 0.6f, 0.4f, null, "Controls Help\nController: " + s5 + "\nControl mode: " + s4));
        else
            uim.goList.Add(ui.CreateText(0.2F, 0.30f, 0.6f, 0.4f, null, "Controls Help\nController: " + s5 + "\nControl mode: " + s4));
    }

    GUIStyle getSkillStyle1(int i)
    {
        GUIStyle g = getStyle1(1f);

        if (ctx.curSkill == i)
            g = getStyle1(0f);
        return g;
    }
    UIStyle getSkillStyle(int i)
    {
        UIStyle s = new UIStyle();
        s.buttonTextColor = Color.yellow;
        if (ctx.curSkill == i)
            return s;
        else
            return null;
    }
    /// <summary>
    /// Keeps the sensitivity label in step, because the touch button cycles curTouch without
    /// rebuilding the panel.
    /// </summary>
    void CtlSkillPanelUpdate(UIMenu uim)
    {
        String cs = String.Empty;
        if (ctx.curTouch == 1)
            cs = "Touch Sensitivity: Low";
        if (ctx.curTouch == 2)
            cs = "Touch Sensitivity: Medium";
        if (ctx.curTouch == 3)
            cs = "Touch Sensitivity: High";

        setBText(uim, "touch", cs);
    }
    /// <summary>
    /// Rate buttons 1 to 3 use the names in ctx and return to controls setup. The bottom button
    /// cycles touch sensitivity and stays on this panel.
    /// </summary>
    void CtlSkillPanel(UIMenu uim)
    {
        uim.goList.Add(ui.CreateButton(0.35f, 0.2f, 0.3f, 0.1f, null, ctx.sName1, getSkillStyle(1), () =>
        {
            ctx.curSkill = 1;
            menuState = Context.LEVEL_CTLSETUP;
        }));

        uim.goList.Add(ui.CreateButton(0.35f, 0.35f, 0.3f, 0.1f, null, ctx.sName2, getSkillStyle(2), () =>
        {
            ctx.curSkill = 2;
            menuState = Context.LEVEL_CTLSETUP;
        }));

        uim.goList.Add(ui.CreateButton(0.35f, 0.5f, 0.3f, 0.1f, null, ctx.sName3, getSkillStyle(3), () =>
        {
            ctx.curSkill = 3;
            menuState = Context.LEVEL_CTLSETUP;
        }));

        String cs = String.Empty;
        if (ctx.curTouch == 1f)
            cs = "Touch Sensitivity: Low";
        if (ctx.curTouch == 2f)
            cs = "Touch Sensitivity: Medium";
        if (ctx.curTouch == 3f)
            cs = "Touch Sensitivity: High";

        uim.goList.Add(ui.CreateButton(0.30f, 0.89f, 0.4f, 0.1f, "touch", cs, null, () =>
        {
            // Cycles 1, 2, 3 and back to 1: from 3 the increment gives 4, which resets to 1. A
            // starting value outside 1 to 3 shows an empty label.
            ctx.curTouch++;
            if (ctx.curTouch > 3)
                ctx.curTouch = 1;
        }));
    }

    /// <summary>
    /// Works on a copy of the skin's "Button" style, so the shared skin is left unchanged. 1 gives
    /// white text, 0 gives yellow, and any other value returns the plain copy.
    /// </summary>
    GUIStyle getStyle1(float f)
    {
        GUIStyle bs = GUI.skin.GetStyle("Button");
        GUIStyle gs = new GUIStyle(bs);

        if (f == 1f)
        {
            // un focused
            gs.normal.textColor = new Color(1, 1, 1, 1);
            gs.hover.textColor = new Color(1, 1, 1, 1);
        }
        if (f == 0f)
        {
            // focused
            gs.normal.textColor = new Color(1, 1, 0, 1);
            gs.hover.textColor = new Color(1, 1, 0, 1);
            gs.active.textColor = new Color(1, 1, 0, 1);
        }

        return gs;
    }
    GUIStyle getWStyle(int i)
    {
        GUIStyle g = getStyle1(1f);

        if (ctx.curWind == i)
            g = getStyle1(0f);

        return g;
    }

    UIStyle getWindStyle(int i)
    {
        UIStyle s = new UIStyle();
        s.buttonTextColor = Color.yellow;
        if (ctx.curWind == i)
            return s;
        else
            return null;
    }

    /// <summary>
    /// Rewrites the windsock toggle label on each update, since its click only flips
    /// ctx.showWindsock. The text is logged on every call.
    /// </summary>
    void Weather1PanelUpdate(UIMenu uim)
    {
        foreach (GameObject go in uim.goList)
        {
            if (go.name == "toggle1")
            {
                Text t = go.GetComponentInChildren<Text>();

                string txt = String.Empty;
                if (ctx.showWindsock)
                    txt = "Show Windsock";
                else
                    txt = "Hide Windsock";
                
                t.text = txt;
                Debug.Log("text=" + txt);
            }
        }
    }

    /// <summary>
    /// Runs when the wind list closes. It loads the selected preset if it differs from the current
    /// one.
    /// </summary>
    void Weather1PanelClosed(UIMenu uim)
    {
        if (ctx.selWind != ctx.curWind)
        {
            ctx.loadWind(ctx.selWind);
        }
    }
    /// <summary>
    /// Grid of wind presets. Columns sit at v1 to v4 and each row sets h. Rows hold presets 9 to
    /// 12, 1 to 4, 5 to 8, then 14 and 13, then 0 beside Back, so ctx.wName needs at least 15
    /// entries. A pick only stores selWind and opens the details panel, and Back drops the pick.
    /// </summary>
    void Weather1Panel(UIMenu uim)
    {
        float h;
        float v1 = 0.04f;
        float v2 = 0.28f;
        float v3 = 0.52f;
        float v4 = 0.74f;

        h = 0.1f;

        uim.goList.Add(ui.CreateButton(v1, h, 0.2f, 0.1f, null, ctx.wName[9], getWindStyle(9), () =>
        {
            ctx.selWind = 9;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v2, h, 0.2f, 0.1f, null, ctx.wName[10], getWindStyle(10), () =>
        {
            ctx.selWind = 10;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v3, h, 0.2f, 0.1f, null, ctx.wName[11], getWindStyle(11), () =>
        {
            ctx.selWind = 11;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v4, h, 0.2f, 0.1f, null, ctx.wName[12], getWindStyle(12), () =>
        {
            ctx.selWind = 12;
            menuState = Context.LEVEL_WEATHER1;
        }));

        h = 0.28f;
        uim.goList.Add(ui.CreateButton(v1, h, 0.2f, 0.1f, "stef", ctx.wName[1], getWindStyle(1), () =>
        {
            ctx.selWind = 1;
            menuState = Context.LEVEL_WEATHER1;
        }));

        uim.goList.Add(ui.CreateButton(v2, h, 0.2f, 0.1f, null, ctx.wName[2], getWindStyle(2), () =>
        {
            ctx.selWind = 2;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v3, h, 0.2f, 0.1f, null, ctx.wName[3], getWindStyle(3), () =>
        {
            ctx.selWind = 3;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v4, h, 0.2f, 0.1f, null, ctx.wName[4], getWindStyle(4), () =>
        {
            ctx.selWind = 4;
            menuState = Context.LEVEL_WEATHER1;
        }));

        h = 0.46f;
        uim.goList.Add(ui.CreateButton(v1, h, 0.2f, 0.1f, null, ctx.wName[5], getWindStyle(5), () =>
        {
            ctx.selWind = 5;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v2, h, 0.2f, 0.1f, null, ctx.wName[6], getWindStyle(6), () =>
        {
            ctx.selWind = 6;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v3, h, 0.2f, 0.1f, null, ctx.wName[7], getWindStyle(7), () =>
        {
            ctx.selWind = 7;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v4, h, 0.2f, 0.1f, null, ctx.wName[8], getWindStyle(8), () =>
        {
            ctx.selWind = 8;
            menuState = Context.LEVEL_WEATHER1;
        }));

        h = 0.64f;
        uim.goList.Add(ui.CreateButton(v1, h, 0.2f, 0.1f, null, ctx.wName[14], getWindStyle(14), () =>
        {
            ctx.selWind = 14;
            menuState = Context.LEVEL_WEATHER1;
        }));
        uim.goList.Add(ui.CreateButton(v4, h, 0.2f, 0.1f, null, ctx.wName[13], getWindStyle(13), () =>
        {
            ctx.selWind = 13;
            menuState = Context.LEVEL_WEATHER1;
        }));

        String v5 = String.Empty;
        if (ctx.showWindsock)
            v5 = "Show Windsock ON";
        else v5 = "Show Windsock Off";

        uim.goList.Add(ui.CreateButton(0.4f, 0.88F, 0.2f, 0.1f, "toggle1", v5, () =>
        {
            if (ctx.showWindsock)
                ctx.showWindsock = false;
            else
                ctx.showWindsock = true;
        }));

        h = 0.8f;
        uim.goList.Add(ui.CreateButton(v1, h, 0.2f, 0.1f, null, ctx.wName[0], getWindStyle(0), () =>
        {
            ctx.selWind = 0;
            menuState = Context.LEVEL_WEATHER1;
        }));

        uim.goList.Add(ui.CreateButton(v4, h, 0.2f, 0.1f, null, "Back", null, () =>
        {
            ctx.selWind = ctx.curWind;
            menuState = Context.LEVEL_MENU;
        }));

        // Building the panel loads the chosen preset so it can be previewed. Returning here after
        // picking a different preset reloads it.
        if (ctx.selWind != ctx.curWind)
        {
            ctx.loadWind(ctx.selWind);
        }
    }


    /// <summary>
    /// Refreshes the two value labels from the strength and dir fields. The int cast truncates
    /// toward zero, so -12.7 degrees shows as -12.
    /// </summary>
    void Weather2PanelUpdate(UIMenu uim)
    {
        foreach (GameObject go in uim.goList)
        {
            if (go.name == "Strength")
            {
                Text t = go.transform.GetChild(0).gameObject.GetComponent<Text>();
                t.text = "Strenght: " + (int)strength + "%";
            }
            if (go.name == "Direction")
            {
                Text t = go.transform.GetChild(0).gameObject.GetComponent<Text>();
                t.text = "Direction: " + (int)dir + " degree";
            }
        }
    }

    /// <summary>
    /// Strength is in percent from 0 to 200, and dir is in degrees from -180 to 180. Both persist
    /// between visits and are written to ctx.
    /// </summary>
    float strength = 100f;
    float dir = 0f;
    /// <summary>
    /// Wind details. It shows the preset's description, adds sliders when the preset has a winDef,
    /// previews the values and offers Cancel or Select. It returns before adding any buttons while
    /// there is no wind or while loadFlag is 1.
    /// </summary>
    void Weather2Panel(UIMenu uim)
    {
        if (ctx.wind == null)
            return;


        if (ctx.wind.loadFlag == 1f)
            return;

        if (ctx.wind.ws != null)
        {
            Debug.Log("111");
            String s = String.Empty;
            for (int ii = 0; ii < ctx.wind.ws.description.Length; ii++)
            {
                s += ctx.wind.ws.description[ii] + "\n";
            }

            if (ctx.wind.ws.winDef == null)
            {

                Debug.Log("222 " + ctx.wind.ws.name + s);
                uim.goList.Add(ui.CreateText(0.10F, 0.4f, .8f, 0.4F, null, ctx.wind.ws.name + s));
            }
            else
            {
                uim.goList.Add(ui.CreateText(0.10F, 0.05f, .8f, 0.4F, null, ctx.wind.ws.name + s));

                float ty = 0.4f;
                float yy = 0.01f;

                // Positions come from ty = 0.4 and yy = 0.01: the label sits at 0.34, the scale
                // marks at 0.44, the direction label at 0.54, its slider at 0.62 and the compass
                // marks at 0.64.
                uim.goList.Add(ui.CreateText(0.35F, ty - 6 * yy, .3f, 0.1F, "Strength", "Strenght: " + (int)strength + "%"));

                GUIStyle gs = GUI.skin.GetStyle("horizontalSlider");
                GUIStyle ts = GUI.skin.GetStyle("horizontalSliderThumb");
                ts.fixedHeight = .03f;
                ts.fixedWidth = .03f;
                gs.fixedHeight = 0.03f;

                // The slider runs from 0 to 1, so strength is divided by 200: 100% starts it at
                // 0.5. The callback reads the slider object back, so 0.75 gives 150%.
                uim.goList.Add(ui.CreateSlider(0.10f, 0.42f, .8f, 0.035F, "slider1", null, strength / 200f, (float v) =>
                {
                    foreach (GameObject go in uim.goList)
                    {
                        if (go.name == "slider1")
                        {
                            Slider s1 = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
                            Debug.Log(" slider value=" + s1.value);
                            strength = s1.value * 200f;
                            Debug.Log(" slider2 strength=" + strength);
                        }
                    }
                }));
                uim.goList.Add(ui.CreateText(0.06F, ty + 4 * yy, .1f, 0.1F, null, "0%"));
                uim.goList.Add(ui.CreateText(0.45F, ty + 4 * yy, .1f, 0.1F, null, "100%"));
                uim.goList.Add(ui.CreateText(0.85F, ty + 4 * yy, .1f, 0.1F, null, "200%"));



                uim.goList.Add(ui.CreateText(0.35F, ty + 14 * yy, .3f, 0.1F, "Direction", "Direction: " + (int)dir + " degree"));

                uim.goList.Add(ui.CreateText(0.00F, ty + 14 * yy, .2f, 0.1F, null, "-180 deg"));
                uim.goList.Add(ui.CreateText(0.80F, ty + 14 * yy, .2f, 0.1F, null, "180 deg"));

                // Maps -180 to 180 degrees onto 0 to 1 through (dir + 180) / 360. The callback
                // reverses it with (v - 0.5) * 360: 0.25 gives -90, which the marks below label
                // West, with North at 0.
                uim.goList.Add(ui.CreateSlider(0.10f, ty + 22 * yy, .8f, 0.035F, "slider2", null, (dir + 180) / 360f, (float v) =>
                {
                    foreach (GameObject go in uim.goList)
                    {
                        if (go.name == "slider2")
                        {
                            Slider s1 = go.transform.GetChild(0).gameObject.GetComponent<Slider>();
                            dir = ((s1.value - 0.5f) * 180f) * 2f;
                            Debug.Log(" slider2 dir=" + dir);
                        }
                    }
                }));

                uim.goList.Add(ui.CreateText(0.06F, ty + 24 * yy, .1f, 0.1F, null, "South"));
                uim.goList.Add(ui.CreateText(0.25F, ty + 24 * yy, .1f, 0.1F, null, "West"));
                uim.goList.Add(ui.CreateText(0.45F, ty + 24 * yy, .1f, 0.1F, null, "North"));
                uim.goList.Add(ui.CreateText(0.65F, ty + 24 * yy, .1f, 0.1F, null, "East"));
                uim.goList.Add(ui.CreateText(0.85F, ty + 24 * yy, .1f, 0.1F, null, "South"));

            }
        }

        // Previews the current values as soon as the panel is built. Example: strength 150 gives
        // windCoef 1.5.
        ctx.windDir = dir;
        ctx.windCoef = strength / 100f;

        uim.goList.Add(ui.CreateButton(0.14F, 0.8F, 0.2F, 0.1F, null, "Cancel", () =>
        {
            // Restores the committed preset and clears the pending choice.
            ctx.loadWind(ctx.curWind);
            ctx.selWind = ctx.curWind;
            menuState = Context.LEVEL_MENU;
        }));
        uim.goList.Add(ui.CreateButton(0.64F, 0.8F, 0.2F, 0.1F, null, "Select", () =>
        {
            // Commits the chosen preset with the slider values and loads it.
            ctx.curWind = ctx.selWind;
            ctx.windDir = dir;
            ctx.windCoef = strength / 100f;
            ctx.loadWind(ctx.curWind);
            menuState = Context.LEVEL_MENU;
        }));
    }

    /// <summary>
    /// Copy of the skin's Label style with white text. getLabelStyle1 is the yellow variant.
    /// </summary>
    GUIStyle getLabelStyle()
    {
        GUIStyle bs = GUI.skin.GetStyle("Label");
        return new GUIStyle(bs) { normal = { textColor = new Color(1, 1, 1, 1) }, hover = { textColor = new Color(1, 1, 1, 1) } };
    }
    GUIStyle getLabelStyle1()
    {
        GUIStyle bs = GUI.skin.GetStyle("Label");
        return new GUIStyle(bs) { normal = { textColor = new Color(1, 1, 0, 1) }, hover = { textColor = new Color(1, 1, 0, 1) } };
    }

    /// <summary>
    /// Clamps a fraction to the range 0 to 1 and scales it by the design width. Example: with a
    /// design width of 1000, 0.25 gives 250 and 1.3 gives 1000.
    /// </summary>
    private float getX(float f)
    {
        if (f < 0)
            f = 0f;
        if (f > 1f)
            f = 1f;

        return Context.getDesignWidth() * f;
    }

    /// <summary>
    /// Same as getX, scaled by the design height.
    /// </summary>
    private float getY(float f)
    {
        if (f < 0)
            f = 0f;
        if (f > 1f)
            f = 1f;

        return Context.getDesignHeight() * f;
    }

}
