// The flight screen (LevelMenu on the flight level as the player builds it), used as the player does: typed
// touches, axes, keys and clicks on the main menu's Start and the flight's buttons.
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through Game.Do command strings and reads Game.Screen() text. State
/// carries between steps through EngineHost, the Context from Context.getContext() and PlayerPrefs,
/// so tests that pass fresh: false set their options on the main menu first and then enter the
/// flight from that same menu.
/// </summary>
public class FlightTests
{
    // the main menu, then the flight with the model of that title on the field of that title
    static Context Fly(string model, string field = "Flying Field", bool fresh = true)
    {
        // With fresh the game is taken back to the main menu. Otherwise the helper only waits for
        // level 1 with Start showing, so options chosen earlier in the same test reach the flight.
        Assert.True(fresh ? Game.ToMainMenu() : Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        Context ctx = Context.getContext();
        // The model and field are picked by the index of their title. An unknown title gives -1,
        // and the title check after loading then fails.
        ctx.curModel = System.Array.FindIndex(ctx.modelItems, g => g.title == model);
        ctx.curLandscape = System.Array.FindIndex(ctx.landItems, g => g.title == field);
        Game.Do("click Start");
        // Level 2 with Home on screen marks the flight screen as up. The 30 frames that follow let
        // the model settle before the test reads it.
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 2 && Game.Screen().Contains("Home")));
        Game.Do("frames 30");
        Assert.Equal(model, ctx.modelItems[ctx.curModel].title);
        return ctx;
    }

    // the left stick (throttle in mode 2) slid from its centre by dy pixels (142 is full travel)
    static void LeftStick(float dy)
    {
        // The first touch sets the stick's centre and the second drags it from there. A drag of
        // 142 down reads as full throttle (getAxis(3) is 1) and draws the stick picture 71 pixels
        // lower, at 320,251, as the first test checks.
        Game.Do("touch 1 320 180");
        Game.Do("touch 1 320 " + (180 + dy));
    }

    /// <summary>
    /// GetValue returns the field boxed. A wrong name makes GetField return null, so the call
    /// throws and the test fails.
    /// </summary>
    static object Field(object o, string name) =>
        o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

    [Fact]
    public void TouchSticksFlyTheHeliAndTheHudShowsItsSpeedAndHeight()
    {
        Context ctx = Fly("Heli");
        // Before any input the HUD shows zero speed.
        Assert.Contains("S: 0 mph", Game.Screen());
        LeftStick(142);
        Game.Do("wait 2");
        Assert.Equal(1f, ctx.ctl.getAxis(3));
        Assert.True(ctx.model.transform.position.y > 5, "height " + ctx.model.transform.position.y);
        string hud = Game.Screen();
        // Each pattern needs a leading digit from 1 to 9, so a speed or height of zero does not
        // match.
        Assert.Matches("S: [1-9][0-9]* mph", hud);
        Assert.Matches("H: [1-9][0-9]* ft", hud);
        Assert.Contains("picture [LStick] at 320,251", hud);
    }

    [Fact]
    public void TheSavedGamepadStickModesAndTheThrottleHoldRouteTheSticks()
    {
        Game.Start();
        PlayerPrefs.SetString("GamePadData", "0 1 1 1 0 1 1 1 1 0 2 1 1 1 0 3 1 1 1 0");  // as the wizard saves it
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
        Game.Do("click Controls Setup");
        // The clicks go from Touch to GamePad, load the saved controls, and step the mode from
        // Mode2 to Mode1; the help line confirms this before Accept.
        Game.Do("click Controls: Touch");
        Game.Do("click GamePad");
        Game.Do("click Use Saved Controls");
        Game.Do("click Controls: Mode2");
        Game.Do("click Controls: Mode1");
        Assert.Contains("Help: GamePad, Mode1", Game.Screen());
        Game.Do("click Accept");
        Context ctx = Fly("Heli", fresh: false);
        Game.Do("click THld:Off");
        Game.Do("axis X2 1");   // mode 1: the throttle is on the stick of the pad's second axis
        Game.Do("axis X1 -1");
        Assert.Equal(1f, ctx.ctl.getAxis(3));
        Assert.Equal(-1f, ctx.ctl.getAxis(1));
        Game.Do("wait 2");
        Assert.True(ctx.model.transform.position.y < -1.5f, "height " + ctx.model.transform.position.y);
        Game.Do("click THld:On");
        Game.Do("axis X1 0");
        Game.Do("wait 2");
        Assert.True(ctx.model.transform.position.y > 0, "height " + ctx.model.transform.position.y);
        Game.Do("axis X2 0");  // the pad's last values stay in the Controller
    }

    [Fact]
    public void TheRatesChosenBySkillSetTheRuddersThrow()
    {
        Assert.True(Game.ToMainMenu());
        Game.Do("click Controls Setup");
        Game.Do("click Control rates: Medium");
        Game.Do("click Rates: High");
        Game.Do("click Accept");
        Context ctx = Fly("Skiff", "Lake", fresh: false);
        // The right stick is centred at 960,180 and dragged 142 pixels to the right.
        Game.Do("touch 2 960 180");
        Game.Do("touch 2 1102 180");  // the right stick full right: the rudder
        Transform rudder = ctx.model.GetComponentInChildren<Servo>().transform;
        // DeltaAngle turns the 0..360 Euler reading into -180..180, so 344 reads as -16; the
        // compare is to 2 decimal places.
        Assert.Equal(-16f, Mathf.DeltaAngle(0, rudder.localEulerAngles.y), 2);
    }

    [Fact]
    public void ACrashShowsTheAfterCrashMenuAndResetPutsTheModelBack()
    {
        Context ctx = Fly("Quad");
        Vector3 start = ctx.model.transform.position;
        // Full throttle for 1.5 s, then the stick goes 142 above its centre, and the quad falls
        // until crashFlag reaches 2.
        LeftStick(142);
        Game.Do("wait 1.5");
        LeftStick(-142);
        Assert.True(Game.RunUntil(() => ctx.crashFlag == 2, 600));
        // The wait gives the after-crash menu time to appear. While it shows, Home is hidden.
        Game.Do("wait 2.5");
        string s = Game.Screen();
        Assert.Contains("Crash!", s);
        Assert.Contains("Try Another Model", s);
        Assert.Contains("Try Another Field", s);
        Assert.DoesNotContain("Home", s);
        Game.Do("click Reset");
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Home")));
        // Reset must clear the crash flag, restore time to normal speed and put the model back
        // within 0.1 of where the flight began.
        Assert.Equal(0f, ctx.crashFlag);
        Assert.Equal(1f, Time.timeScale);
        Assert.True((ctx.model.transform.position - start).magnitude < 0.1f);
    }

    [Fact]
    public void HidingShowingHelpSticksAndTheCloseUpCameraChangeTheScreenAndHomeLeaves()
    {
        Fly("Heli");
        Assert.Contains("Controls Help", Game.Screen());
        // The Help, Hide, Stks and cam buttons each toggle one part of the screen, and the next
        // click brings it back.
        Game.Do("click Help:On");
        Assert.DoesNotContain("Controls Help", Game.Screen());
        Game.Do("click Help:Off");
        Assert.Contains("Controls Help", Game.Screen());
        Game.Do("click Hide");
        Assert.DoesNotContain("Reset", Game.Screen());
        Assert.DoesNotContain("Controls Help", Game.Screen());
        Game.Do("click Show");
        Assert.Contains("Reset", Game.Screen());
        Game.Do("click Stks");
        Assert.Contains("NoStks", Game.Screen());
        Assert.DoesNotContain("picture [LStick]", Game.Screen());
        Assert.Contains("camera [CloseUpCam]", Game.Screen());
        Game.Do("click cam");
        Assert.DoesNotContain("camera [CloseUpCam]", Game.Screen());
        Game.Do("click Home");
        Assert.True(Game.RunUntil(() => EngineHost.loadedLevel == 1 && Game.Screen().Contains("Start")));
    }

    [Fact]
    public void TheAutopilotPanelsSetTheReceiverAndTheValuesAreKeptAfterARestart()
    {
        Context ctx = Fly("Heli");
        Game.Do("click AP: Off");
        // Opening the autopilot panel pauses time; Set On resumes it.
        Assert.Equal(0f, Time.timeScale);
        Game.Do("click Expert");
        Game.Do("slider slider1 0.4");
        Game.Do("click Set On");
        Assert.Equal(1f, Time.timeScale);
        SimReceiver rx = ctx.model.GetComponent<ModelControl>().getReceivers()[0];
        Assert.Equal(1f, Field(rx, "controlMode"));
        Assert.Equal(0.4f, (float)Field(rx, "autoLevelCoef"), 3);
        Assert.Equal(1f, Field(rx, "cyclicGyroCoef"));

        // the plane's panel reaches its propellers' damping
        Game.Do("click Home");
        ctx = Fly("Trainer", fresh: false);
        Game.Do("click AP: Off");
        Game.Do("click Expert");
        Game.Do("click Set On");
        // On the plane, the same Expert choice sets its first propeller's damping coefficient to
        // 2.
        Assert.Equal(2f, Field(ctx.model.GetComponent<ModelControl>().getProps()[0], "propDampAdjustmentCoef"));

        // a restart on the same data: the heli flies with its settings again
        PlayerPrefs.Save();
        EngineHost.Reset();
        Levels.Register();
        EngineHost.LoadLevelNow(0);
        ctx = Fly("Heli", fresh: false);
        Assert.Contains("AP: On", Game.Screen());
        rx = ctx.model.GetComponent<ModelControl>().getReceivers()[0];
        Assert.Equal(0.4f, (float)Field(rx, "autoLevelCoef"), 3);
    }

    [Fact]
    public void TheCamerasAimAtTheBodyWhereItsFilePlacesItAndItsMeshesKeepTheirPlaceInTheirColliders()
    {
        // the imported heli's folder, its body standing 0.5 m above the model's origin
        Assert.True(Game.ToMainMenu());
        // The model's folder is extracted first, and the .ac file is edited before
        // loadDownloadedModels reads it, so the model list holds the edited ImpHeli.
        ZipFile.ExtractToDirectory(Game.Data("ImpHeli.zip"), Application.persistentDataPath);
        string ac = Application.persistentDataPath + "/ImpHeli/ImpHeli.ac";
        File.WriteAllText(ac, File.ReadAllText(ac).Replace("name \"body\"", "name \"body\"\nloc 0 0.5 0"));
        Context.getContext().loadDownloadedModels();
        Context ctx = Fly("ImpHeli", fresh: false);
        Transform body = ctx.mobj.transform;
        // Both the main camera and CloseUpCam must point within 1 degree of the body's position.
        foreach (Transform cam in new[] { Camera.main.transform, GameObject.Find("CloseUpCam").transform })
            Assert.True(Vector3.Angle(cam.forward, body.position - cam.position) < 1, cam.name + " looking " + cam.forward);
        // the fuselage (loc 0.1 0.125 0, its quad 0.125 below) is 0.1 m along the body's x
        Transform fuselage = body.Find("fuselage");
        // The collider centre is taken into world space through the fuselage's transform. The
        // fuselage's 0.125 up and its quad's 0.125 down cancel, which leaves 0.1 along the body's
        // x.
        Vector3 centre = fuselage.TransformPoint(fuselage.GetComponent<BoxCollider>().center);
        Assert.True((centre - body.TransformPoint(new Vector3(0.1f, 0, 0))).magnitude < 0.001f, "fuselage at " + body.InverseTransformPoint(centre));
    }

    [Fact]
    public void TheTransformersButtonsSwitchItsMode()
    {
        Context ctx = Fly("VTOL");
        ModelControl mc = ctx.model.GetComponent<ModelControl>();
        Assert.Contains("Dr:100", Game.Screen());
        // Clicking Pl: starts the change to plane mode. After 2.5 s the state reads 2, the HUD
        // shows Pl:100 and the autopilot shows Off.
        Game.Do("click Pl:");
        Game.Do("wait 2.5");
        Assert.Equal(2f, mc.modelTransState);
        Assert.Contains("Pl:100", Game.Screen());
        Assert.Contains("AP: Off", Game.Screen());
        Game.Do("click Dr:");
        Game.Do("wait 2.5");
        // After switching back with Dr:, the context's transform state reads 16 and no [bl5] item
        // is on screen.
        Assert.Equal(16f, ctx.modelTransState);
        Assert.DoesNotContain("[bl5]", Game.Screen());
    }

    [Fact]
    public void TheBalloonFieldCountsThePoppedBalloonsSectorBySectorAndFinishes()
    {
        Context ctx = Fly("Skiff", "Balloon Lake");
        // During the countdown the controls are locked. Clicking Start: opens sector 0 with 2
        // targets.
        Assert.Contains("Start: 3", Game.Screen());
        Assert.True(ctx.ctl.isLocked());
        Game.Do("click Start:");
        Assert.Contains("Sector0 Targets: 2", Game.Screen());
        LeftStick(142);
        // Each wait allows up to 300 while the boat under full throttle pops a balloon, reaches
        // sector 1 and finishes; the field is then marked completed.
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Sector0 Targets: 1"), 300));
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Sector1 Targets: 1"), 300));
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Completed. Time="), 300));
        Assert.True(ctx.landItems[ctx.curLandscape].levelCompleted);
        // the game's camera button steps through the follow cameras
        Game.Do("click Cam:1");
        // One click on Cam:1 sets camMode to 5. A second later the camera is within 40 m of the
        // model.
        Assert.Equal(5, ctx.camMode);
        Game.Do("wait 1");
        Assert.True((Camera.main.transform.position - ctx.model.transform.position).magnitude < 40);
    }

    [Fact]
    public void TheRaceFieldTimesTheBoatThroughItsBalloonsAndResetRunsItAgain()
    {
        Context ctx = Fly("Skiff", "Balloon Race");
        Assert.Contains("Start: 3", Game.Screen());
        // Here no click is needed: the counter appears after the countdown, and then the boat is
        // driven.
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Balloons=3"), 300));
        LeftStick(142);
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Balloons=2"), 300));
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Your time="), 300));
        Assert.Contains("Best time=", Game.Screen());
        Game.Do("click Reset");
        Assert.True(Game.RunUntil(() => Game.Screen().Contains("Start: 3")));
    }

    [Fact]
    public void ThePilotViewLooksAndTheFollowCameraStandsBehindTheWayThePlaneFlies()
    {
        Assert.True(Game.ToMainMenu());
        Game.Do("click Camera:");
        Game.Do("click Pilot View");
        Context ctx = Fly("Trainer", fresh: false);
        LeftStick(142);
        // Within 90 frames the pilot camera must look within 30 degrees of the direction the plane
        // moves.
        Game.Do("frames 90");  // rolling down the runway, before the swing that a tail-wheel take-off can build up
        Vector3 v = ctx.model.GetComponent<Rigidbody>().velocity;
        Assert.True(Vector3.Angle(Camera.main.transform.forward, v) < 30, "looking " + Camera.main.transform.forward + " moving " + v);
        // camMode is set directly. Afterwards the positive dot product shows that the camera is
        // behind the model along its velocity.
        ctx.camMode = 4;  // Follow
        Game.Do("frames 30");
        v = ctx.model.GetComponent<Rigidbody>().velocity;
        Assert.True(Vector3.Dot(ctx.model.transform.position - Camera.main.transform.position, v) > 0, "camera " + Camera.main.transform.position);
    }

    [Fact]
    public void TheHelisAutoStopKeepsItsDriftFromGrowingOnceTheSticksAreLeft()
    {
        Context ctx = Fly("Heli");
        Game.Do("click AP: Off");
        Game.Do("click Beginner");
        Game.Do("click Set On");
        LeftStick(142);
        Game.Do("frames 90");
        // The first touch is released before the new one, so the stick's centre is set again and
        // 71 pixels gives half travel.
        Game.Do("release 1");
        LeftStick(71);  // the throttle at mid
        Rigidbody body = ctx.model.GetComponent<Rigidbody>();
        Game.Do("frames 120");
        float early = new Vector2(body.velocity.x, body.velocity.z).magnitude;
        Game.Do("frames 300");
        float late = new Vector2(body.velocity.x, body.velocity.z).magnitude;
        // The later horizontal speed may exceed the earlier one by at most 10%: an early 2.0
        // allows up to 2.2.
        Assert.True(late <= early * 1.1f, "drift " + early + " then " + late);
    }

    [Fact]
    public void ThePlanesAutoElevatorClimbsOnTheElevatorStickAndHoldsTheHeightThatTheHudShows()
    {
        Assert.True(Game.ToMainMenu());
        Game.Do("click Camera:");
        Game.Do("click Pilot View");
        Context ctx = Fly("Trainer", fresh: false);
        Game.Do("click AP: Off");
        // The two sliders turn the automatic ailerons off and the automatic elevator full on.
        Game.Do("slider slider1 0");  // Auto Ailerons 0, Auto Elevator 100
        Game.Do("slider slider2 1");
        Game.Do("click Set On");
        LeftStick(142);
        Game.Do("frames 180");
        Game.Do("touch 2 960 180");
        // Dragging 142 pixels up pulls the right stick back for 120 frames. After release, 300
        // frames let the height settle.
        Game.Do("touch 2 960 38");  // the right stick back: climb
        Game.Do("frames 120");
        Game.Do("release 2");
        Game.Do("frames 300");
        float[] heights = new float[5];  // over the ground, whose top is at -1.7
        for (int i = 0; i < heights.Length; i++)
        {
            Game.Do("frames 60");
            heights[i] = ctx.model.transform.position.y + 1.7f;
        }
        // The five heights, taken 60 frames apart, must all be above 3 m and within 3 m of each
        // other. The last one must match the context's groundDistance to within 0.2.
        Assert.True(heights.Min() > 3 && heights.Max() - heights.Min() < 3, "heights " + string.Join(" ", heights));
        Assert.Equal(heights[4], ctx.groundDistance, 0.2f);
    }

    [Fact]
    public void ThePlanesAutoElevatorClimbsOnTheCommandWhateverTheHeightHoldAskedBefore()
    {
        Context ctx = Fly("Trainer");
        ModelControl mc = ctx.model.GetComponent<ModelControl>();
        SimReceiver rx = mc.getReceivers()[0];
        // The receiver is driven directly, without the game's fixed steps.
        rx.setPlaneAP(1, 0, 1, 0, 0, 0);  // Auto Elevator alone, no gyro
        // the stick centred holds the height; 20 m above it the hold pushes the nose down (elevator forward, +)
        for (int i = 0; i < 3; i++)
            rx.PlaneController(Time.fixedDeltaTime);
        // Three steps with the stick centred set the height to hold. Lifting the model 20 m then
        // makes the hold push the elevator positive.
        ctx.model.transform.position += Vector3.up * 20;
        for (int i = 0; i < 3; i++)
            rx.PlaneController(Time.fixedDeltaTime);
        Assert.True(rx.getControlData(2) > 0, "elevator " + rx.getControlData(2));
        // the stick back commands a climb: the elevator goes back
        mc.sChan[12] = -1;
        rx.PlaneController(Time.fixedDeltaTime);
        Assert.True(rx.getControlData(2) < 0, "elevator " + rx.getControlData(2));
    }

    [Fact]
    public void KeysKAndLWriteScreenshots()
    {
        Fly("Heli");
        string dir = Path.Combine(Application.dataPath, "../screenshots");
        // The count is taken before the keys are pressed, so screenshots already in the folder do
        // not matter.
        int before = Directory.Exists(dir) ? Directory.GetFiles(dir).Length : 0;
        Game.Do("key k");
        Game.Do("key l");
        // Key k writes a 1280x720 screenshot into the persistent data folder. Key l adds one
        // 2550x3300 file to the screenshots folder beside the data folder.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Screenshot1280x720_1.png")));
        Assert.Equal(before + 1, Directory.GetFiles(dir, "screen_2550x3300_*.png").Length);
    }

    [Fact]
    public void TheChosenWindPushesTheModelInFlight()
    {
        Assert.True(Game.ToMainMenu());
        Game.Do("click Wind: No Wind");
        Game.Do("click Steady Wind");
        Game.Do("click Select");
        Context ctx = Fly("Quad", fresh: false);
        float x = ctx.model.transform.position.x;
        LeftStick(142);
        Game.Do("wait 3");
        // The steady wind pushes the hovering quad more than 0.5 toward -x in 3 s, and the HUD
        // shows 8 mph.
        Assert.True(ctx.model.transform.position.x < x - 0.5f, "x " + ctx.model.transform.position.x);
        Assert.Contains("WS 8 mph", Game.Screen());

        // a wind turned by a heading is the same wind turned: at the turned point blows the turned wind
        Wind wind = new Wind(ctx);
        wind.windScriptName = "SummerDay3";
        wind.loadFlag = 1;
        // The script name and loadFlag are set before calcWind(0), and only then is the wind
        // sampled.
        wind.calcWind(0);
        Vector3 p = new Vector3(30, 2, 10);
        Vector3 w0 = wind.getWindVect(p);
        wind.windDir = 90;
        Quaternion turn = Quaternion.Euler(0, 90, 0);
        // The 90-degree turn takes the point (30,2,10) to (10,2,-30). The wind sampled there under
        // windDir 90 must equal the first wind turned the same way, to within 0.01.
        Vector3 w90 = wind.getWindVect(turn * p);
        Assert.True((w90 - turn * w0).magnitude < 0.01f, "wind " + w0 + " turned " + w90);
    }
}
