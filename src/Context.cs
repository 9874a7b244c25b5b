/*
 * Holds the app-wide state of an RC flight simulator: the model and landscape catalogs (GameItem
 * arrays), purchase and unlock state, wind, controller data and spawning of the chosen model and
 * landscape. Awake sets the static instance and Awake1 picks the app variant, list files and
 * content URLs. Update1 runs a startup counter: it starts a ThreadedLoad, waits for initState to
 * reach 2, then counts frames until Awake2 (options and loadContent) and Awake3 (pick a model and
 * landscape, load a scene) run. After startup each frame drives wind, purchase counts, pack
 * unlocks and download coroutines. Billing callbacks update GameItem states and PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Prime31;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// Survives scene loads through DontDestroyOnLoad in Awake1. Other code reaches the single instance
/// through getContext, and many methods read and write it through the static ctx instead of this.
/// </summary>
public class Context : MonoBehaviour
{
    /// <summary>
    /// When true, showItem accepts any item whose showState is 1, and getProperLandscape and
    /// getProperModel return at once, so model and landscape type filtering is turned off.
    /// </summary>
    public static bool showAllItems = false;
    public string platformName = "Android";

    private UIUtil ui;
    private UIMenu[] mn;
    private int menuNum = 3;
    /// <summary>
    /// When true, Awake stops right after setting ctx, Update does nothing, OnGUI only refreshes
    /// the loading menu, and getContext no longer loads the start scene when the instance is
    /// missing.
    /// </summary>
    public static bool noStart = false;

    private bool useNewMenu_;

    /// <summary>
    /// Read by Awake3. When true, the static LEVEL_MENU is overwritten with LEVEL_NEWMENU before
    /// the menu scene index is chosen, and the change lasts for the rest of the process.
    /// </summary>
    public bool useNewMenu
    {
        get { return useNewMenu_; }
        set { useNewMenu_ = value; }
    }

    public bool showNoAdds = false;

    public bool standAloneRun_;

    public bool standAloneRun
    {
        get { return standAloneRun_; }
        set { standAloneRun_ = value; }
    }

    public float winFlag_;

    /// <summary>
    /// Awake1 sets this to 0. A value above 0 gives controllerType the editor default of 2,
    /// switches the bundle file name to the alternate asset name, and marks saved controller data
    /// as connected in loadContent. instantiateLandscape tests it with &gt;= 0.
    /// </summary>
    public float winFlag
    {
        get { return winFlag_; }
        set { winFlag_ = value; }
    }

    private float membersFlag_;

    /// <summary>
    /// Compared with 1. Then Awake1 uses a separate appID and list files, initInAppPurchases
    /// returns before billing is set up, and Awake3 runs the LicenseManager login before it loads
    /// any scene.
    /// </summary>
    public float membersFlag
    {
        get { return membersFlag_; }
        set { membersFlag_ = value; }
    }

    /// <summary>
    /// Awake3 logs the user out through lm before logging in again only when this equals 1.
    /// </summary>
    private float forceLogin;

    private float signInMode_ = 1f;

    /// <summary>
    /// Awake3 loads the sign-in scene only when lm.login returns a value above 0 and this is also
    /// above 0. The default of 1 allows it.
    /// </summary>
    public float signInMode
    {
        get { return signInMode_; }
        set { signInMode_ = value; }
    }

    private float orderButton_ = 1f;

    public float orderButton
    {
        get { return orderButton_; }
        set { orderButton_ = value; }
    }

    private float membersLogin_;

    public float membersLogin
    {
        get { return membersLogin_; }
        set { membersLogin_ = value; }
    }

    /// <summary>
    /// Created near the end of loadContent. After startup, Update1 calls licenseTest on it every
    /// frame, and Awake3 uses it for login and logout in members mode.
    /// </summary>
    public LicenseManager lm;
    private int imgInd;
    public Font font1;
    /// <summary>
    /// Created in Awake2. When present, it is updated at the top of Update1 every frame, before the
    /// startup checks.
    /// </summary>
    public AddManager addMan;
    private int imageSizeScaleCoef = 4;

    private float curTouch_ = 2f;

    public float curTouch
    {
        get { return curTouch_; }
        set { curTouch_ = value; }
    }

    private float fixedTouch_ = 1f;

    public float fixedTouch
    {
        get { return fixedTouch_; }
        set { fixedTouch_ = value; }
    }

    public float enableReveiwPrompt = 1;

    public float showInplaySticks_ = 1f;

    public float showInplaySticks
    {
        get { return showInplaySticks_; }
        set { showInplaySticks_ = value; }
    }

    public float showControlSticks_;

    public float showControlSticks
    {
        get { return showControlSticks_; }
        set { showControlSticks_ = value; }
    }

    private float controllerType_;

    public float controllerType
    {
        get { return controllerType_; }
        set { controllerType_ = value; }
    }

    private float controllerDataExist_;

    public float controllerDataExist
    {
        get { return controllerDataExist_; }
        set { controllerDataExist_ = value; }
    }

    private float _isRecording;

    public float isRecording
    {
        get { return _isRecording; }
        set { _isRecording = value; }
    }

    public bool showCloseCam = true;
    public bool showWindsock = true;

    /// <summary>
    /// mainMenuSubmenu and curLandobject are plain shared fields. instantiateLandscape overwrites
    /// curLandobject with the landscape's landObjectInd for helicopter or transforming models.
    /// </summary>
    public int mainMenuSubmenu;
    public int curLandobject;

    /// <summary>
    /// curWind is the index into wName/wfName of the wind script in use. Update1 resets it to 0 and
    /// loads that calm entry the first time no Wind exists.
    /// </summary>
    public int curWind;
    public int selWind;
    public int curSkill = 1;
    private GameObject gameCamera;

    /// <summary>
    /// APP_HELI to APP_BOATS are values for modelType, the app variant. APP_IAP and APP_FULL are
    /// values for appType. APP_HELI and APP_IAP are both 0, but they go in different fields.
    /// </summary>
    public static int APP_HELI = 0;
    public static int APP_PLANE = 1;
    public static int APP_ALL = 2;
    public static int APP_BOATS = 3;
    public static int APP_IAP = 0;
    public static int APP_FULL = 1;

    /// <summary>
    /// Values of mType and of GameItem.mType. readGameItems sets the same numbers from folder names
    /// in the content location, and instantiateModelEvneRo adds 1 to ModelControl's model type to
    /// reach this range.
    /// </summary>
    public static int M_HELI = 1;
    public static int M_PLANE = 2;
    public static int M_BOAT = 3;
    public static int M_CAR = 4;
    public static int M_TRANS = 5;

    /// <summary>
    /// Awake1 overwrites both modelType and appType, so these initial values only hold before
    /// Awake1 runs or when noStart skips it.
    /// </summary>
    public int modelType = APP_HELI;
    public int appType = APP_IAP;
    public int mType;
    public float modelTransState = 0; //0=not trans,1 = trans heli, 2=trans plane, 4=trans heli-plane shifted, 8=trans plane heli shifted

    /// <summary>
    /// gType is read from the landscape's "gameType" parameter in instantiateLandscape, and
    /// negative values are clamped to G_DEFAULT. The G_ constants are the named values.
    /// </summary>
    public int gType;
    public static int G_DEFAULT = 0;
    public static int G_BALPOP1 = 1;
    public static int G_BALPOP2 = 2;
    public static int G_SKILL = 3;
    /// <summary>
    /// Counts items unlocked by the app itself (local defaults, free models, pack unlocks), each
    /// through an enableContent call. Update1 subtracts it from the owned count so that
    /// totalPurchased reflects only what was bought.
    /// </summary>
    public int startingContentCount = 0;

    public int lType;
    public float throttleHold;
    public float idleUp;
    public bool crashTest;

    /// <summary>
    /// Values of lType, read from a landscape's "conentType" parameter. instantiateLandscape
    /// branches on L_DEFAULT, L_BOATS_TRACK and L_CUSTOM to decide which water, floor and extra
    /// objects to spawn.
    /// </summary>
    public static int L_DEFAULT = 3;
    public static int L_BOAT = 6;
    public static int L_BOATS_TRACK = 4;
    public static int L_CUSTOM = 5;

    /// <summary>
    /// Scene indices passed to Application.LoadLevel, plus a second numbering starting at
    /// LEVEL_HELP that reuses the same values (LEVEL_HOME and LEVEL_HELP are both 4), so a number's
    /// meaning depends on where it is used. These are static fields, not const, so Awake3 can
    /// reassign LEVEL_MENU.
    /// </summary>
    public static int LEVEL_START = 0;
    public static int LEVEL_MENU = 1;
    public static int LEVEL_PLAY = 2;
    public static int LEVEL_PURCHASE = 3;
    public static int LEVEL_HOME = 4;
    public static int LEVEL_CONTROLLER_SETUP = 5;
    public static int LEVEL_IMPORT = 6;
    public static int LEVEL_SIGNIN = 7;
    public static int LEVEL_MYACCOUNT = 8;
    public static int LEVEL_NEWMENU = 9;
    public static int LEVEL_HELP = 4;
    public static int LEVEL_CTLMODE = 5;
    public static int LEVEL_CTLHELP = 6;
    public static int LEVEL_EXIT = 7;
    public static int LEVEL_SKILL = 8;
    public static int LEVEL_LANDOBJECTS = 9;
    public static int LEVEL_RESTRICTED = 10;
    public static int LEVEL_CAMERA = 11;
    public static int LEVEL_WEATHER = 12;
    public static int LEVEL_WEATHER1 = 13;
    public static int LEVEL_PAY = 14;
    public static int LEVEL_CTLSELECT = 15;
    public static int LEVEL_MEMBERS = 16;
    public static int LEVEL_CTLSETUP = 17;
    public static int LEVEL_CTLSELECT1 = 18;
    public static int LEVEL_REVIEW1 = 19;
    public static int LEVEL_REVIEW2 = 20;
    public static int LEVEL_REVIEW3 = 21;

    /// <summary>
    /// Parallel per-pack arrays indexed like packOfferID. pacNum is static, so its initializer runs
    /// before these instance arrays are built, which gives them 2 slots. Index 0 unlocks helicopter
    /// models (mType 1) and index 1 plane models (mType 2) in Update1. packOffer true means still
    /// on offer. packOfferFlag 1 means bought.
    /// </summary>
    private bool[] packOffer = new bool[pacNum];
    private float[] packOfferFlag = new float[pacNum];
    private static int pacNum = 2;
    /// <summary>
    /// Default product IDs for the two packs. Awake1 replaces both entries with IDs for the current
    /// app variant, and purchaseSucceeded, loadPackOffers and initInAppPurchases all match against
    /// these strings.
    /// </summary>
    private string[] packOfferID = new string[]
    {
        "com.wellafen.all.allhelimodels1",
        "com.wellafen.all.allplanemodels1"
    };
    private string[] packOfferTitle = new string[]
    {
        "All Helis/Quads",
        "All Planes"
    };

    /// <summary>
    /// These getters hand out the live arrays, so callers that write into them change the state
    /// that Update1 and purchaseSucceeded read.
    /// </summary>
    public bool[] getPackOffer()
    {
        return packOffer;
    }

    public float[] getPackOfferFlag()
    {
        return packOfferFlag;
    }

    public string[] getPackOfferID()
    {
        return packOfferID;
    }

    public string[] getPackOfferTitle()
    {
        return packOfferTitle;
    }

    /// <summary>
    /// Writes one offer slot directly. Only indices 0 and 1 exist, and it does not touch
    /// packOfferFlag or PlayerPrefs.
    /// </summary>
    public void setPackOffer(int i, bool b)
    {
        packOffer[i]  = b;
    }

    /// <summary>
    /// Returns the -1000 sentinel that other code can compare a water level against to mean there
    /// is no water.
    /// </summary>
    public static float getNOWATER()
    {
        return NO_WATER;
    }

    public GameContext getGX()
    {
        return gx;
    }

    /// <summary>
    /// controlMode is reset to 2 and controlModeBoat to 6 in Awake1, whatever the inspector holds.
    /// </summary>
    public int controlMode = 2; //0=left/right; 1=right/left; 2=mode2; 3=mode3
    public int controlModeBoat = 6;

    public Texture[] texImage = new Texture[5];

    public string lName1 = "Osage Park";
    public string lName2 = "Tangamanga";
    public string lName3 = "Island Flyers";

    public string mName1 = "Blade CX";
    public string mName2 = "Twister Coast Guard";
    public string mName3 = "TRex 450";
    public string mName4 = "CH-46 Sea Knight";

    public string mDesc1 = string.Empty;
    public string mDesc2 = string.Empty;
    public string mDesc3 = string.Empty;
    public string mDesc4 = string.Empty;
    public string lDesc1 = string.Empty;
    public string lDesc2 = string.Empty;
    public string lDesc3 = string.Empty;

    private string currentUserId = string.Empty;

    public float mState1 = 1f;

    public string mID1 = string.Empty;
    public string mID2 = string.Empty;
    public string mID3 = string.Empty;
    public string mID4 = string.Empty;

    public string lID1 = string.Empty;
    public string lID2 = string.Empty;
    public string lID3 = string.Empty;

    public float lState1 = 1f;

    public string sName1 = "Rates: Low";
    public string sName2 = "Rates: Medium";
    public string sName3 = "Rates: High";

    public string oName1 = "Training Pads";
    public string oName2 = "Landing Challenges";
    public string oName3 = "Knock Them Off";

    /// <summary>
    /// Awake1 renames camMode1 through camMode8 to its own labels, and boat apps start in camera
    /// mode 5.
    /// </summary>
    public float camMode = 1; //0-fixed;1-smart
    public string camMode1 = "Direct";
    public string camMode2 = "Smart";
    public string camMode3 = "Direct Follow";
    public string camMode4 = "Smart Follow";
    public string camMode5 = string.Empty;
    public string camMode6 = string.Empty;
    public string camMode7 = string.Empty;
    public string camMode8 = "Track Follow";

    /// <summary>
    /// Parallel arrays rebuilt by bildWindNames. wName holds the label shown for a wind preset, and
    /// wfName holds the script name that loadWind gives to the Wind object for the same index.
    /// </summary>
    public string[] wName = new string[15];
    public string[] wfName = new string[15];
    public Vector3 windVect = new Vector3(0, 0, 1);

    public GameObject model;
    public GameObject model1;
    public GameObject model2;
    public GameObject model3;
    public GameObject model4;
    public GameObject model1C;
    public GameObject model2C;
    public GameObject model3C;
    public GameObject model4C;

    public GameObject landscape;
    public GameObject landscape1;
    public GameObject landscape2;
    public GameObject landscape3;

    /// <summary>
    /// Base height of the ground. updateModelUse measures takeoff heights from it, and Awake1
    /// resets it to -1.7, the same literal instantiateModelEvneRo uses to place a new model.
    /// </summary>
    public float groundLevel = -1.7f;
    public GameObject landscapeObject1;
    public GameObject landscapeObject2;
    public GameObject landscapeObject3;
    public GameObject lakeObject1;
    public GameObject floorObject1;

    /// <summary>
    /// Set by other code and copied into wind every frame by Update1 before calcWind, so changes
    /// take effect on the next frame.
    /// </summary>
    public float windDir = 0.0f;
    public float windCoef = 0.0f;
    public float airSpeed = 0.0f;
    public float groundSpeed = 0.0f;
    public float mState2;
    public float mState3;
    public float mState4;
    public float lState2;
    public float lState3;

    public Controller ctl;
    public ControlerData cd;
    public GameObject modelObject;
    public ModelContext mctx;
    public float crashFlag;
    public GameObject mobj;
    public float groundDistance;
    public GameObject groundPlane;
    public bool overWater;
    public float propLevel;

    public float addTest;
    public float addTestTotalTime;
    public float addTestTotalPurch;
    public float level;

    public bool fire;
    /// <summary>
    /// Physics and render layer numbers. LAYER_PHOTO_LANSCAPE is assigned in instantiateLandscape
    /// to the landscape and its direct children when a boat landscape gets the shared water object.
    /// </summary>
    public const int LAYER_WATER_COLLIDER = 15;
    public const int LAYER_MODEL_COLLIDER = 12;
    public const int LAYER_PHOTO_LANSCAPE = 14;
    public const int LAYER_UI = 5;

    /// <summary>
    /// Base address for the ad text and ad link files that loadAddData fetches.
    /// </summary>
    private string serverURL = "http://zalsabex.mobile1.s3-website-us-east-1.amazonaws.com";
    /// <summary>
    /// Default ad link and text. Awake1 replaces them for boat apps, and loadAddData replaces each
    /// one only when its remote file returns a line.
    /// </summary>
    public string addURL = "http://wellafen.com";
    public string addText = "We recommend our professional RC flight simulator:\n\nEvneRo RC Flight Simulator\n\nMore than 140 models of RC planes, helicopters and cars.\n\nBecome better pilot, start flying now!\n\nhttp://wellafen.com";
    public string evneroAndroidURL = "market://details?id=com.wellafen.cvapp1";
    public string evneroAppledURL = "itms-apps://itunes.apple.com/us/app/id509223426";

    #region Common Constants
    /// <summary>
    /// Awake1 always sets this to 0. At 1, Update1 runs a one-time pass that copies store titles,
    /// descriptions and prices onto items once both content and product data have arrived.
    /// </summary>
    private int flagUnapprovedPurchases = 1;
    public static int VER_PAID = 0;
    public static int VER_FREE_BLADECX = 1;
    public static int VER_FREE_TWISTER = 2;
    public static int VER_FREE_TREX450 = 3;
    public static int VER_FREE_C46 = 4;
    /// <summary>
    /// Starts at VER_PAID. The VER_ constants name free single-model builds.
    /// </summary>
    public int version = VER_PAID;

    public float rotSpeed = 25f;

    public Color globalAmbientLight = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    public float lightIntensity = 1.0f;

    /// <summary>
    /// Sentinel returned by getNOWATER.
    /// </summary>
    private static float NO_WATER = -1000f;

    #endregion Common Constants

    private string appname = "app1";
    public int test = 0;
    /// <summary>
    /// 1 simulates purchases: purchaseItem and purchaseSpecialItem wait 2 seconds in a coroutine
    /// and then call purchaseSucceeded without contacting the store. 0 sends real purchase
    /// requests. Awake1 sets it from the test switch, with 0 on the release branch.
    /// </summary>
    private int testPurchase_ = 1;

    public int testPurchase
    {
        get { return testPurchase_; } 
        set { testPurchase_ = value; } 
    }

    /// <summary>
    /// When 1, loadContent writes each list's current ownership through savePurchases and resets
    /// every pack-offer key to 0 in PlayerPrefs.
    /// </summary>
    private int erasePurchases_ = 0;

    public int erasePurchases
    {
        get { return erasePurchases_; } 
        set { erasePurchases_ = value; } 
    }

    /// <summary>
    /// Default cache policy for the shorter getFile overload. True fetches from the web first and
    /// falls back to the cache, false reads the cache first. instantiateModelEvneRo sets it to true
    /// for one call and then restores it.
    /// </summary>
    public bool deleteCache;
    /// <summary>
    /// When true, instantiateModelEvneRo reloads a prefab model's parameter files from Resources
    /// (local items) or the web (remote items) instead of keeping the lines already held by the
    /// GameItem.
    /// </summary>
    public bool forceLoadParams;

    public bool restorePurchasesFlag = true;

    public bool purchaseEnabled = true;
    public string purchaseID = string.Empty;
    public Hashtable price = new Hashtable();

    /// <summary>
    /// License keys chosen by initInAppPurchases from appType and modelType and passed to
    /// GoogleIAB.init.
    /// </summary>
    private string keyPlaneFree = "GOOGLE_PLAY_LICENSE_KEY";
    private string keyPlanePaid = "GOOGLE_PLAY_LICENSE_KEY";
    private string keyHeliFree = "GOOGLE_PLAY_LICENSE_KEY";
    private string keyHeliPaid = "GOOGLE_PLAY_LICENSE_KEY";
    private string keyAllFree = "GOOGLE_PLAY_LICENSE_KEY";
    private string keyBoatFree = "GOOGLE_PLAY_LICENSE_KEY_BOAT";
    private string keyBoat1 = "GOOGLE_PLAY_LICENSE_KEY_BOAT1";

    /// <summary>
    /// Clears the pending-order marker (orderState) on every item so that no purchase shows as in
    /// progress. A null array is ignored.
    /// </summary>
    public void resetOrderFlag(GameItem[] it)
    {
        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
            it[i].orderState = 0;
    }

    /// <summary>
    /// Clears orderState only on items whose product identifier equals id. Every match is cleared,
    /// not just the first.
    /// </summary>
    public void resetOrderFlag(GameItem[] it, string id)
    {
        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
        {
            if (it[i].productIdentifier == id)
                it[i].orderState = 0;
        }
    }

    /// <summary>
    /// Reverses ownership for every item matching id: state, orderState and purchasedState go to 0
    /// and a 0 is saved under the product ID, so the next loadPurchases also sees it as not owned.
    /// PlayerPrefs is saved after each match.
    /// </summary>
    public void disableContent(GameItem[] it, string id)
    {
        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
        {
            if (it[i].productIdentifier == id)
            {
                it[i].state = 0;
                it[i].orderState = 0;
                it[i].purchasedState = 0;
                PlayerPrefs.SetFloat(it[i].productIdentifier, it[i].state);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Marks one item as owned: purchasedState and state become 1, a 1 is saved under its product
    /// ID, and startingContentCount is increased so Update1 does not count it as bought. A null
    /// item, such as a failed getGameItem lookup, is ignored.
    /// </summary>
    public void enableContent(GameItem it)
    {
        if (Context.debugFlag == true)
            Debug.Log("enableContent");

        if (it == null)
            return;

        {
            it.purchasedState = 1;
            it.state = 1f;
            it.orderState = 0;
            PlayerPrefs.SetFloat(it.productIdentifier, it.state);
            PlayerPrefs.Save();
            startingContentCount++;

            if (debugFlag == true)
                Debug.Log("Content Enabled for " + it.productIdentifier);
        }
    }

    /// <summary>
    /// Enables the item at index i only when the array is longer than i. For example, loadContent
    /// calls indices 0 to 3 on the local models, so with two local models the calls for 2 and 3 do
    /// nothing. Negative indices are not guarded.
    /// </summary>
    public void enableContent(GameItem[] it, int i)
    {
        if (it.Length > i)
            enableContent(it, it[i].productIdentifier);
    }

    /// <summary>
    /// Enables every item matching id and counts each match in startingContentCount. PlayerPrefs is
    /// saved once after the loop instead of per item.
    /// </summary>
    public void enableContent(GameItem[] it, string id)
    {
        if (Context.debugFlag == true)
            Debug.Log("enableContent");

        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
        {
            if (it[i].productIdentifier == id)
            {
                it[i].purchasedState = 1f;
                it[i].state = 1f;
                it[i].orderState = 0;
                PlayerPrefs.SetFloat(it[i].productIdentifier, it[i].state);
                startingContentCount++;

                if (debugFlag == true)
                    Debug.Log("Content Enabled for " + id);
            }
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Linear search that returns the first item with the given product identifier, or null when
    /// none matches or the array is null.
    /// </summary>
    public GameItem getGameItem(GameItem[] it, string id)
    {
        if (it == null)
            return null;

        for (int i = 0; i < it.Length; i++)
            if (it[i].productIdentifier == id)
                return it[i];

        return null;
    }

    /// <summary>
    /// Restores ownership from PlayerPrefs, where a missing key reads as 0. For a remote item
    /// (localContent 0) a saved 1 becomes state 5, which tells Update1 to find or download its
    /// bundle. Local items keep state 1 because their assets ship in Resources.
    /// </summary>
    public void loadPurchases(GameItem[] it)
    {
        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
        {
            it[i].state = PlayerPrefs.GetFloat(it[i].productIdentifier);
            it[i].purchasedState = it[i].state;

            if (it[i].state == 1 && it[i].localContent == 0)
                it[i].state = 5;

            if (debugFlag == true)
                Debug.Log("loadPurchases: id=" + it[i].productIdentifier + " state=" + it[i].state);
        }
    }

    /// <summary>
    /// Saves 1 for any state above 0 except 3, and 0 otherwise. For example, state 5 (owned, bundle
    /// pending) saves 1 and state 3 saves 0, matching how Update1 counts owned items.
    /// </summary>
    public void savePurchases(GameItem[] it)
    {
        if (it == null)
            return;

        for (int i = 0; i < it.Length; i++)
        {
            float fl = 0;

            if (it[i].state > 0 && it[i].state != 3)
                fl = 1;

            PlayerPrefs.SetFloat(it[i].productIdentifier, fl);
            PlayerPrefs.Save();

            if (debugFlag == true)
                Debug.Log("savePurchases: id=" + it[i].productIdentifier + " state=" + it[i].state);
        }
    }

    /// <summary>
    /// Stores the store's product list and raises productDataReceived to 1, half of the condition
    /// Update1 waits for before its one-time metadata pass.
    /// </summary>
    private void saleListReceived(List<GameItem> list)
    {
        saleItemsList = list;
        productDataReceived = 1;
    }

    private void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    /// <summary>
    /// Handles the reply to the queryInventory call in initInAppPurchases. Each Purchased entry
    /// goes through purchaseSucceeded, which restores earlier purchases, and each Refunded entry
    /// goes through purchaseRefunded. Other purchase states and the SKU list are only logged.
    /// </summary>
    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count,
            skus.Count));

        foreach (var purchase in purchases)
        {
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                purchaseSucceeded(purchase.productId);
            else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded)
                purchaseRefunded(purchase.productId);
            else
                Debug.Log("No Action for " + purchase.productId);
        }

        Debug.Log("Product ID list start");

        foreach (var sku in skus)
            Debug.Log(sku.productId + " sky productId=" + sku.productId);

        Debug.Log("Product ID list end");
    }

    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }

    private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent");
    }

    /// <summary>
    /// Live purchase result. Purchased unlocks, Refunded removes, and any other state is treated as
    /// a cancellation that clears the item's pending order.
    /// </summary>
    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase.productId + " state=" + purchase.purchaseState);
        if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
        {
            Debug.Log("Will call purchaseSucceeded");
            purchaseSucceeded(purchase.productId);
        }
        else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded)
        {
            Debug.Log("Will call purchaseRefunded");
            purchaseRefunded(purchase.productId);
        }
        else
        {
            Debug.Log("Will call purchaseCancelled");
            purchaseCancelled(purchase.productId, null);
        }
    }

    /// <summary>
    /// Product ID of the last purchase request. The failure callback carries no product ID, so
    /// purchaseFailedEvent uses this to reset the right item and then clears it.
    /// </summary>
    private string purchaseProductId = string.Empty;

    private void purchaseFailedEvent(string error, int resp)
    {
        Debug.Log("purchaseFailedEvent: " + error);
        if (purchaseProductId != string.Empty)
            purchaseCancelled(purchaseProductId, null);
        purchaseProductId = string.Empty;
    }

    private void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    /// <summary>
    /// Starts a purchase. orderState is set to 1 (pending) before the request so menus can show it
    /// as in progress. With testPurchase 1 a coroutine completes it after 2 seconds. With 0 the
    /// store handles it and the result arrives through purchaseSucceededEvent or
    /// purchaseFailedEvent. With any other value the item stays pending.
    /// </summary>
    public void purchaseItem(GameItem item)
    {
        if (item == null)
            return;

        if (debugFlag == true)
            Debug.Log("Purchase Menu: preparing to purchase product: " + item.productIdentifier + " test=" + testPurchase);

        item.orderState = 1f;
        if (testPurchase == 1)
        {
            if (debugFlag == true)
                Debug.Log("Purchase Menu: satrt coroutine to simulate purchase product: " + item.productIdentifier);
            StartCoroutine(testOrderWait(2f, item));
        }

        if (testPurchase == 0)
        {
            if (debugFlag == true)
                Debug.Log("Purchase Menu: preparing to purchase product: " + item.productIdentifier);

            purchaseProductId = item.productIdentifier;
            GoogleIAB.purchaseProduct(item.productIdentifier);
            Debug.Log("purchase item " + item.productIdentifier);
        }
    }

    /// <summary>
    /// Same two paths as purchaseItem, but for a bare product ID with no GameItem, so no orderState
    /// is set. A null ID is ignored.
    /// </summary>
    public void purchaseSpecialItem(string prodId)
    {
        if (prodId == null)
            return;

        if (debugFlag == true)
            Debug.Log("Purchase Menu: preparing to purchase product: " + prodId + " test=" + testPurchase);

        if (testPurchase == 1)
        {
            StartCoroutine(testOrderWait1(2f, prodId));
        }

        if (testPurchase == 0)
        {
            if (debugFlag == true)
                Debug.Log("Purchase Menu: preparing to purchase product: " + prodId);

            purchaseProductId = prodId;
            GoogleIAB.purchaseProduct(prodId);
            Debug.Log("purchase item " + prodId);
        }
    }

    /// <summary>
    /// Asks the store to consume the product, which lets a repeatable product be bought again. The
    /// result only reaches the logging handlers for consume success and failure.
    /// </summary>
    public void consumeSpecialItem(string pid)
    {
        if (debugFlag == true)
            Debug.Log("Consume item: " + pid);

        GoogleIAB.consumeProduct(pid);
        Debug.Log("consume item " + pid);
    }

    /// <summary>
    /// Recreated empty on each initInAppPurchases call.
    /// </summary>
    private Hashtable htGameItems = new Hashtable();

    /// <summary>
    /// Simulated store delay: waits f seconds of game time, then runs the normal success path for
    /// the item's product ID.
    /// </summary>
    IEnumerator testOrderWait(float f, GameItem item)
    {
        Debug.Log("111testOrderWait: will waith for seconds=" + f);
        yield return new WaitForSeconds(f);
        Debug.Log("222testOrderWait: waith completed for seconds=" + f);
        purchaseSucceeded(item.productIdentifier);
        Debug.Log("333testOrderWait: after calling p urchaseSucceeded");
    }

    IEnumerator testOrderWait1(float f, string prodId)
    {
        yield return new WaitForSeconds(f);
        purchaseSucceeded(prodId);
    }

    public void productListReceived(Hashtable htGameItems)
    {
    }

    /// <summary>
    /// Unlocks a bought product. Pack IDs are checked first: a match saves 1, hides the offer and
    /// sets packOfferFlag so Update1 unlocks that model type. Otherwise the model list and then the
    /// landscape list are searched, and unknown IDs are ignored. An item that is already owned only
    /// has its saved flag repaired. A null ID matches no pack and returns at the null check.
    /// </summary>
    public void purchaseSucceeded(string pid)
    {
        Debug.Log("###1#### purchaseSucceededEvent for " + pid);
        for (int i = 0; i < packOfferID.Length; i++)
        {
            if (packOfferID[i] == pid)
            {
                PlayerPrefs.SetFloat(packOfferID[i], 1);
                PlayerPrefs.Save();
                packOffer[i] = false;
                packOfferFlag[i] = 1;
                if (debugFlag == true)
                    Debug.Log("###2### purchaseSucceededEvent: " + pid);
                return;
            }
        }

        if (pid == null)
            return;

        if (debugFlag == true)
            Debug.Log("###3### purchaseSucceededEvent: " + pid);

        GameItem gi = null;

        gi = getGameItem(modelItems, pid);

        if (gi == null)
            gi = getGameItem(landItems, pid);

        if (gi == null)
            return;

        // Already owned (any state above 0 except 3). When purchasedState is still 0, for example
        // a restored purchase, only the saved flag is set to 1 so later launches keep it.
        if (gi.state > 0 && gi.state != 3)
        {
            if (gi.purchasedState == 0)
            {
                PlayerPrefs.SetFloat(gi.productIdentifier, 1f);
                PlayerPrefs.Save();
            }

            return;
        }

        // enableContent saves ownership but also raises startingContentCount. The decrement below
        // cancels that, so the purchase counts in totalPurchased. For example, a remote item at
        // state 0 ends at state 5 with a net count change of 0, and Update1 then fetches its
        // bundle.
        ctx.enableContent(ctx.modelItems, gi.productIdentifier);
        ctx.enableContent(ctx.landItems, gi.productIdentifier);

        gi.purchasedState = 1;
        gi.orderState = 0;
        gi.state = 5;

        if (gi.localContent == 1)
            gi.state = 1;

        startingContentCount--;

        if (debugFlag == true)
            Debug.Log("purchase completed for " + gi.productIdentifier);
    }

    /// <summary>
    /// Rolls back after a cancelled or failed purchase. Pack offers are reloaded from PlayerPrefs
    /// first, so an unfinished pack purchase shows as offered again. A null pid clears every
    /// pending order. With err null, only the matching items are cleared. With both pid and err
    /// set, only the pack reload happens.
    /// </summary>
    public void purchaseCancelled(string pid, string err)
    {
        loadPackOffers();

        if (pid == null)
        {
            resetOrderFlag(modelItems);
            resetOrderFlag(landItems);
            if (pid == null)
                return;
        }

        if (err == null)
        {
            if (pid == null)
                return;

            if (debugFlag == true)
                Debug.Log("####### purchaseCancelledEvent: " + pid);

            resetOrderFlag(modelItems, pid);
            resetOrderFlag(landItems, pid);
        }
    }

    /// <summary>
    /// Passes the error text through, so purchaseCancelled takes its err branch.
    /// </summary>
    public void purchaseFailed(string pid, string err)
    {
        purchaseCancelled(pid, err);
    }

    /// <summary>
    /// Removes ownership of a refunded product from both catalogs and saves 0 for it.
    /// </summary>
    public void purchaseRefunded(string pid)
    {
        if (debugFlag == true)
            Debug.Log("####### purchaseRefundedEvent: " + pid);

        disableContent(modelItems, pid);
        disableContent(landItems, pid);
    }

    /// <summary>
    /// Store list received from billing. The Lists below are catalog sources: store* come from the
    /// remote lists in preloadFiles and local* from Resources in loadContent.
    /// </summary>
    private List<GameItem> saleItemsList = null;
    /// <summary>
    /// Maps product IDs to Resources folder names, filled by loadResource.
    /// </summary>
    public Hashtable resourceTable = null;
    private List<GameItem> savedModList = null;
    private List<GameItem> savedLanList = null;
    private List<GameItem> storeModList = null;
    private List<GameItem> storeLanList = null;
    private List<GameItem> localModList = null;
    private List<GameItem> localLanList = null;
    /// <summary>
    /// Set to 1 by getOptions when the options file says so. loadContent then unlocks a fixed set
    /// of free product IDs for the current variant.
    /// </summary>
    private float enableFreeModels = 0f;
    private float enableFreeModelsIOS = 0f;

    /// <summary>
    /// Awake1 sets STORAGE_COMMON. That makes webAddress use appWebID, a shared content folder,
    /// instead of the per-app appID.
    /// </summary>
    public float storageType = STORAGE_OLD;

    public static float STORAGE_OLD = 0;
    public static float STORAGE_COMMON = 1;

    private string baseAddress1 = "http://s3.amazonaws.com/zalsabex.mobile1/mobile";
    private string baseAddress = string.Empty;
    public string webAddress = string.Empty;
    public string modelList = "models.txt";
    public string landscapeList = "landscapes.txt";

    public string appID = string.Empty;
    public string appWebID = string.Empty; // for STORAGE_COMMON

    /// <summary>
    /// File name of each item's downloadable bundle. Update1 checks for it and downloads it per
    /// item. Awake1 switches it to another name when winFlag is above 0.
    /// </summary>
    private string assetName = "model.unity3d";
    public float loadFileModels = 0;
    public float deadBand = 0;
    private float exitFlag = 0;

    public float showCtlValues = 2f;

    /// <summary>
    /// Bundles loaded so far. loadContent calls Unload(true) on each one, which also destroys
    /// assets loaded from them, before starting over with an empty list.
    /// </summary>
    public List<AssetBundle> bundleList = new List<AssetBundle>();

    /// <summary>
    /// modelItems and landItems are the live catalogs. curModel and curLandscape index into them,
    /// so reorder in loadContent and the imported models that loadDownloadedModels puts in front
    /// change which item an index points to.
    /// </summary>
    public GameItem[] modelItems;
    public GameItem[] landItems;
    public GameItem[] modelItemsDef;
    public GameItem[] landItemsDef;
    public GameItem[] modelItemsOwn;
    public GameItem[] landItemsOwn;
    public GameItem[] modelItemsStore;
    public GameItem[] landItemsStore;
    public int curModel = 0;
    public int curLandscape = 0;
    public GameItem curItem;

    /// <summary>
    /// Reachability flags from checkInternet. Awake1 copies the first result into
    /// internetConnectOld, and reloadContent refuses to compare lists when internetConnect is
    /// false.
    /// </summary>
    public bool internetConnect = false;
    public bool internetConnectOld = false;

    private GameContext gx = null;

    /// <summary>
    /// wscr and hscr hold the last screen size seen by updateResolution. resRefres is true only for
    /// the call in which that size changed.
    /// </summary>
    private int wscr = 0;
    private int hscr = 0;
    private bool resRefres = false;
    private int resSet = 0;

    private Resolution[] res;
    private Resolution curRes;

    /// <summary>
    /// OnGUI passes this to the loading menu before recomputing it, so the menu always sees the
    /// previous frame's value.
    /// </summary>
    private int loadingScreenFlag = 0;
    private GameObject camObject;
    private Camera cam;

    private string apath = string.Empty;

    public static bool debugFlag = false;

    /// <summary>
    /// Zip in StreamingAssets holding the initial cached files. Awake1 picks one per variant, and
    /// extractCachedFiles unpacks it once per cache version.
    /// </summary>
    private string cacheFileName = "Archive.zip";
    public string streamingAssetsPath = string.Empty;
    public string persistentDataPath = string.Empty;
    /// <summary>
    /// PlayerPrefs key for the extracted cache version. Awake1 reads it into foundDataVersion, with
    /// "none" when absent, and extractCachedFiles skips the zip when it equals cacheDataVersion.
    /// For example, a first run finds "none", extracts, and Awake2 then stores "001", so later runs
    /// skip extraction.
    /// </summary>
    public string cacheDataVersionName = "CacheDataVersion";
    public string foundDataVersion = "none";
    public string cacheDataVersion = "001";
    private List<string> timeList = new List<string>();

    private GameItem specialPurchase = null;

    #region FPS COUNTER

    /// <summary>
    /// The FPS readings computeFPS and computeFPS1 produce, averaged over 3 second and 1 second
    /// windows.
    /// </summary>
    public float updateInterval = 3f;
    public float fps = 100f;
    public float updateInterval1 = 1f;

    #endregion FPS COUNTER

    /// <summary>
    /// Counter appended by getFullName so that repeated calls give different names even for the
    /// same object.
    /// </summary>
    private int mk = 1;

    /// <summary>
    /// Default start position and rotation. The model start fields are used as fallback values when
    /// the instantiate methods ask the landscape for its "modelStartPos" and "modelStartRotDeg"
    /// parameters.
    /// </summary>
    public float lakeLevelStart = -2.0f;
    public float lakeLevel = -2.0f;
    public Vector3 sectorStartPos = new Vector3(3.0f, -1.25f, 0.0f); //center sector

    private Vector3 modelStartPos = new Vector3(4.0f, -1.3f, 0.0f); //plane 3.0 heli 4.0
    private Vector3 modelStartRotDeg = new Vector3(0.0f, -90.0f, 0.0f);
    private Quaternion modelStartRot = Quaternion.identity;

    private Vector3 modelStartPos1 = new Vector3(4.0f, -1.3f, 0.0f); //plane 3.0 heli 4.0
    private Vector3 modelStartRotDeg1 = new Vector3(0.0f, 0.0f, 0.0f);
    private Quaternion modelStartRot1 = Quaternion.identity;

    public float maxFlightTime = 60.0f;
    /// <summary>
    /// Speed threshold in updateModelUse: planes count as in use above 4, and types other than
    /// helicopter and plane above half of it (2).
    /// </summary>
    public float maxSpeed = 4f;
    private float uCheckInt = 10;
    private string uWaitTimeKey = "uWTime";
    private float uWaitTime = -999;
    private string uRunTimeKey = "uRTime";
    private string uDateTimeKey = "uDTime";
    private string uDateTime = string.Empty;
    private string uDateTimeNone = "none";
    private float iHourRunTime = 3600; //seconds in hour
    public float iRenewalRunTime;

    public float iWaitRenewalTime = 10;

    /// <summary>
    /// Accumulated seconds of active use. -1 means not yet read from PlayerPrefs. updateModelUse
    /// adds time while the model is in use and saves it each time totalUseDelta counts down 30
    /// seconds. totalUseDelta1 is static, so it is already 30 when the instance initializer copies
    /// it.
    /// </summary>
    private float totalUseTime = -1f;
    private float totalUseDelta = totalUseDelta1;
    private static float totalUseDelta1 = 30f;

    private string savAddress;

    private bool useRemoteContent = false;
    private bool useAll = false;

    public int demoMode = 0;

    private bool lowEnd;

    private ThreadedLoad tl;

    public string[] optionLines = null;

    private long saveTime1;

    /// <summary>
    /// Static flags shared across scenes. loadingAllContentFinished becomes 1 at the end of a
    /// successful loadContent and gates the scene load in Awake3. productDataReceived goes 0, then
    /// 1 when saleListReceived runs, then 2 after Update1's one-time metadata pass.
    /// </summary>
    public static float loadFlag = 0;
    private static float loadingAllContentFinished = 0;
    private static float productDataReceived = 0;

    /// <summary>
    /// Lets Update1 take only one screenshot per press of "k". It is set when a capture starts and
    /// cleared on every frame in which the key was not newly pressed.
    /// </summary>
    private bool takeHiResShot = false;
    /// <summary>
    /// Field, not a local, used as the pack index loop variable in Update1.
    /// </summary>
    private int k = 0;
    /// <summary>
    /// While this is 1 or more, Update1 starts no new image or content downloads. Items already
    /// waiting keep their showState and state until it drops.
    /// </summary>
    public int dStarted = 0;

    /// <summary>
    /// Recomputed every frame in Update1 as owned items minus startingContentCount. A positive
    /// totalPurchasedTest replaces the result with totalPurchasedValue.
    /// </summary>
    public int totalPurchased = 0;
    public int totalPurchasedTest = 0;
    public int totalPurchasedValue = 0;

    #region Carrier

    public Wind wind;
    private Rigidbody body;
    public float initState = 0;

    #endregion Carrier

    /// <summary>
    /// Static instance behind getContext and the many ctx.* uses, including inside static helpers
    /// such as showItem111.
    /// </summary>
    private static Context ctx;
    //Variables
    protected bool paused = false;
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    public float timeleft; // Left time for current interval

    private float accum1 = 0;
    private int frames1 = 0;
    public float timeleft1;
    public float fps1 = 0f;

    /// <summary>
    /// Static copy of mType, written whenever a model is instantiated.
    /// </summary>
    public static float mTYPE;
    public float payOption1 = 0;

    #region sales

    public float flightTime = 0;
    private float uTime1 = 0;
    private float uRunTime = 0;
    private float iInitialRunTime = 0;

    private bool paused1 = false;

    #endregion

    public GameObject skyDome;

    private int waterId = 0;
    private float waterLevel1;

    /// <summary>
    /// ctx is set before the noStart check, so getContext returns this instance even when startup
    /// is skipped. graphicsMemorySize is in megabytes, so devices reporting under 200 are marked
    /// low-end before Awake1 runs.
    /// </summary>
    void Awake()
    {
        apath = Application.persistentDataPath;
        ctx = this; //rc, set global reference here for simle reference anywhere in the code		
        Debug.Log("=1= memory=" + SystemInfo.systemMemorySize + " graph. mem=" + SystemInfo.graphicsMemorySize +
                  " model=" + SystemInfo.deviceModel + " name=" + SystemInfo.deviceName + " type=" +
                  SystemInfo.deviceType);
        Debug.Log("noStart=" + noStart);

        if (noStart == true)
            return;

        if (SystemInfo.graphicsMemorySize < 200)
            setLowEnd();

        Awake1();
    }

	
    /// <summary>
    /// Unpacks the bundled cache zip first, so getFile can find list and description files locally,
    /// then reads the remote model and landscape catalogs. On an exception the lists keep whatever
    /// was assigned, starting as empty lists.
    /// </summary>
    public void preloadFiles(string apath)
    {
        extractCachedFiles();

        try
        {
            Debug.Log("preloadFiles start");

            storeModList = new List<GameItem>();
            storeLanList = new List<GameItem>();

            if (useRemoteContent == true)
            {
                storeModList = readGameItems(apath, webAddress, appID, modelList);
                storeLanList = readGameItems(apath, webAddress, appID, landscapeList);
            }

            Debug.Log("preloadFiles end");
        }
        catch (System.Exception e)
        {
            Debug.Log("preloadFiles failed: exception: " + e.Message);
        }
    }

    private float showIOSPrices_ = 0;
    private float showANDPrices_ = 0;
    private float showAMZPrices_ = 0;

    /// <summary>
    /// Returns only the Android price flag from getOptions (0, 1 or 2).
    /// </summary>
    public float showPrices()
    {
        return showANDPrices_;
    }

    /// <summary>
    /// Reads "key value" lines from the options file. Only the exact values "1" or "2" change a
    /// flag, and for a repeated key the last matching line wins. For example, "showANDPrices 2"
    /// makes showPrices return 2. The price flags are reset to 0 first, but the free-model flags
    /// are not. Lines with other token counts are ignored.
    /// </summary>
    private void getOptions()
    {
        try
        {
            showIOSPrices_ = 0;
            showANDPrices_ = 0;
            showAMZPrices_ = 0;

            string[] lines = FileUtils.readWebFileLines(webAddress + "/" + "options.txt");

            if (lines == null)
            {
                Debug.Log("Unable to get options: showIOSPrices=" + showIOSPrices_ + " showANDPrices=" + showANDPrices_ +
                          " showAMZPrices=" + showAMZPrices_);
                return;
            }

            optionLines = lines;

            for (int i = 0; i < lines.Length; i++)
            {
                string[] lin = geTwoEntries(lines[i]);

                if (lin != null)
                {
                    if (lin[0] == "showIOSPrices" && lin[1] == "1")
                    {
                        showIOSPrices_ = 1.0f;
                    }

                    if (lin[0] == "showANDPrices" && lin[1] == "1")
                    {
                        showANDPrices_ = 1.0f;
                    }

                    if (lin[0] == "showAMZPrices" && lin[1] == "1")
                    {
                        showAMZPrices_ = 1.0f;
                    }

                    if (lin[0] == "showIOSPrices" && lin[1] == "2")
                    {
                        showIOSPrices_ = 2.0f;
                    }

                    if (lin[0] == "showANDPrices" && lin[1] == "2")
                    {
                        showANDPrices_ = 2.0f;
                    }

                    if (lin[0] == "showAMZPrices" && lin[1] == "2")
                    {
                        showAMZPrices_ = 2.0f;
                    }

                    if (lin[0] == "enableFreeModels" && lin[1] == "1")
                    {
                        enableFreeModels = 1f;
                    }

                    if (lin[0] == "enableFreeModelsIOS" && lin[1] == "1")
                    {
                        enableFreeModelsIOS = 1f;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
        }
    }

    /// <summary>
    /// Configures the app variant. modelType selects appID, list files, pack IDs and cache zip,
    /// membersFlag can then override appID and lists, and webAddress is built only after the remote
    /// base lookup. Many fields are assigned here regardless of inspector values, so edits must
    /// happen here to stick.
    /// </summary>
    public void Awake1()
    {
        streamingAssetsPath = Application.streamingAssetsPath;
        persistentDataPath = Application.persistentDataPath;

        debugFlag = false;

        if (debugFlag == true)
            Debug.Log("Context: Absolute RC build 1501");

        modelType = APP_PLANE; // APP_PLANE,APP_HELI, APP_ALL(CV-only),APP_BOATS
        appType = APP_IAP;
        storageType = STORAGE_COMMON;

        modelList = "V335modelsAbsoluteRC.txt";
        landscapeList = "V335landscapesAbsoluteRC.txt";
        assetName = "model.unity3d";
        appWebID = "common-v5";

        // True only in the Unity editor on macOS or Windows. It gates the productId.txt files
        // written below.
        bool flag = false;

        if (Application.platform == RuntimePlatform.OSXEditor)
            flag = true;

        if (Application.platform == RuntimePlatform.WindowsEditor)
            flag = true;

        if(modelType == APP_PLANE)
            appID = "cvplane2ver335";
        if(modelType == APP_HELI)
            appID = "cvheli2ver335";
        if(modelType == APP_ALL)
            appID = "cvallver335";
        if(modelType == APP_BOATS)
            appID = "cvboatsver335";

        if (modelType == APP_PLANE)
        {
            modelList = "V335modelsPlaneANDR-V1.txt";
            landscapeList = "V335landscapesPlaneANDR-V1.txt";
        }

        if (modelType == APP_HELI)
        {
            modelList = "V335modelsHeliANDR-V1.txt";
            landscapeList = "V335landscapesHeliANDR-V1.txt";
        }

        if (modelType == APP_ALL)
        {
            modelList = "V335modelsAllANDR-V1.txt";
            landscapeList = "V335landscapesAllANDR-V1.txt";
        }

        if (modelType == APP_BOATS)
        {
            modelList = "V335modelsBoatsANDR-V1.txt";
            landscapeList = "V335landscapesBoatsANDR-V1.txt";
        }

        if (modelType == APP_PLANE)
        {
            packOfferID[0] = "com.wellafen.cvplane2.allhelimodels1";
            packOfferID[1] = "com.wellafen.cvplane2.allplanemodels1";
        }

        if (modelType == APP_HELI)
        {
            packOfferID[0] = "com.wellafen.cvheli2.allhelimodels1";
            packOfferID[1] = "com.wellafen.cvheli2.allplanemodels1";
        }

        if (modelType == APP_ALL)
        {
            packOfferID[0] = "com.wellafen.all.allhelimodels1";
            packOfferID[1] = "com.wellafen.all.allplanemodels1";
        }

        if (modelType == APP_BOATS)
        {
            packOfferID[0] = "com.wellafen.boat1.allhelimodels1";
            packOfferID[1] = "com.wellafen.boat1.allplanemodels1";
        }

        if (appType == APP_FULL)
        {
            if (modelType == APP_PLANE)
            {
                packOfferID[0] = "com.wellafen.cvplane1.allhelimodels1";
                packOfferID[1] = "com.wellafen.cvplane1.allplanemodels1";
            }

            if (modelType == APP_HELI)
            {
                packOfferID[0] = "com.wellafen.cvapp1.allhelimodels1";
                packOfferID[1] = "com.wellafen.cvapp1.allplanemodels1";
            }
        }

        // In the editor only, writes a productId.txt into these Resources landscape folders so
        // loadResource finds a product ID for them.
        if (flag == true)
        {
            FileUtils.WriteAllLines(string.Empty, "Assets/Resources/landscapes/BoatRaceTrack#2", "productId.txt",
                new string[] {"plane.land.track2"});
            FileUtils.WriteAllLines(string.Empty, "Assets/Resources/landscapes/BoatRaceTrack#3", "productId.txt",
                new string[] {"plane.land.track3"});
            FileUtils.WriteAllLines(string.Empty, "Assets/Resources/landscapes/BoatRaceTrack#4", "productId.txt",
                new string[] {"plane.land.track4"});

            FileUtils.WriteAllLines(string.Empty, "Assets/Resources/landscapes/CarTrack#2", "productId.txt",
                new string[] {"plane.land.cartrack1"});            
        }

        cacheDataVersion = "001";

        foundDataVersion = PlayerPrefs.GetString(cacheDataVersionName, "none");

        if(modelType == APP_PLANE)
            cacheFileName = "InitFilesAndrPlane.zip";
        if(modelType == APP_HELI)
            cacheFileName = "InitFilesAndrHeli.zip";
        if(modelType == APP_ALL)
            cacheFileName = "InitFilesAndrAll.zip";
        if(modelType == APP_BOATS)
            cacheFileName = "InitFilesAndrBoats.zip";

        Debug.Log("Cache file name=" + cacheFileName);

        // Clears the pack offers. loadPackOffers refills them from PlayerPrefs during loadContent.
        for (int i = 0; i < packOfferFlag.Length; i++)
        {
            packOfferFlag[i] = 0;
        }

        for (int i = 0; i < packOffer.Length; i++)
        {
            packOffer[i] = false;
        }

        bildWindNames();

        flagUnapprovedPurchases = 0;

        // test 0 selects the release branch below, so purchases go to the real store and nothing
        // is erased.
        test = 0;
        useRemoteContent = true;
        useAll = false;
        loadFileModels = 0;
        standAloneRun = false;
        winFlag = 0;
        membersFlag = 0;
        enableReveiwPrompt = 1;
        payOption1 = 0;

        Application.targetFrameRate = 60;

        QualitySettings.vSyncCount = 1;
        showCtlValues = 0;
        showNoAdds = false;

        if (modelType == APP_ALL && appType == APP_FULL)
        {
        }

        if (test > 0)
        {
            useAll = false;
            deleteCache = false;
            testPurchase = 1;
            erasePurchases = 1;
            forceLoadParams = true;
            restorePurchasesFlag = true;
            demoMode = 0;
            flagUnapprovedPurchases = 0;
        }
        else
        {
            // set it to false for publishing to Android or iOS app stores (or any other external app store)
            deleteCache = false;
            testPurchase = 0; //must be 0 for market 
            erasePurchases = 0; //must be to 0 for market
            forceLoadParams = false;
            restorePurchasesFlag = true; //should be true for market
            demoMode = 0;
            flagUnapprovedPurchases = 0;
        }

        // The saved controller type, 0 when missing. In the editor, or when winFlag is above 0, an
        // unset type defaults to 2.
        controllerType = PlayerPrefs.GetFloat("controllerType", 0);

        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor || winFlag > 0)
        {
            if (controllerType == 0)
                controllerType = 2.0f;
        }

        if (winFlag > 0)
            assetName = "modelw.unity3d";

        // Members mode overrides the appID and list files chosen above. webAddress is computed
        // later, so the override reaches the URLs.
        if (membersFlag == 1)
        {
            appID = "members1";
            modelList = "V335modelsAbsoluteRC.txt";
            landscapeList = "V335landscapesAbsoluteRC.txt";
        }

        Debug.Log("Using modellist=" + modelList + " and landlist=" + landscapeList);

        groundLevel = -1.7f;
        controlMode = 2;
        controlModeBoat = 6;
        curSkill = 2;
        // Boat apps start with camera mode 5 and skill 3 instead of skill 2.
        if (modelType == APP_BOATS)
        {
            camMode = 5; //boats 
            curSkill = 3;
        }

        curLandobject = 0;

        ctx = this; //global reference
        // Recreates the GameContext returned by getGX on every Awake1.
        gx = new GameContext();

        camMode1 = "Fixed";
        camMode2 = "Fixed Zoom+";
        camMode3 = "Pilot View";
        camMode4 = "Follow";
        camMode5 = "Follow (Far)";
        camMode6 = "Follow (Close)";
        camMode7 = "Pilot View (FPV)";
        camMode8 = "Track Follow";

        // Keeps this object, and the shared state it holds, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        baseAddress = baseAddress1;

        try
        {
            string[] urlAtt = readWebFileLines("http://s3.amazonaws.com/zalsabex.mobile1/mobile/contentAndroidServerURL.txt");

            if (urlAtt != null)
            {
                string url2 = urlAtt[0].Trim();
                if (url2.StartsWith("http://"))
                {
                    baseAddress = url2;
                }
            }
        }
        catch (System.Exception e)
        {
        }


        // Per-app content folder, replaced by the shared appWebID folder under STORAGE_COMMON. For
        // example, base B with appWebID "common-v5" gives "B/common-v5".
        webAddress = baseAddress + "/" + appID;

        if (storageType == STORAGE_COMMON)
        {
            webAddress = baseAddress + "/" + appWebID;
        }

        Debug.Log("Build 927, using content URL: webAddress=" + webAddress);

        // Takes the first reachability reading and keeps a copy as internetConnectOld.
        checkInternet();
        internetConnectOld = internetConnect;

        if (modelType == APP_BOATS)
        {
            addURL = "market://details?id=com.wellafen.cvplane2";
            addText =
                "Please try our free flight simulator:\n\nAbsolute RC Simulator\n\nWind or rain outside, start flying now!";
        }
        else
        {
        }
    }

    /// <summary>
    /// Rebuilds both catalogs: local Resources items, with duplicates pruned from the store lists,
    /// then local and store items concatenated, numbered, unlocked for free or full apps, restored
    /// from PlayerPrefs, and reordered owned-first. It then registers billing, restores controller
    /// data and creates the LicenseManager. Any exception skips the rest, including setting
    /// loadingAllContentFinished.
    /// </summary>
    public void loadContent()
    {
        if (debugFlag)
            Debug.Log("loadAllContent start");

        try
        {
            PlayerPrefs.SetString("loadContent", DateTime.Now.ToString());
            PlayerPrefs.Save();

            // Reset before the enableContent calls below so only this run's app-granted items are
            // counted.
            startingContentCount = 0;

            //Unload all asset bundles			
            for (int i = 0; i < bundleList.Count; i++)
            {
                bundleList[i].Unload(true);
            }

            bundleList = new List<AssetBundle>();

            localModList = new List<GameItem>();
            localLanList = new List<GameItem>();

            string[] locModList = readResourceText("models/models");
            string[] locLandList = readResourceText("landscapes/landscapes");

            // Reading stops at the first line starting with "//" or the first blank line, so
            // entries after either are ignored. Each remaining name is a Resources folder, and
            // items whose required files are missing come back null and are skipped.
            for (int i = 0; i < locModList.Length; i++)
            {
                locModList[i] = locModList[i].Trim();

                if (locModList[i].StartsWith("//"))
                    break;

                if (locModList[i].Length == 0)
                    break;

                if (debugFlag)
                    Debug.Log("load mod resource " + locModList[i]);

                GameItem g = loadResource(locModList[i], 1);

                if (g != null)
                    localModList.Add(g);
            }

            for (int i = 0; i < locLandList.Length; i++)
            {
                locLandList[i] = locLandList[i].Trim();

                if (locLandList[i].StartsWith("//"))
                    break;

                if (locLandList[i].Length == 0)
                    break;

                if (debugFlag)
                    Debug.Log("load land resource " + locLandList[i]);

                GameItem g = loadResource(locLandList[i], 2);

                if (g != null)
                    localLanList.Add(g);
            }

            if (debugFlag)
                Debug.Log("all local content was loaded as purchased ******************");

            // Local items are zeroed, then enabled by index. Only indices 0 to 3 for models and 0
            // to 9 for landscapes become owned and count as app-granted. For example, with 6 local
            // models, models 4 and 5 stay at state 0 until bought.
            GameItem[] it = localModList.ToArray();

            if (it != null)
            {
                if (it.Length > 0)
                {
                    for (int i = 0; i < it.Length; i++)
                        it[i].state = 0;
                }
            }

            //MAIN ENTRY TO ACTIVATE IAP MODELS
            enableContent(it, 0);
            enableContent(it, 1);
            enableContent(it, 2);
            enableContent(it, 3);

            it = localLanList.ToArray();

            if (it != null)
            {
                if (it.Length > 0)
                {
                    for (int i = 0; i < it.Length; i++)
                        it[i].state = 0;
                }
            }

            //MAIN ENTRY TO ACTIVATE IAP LANDSCAPE
            enableContent(it, 0);
            enableContent(it, 1);
            enableContent(it, 2);
            enableContent(it, 3);
            enableContent(it, 4);
            enableContent(it, 5);
            enableContent(it, 6);
            enableContent(it, 7);
            enableContent(it, 8);
            enableContent(it, 9);

            if (storeModList != null)
                modelItems = storeModList.ToArray();

            modelItems = null;
            landItems = null;

            // Removes from each store list every entry whose product ID also exists locally, so
            // the local copy is the only one in the catalog.
            prune(localModList, storeModList);
            prune(localLanList, storeLanList);

            modelItems = localModList.ToArray();

            modelItems = storeModList.ToArray();

            if (erasePurchases == 1)
            {
                if (storeModList.Count > 0)
                    savePurchases(storeModList.ToArray());

                if (storeLanList.Count > 0)
                    savePurchases(storeLanList.ToArray());

                if (localModList.Count > 0)
                    savePurchases(localModList.ToArray());

                if (localLanList.Count > 0)
                    savePurchases(localLanList.ToArray());

                for (int i = 0; i < packOfferID.Length; i++)
                    PlayerPrefs.SetFloat(packOfferID[i], 0);

                PlayerPrefs.Save();
            }

            // Local items come first, then store items. The null middle list adds nothing.
            modelItems = buildGameItems(localModList, null, storeModList);
            landItems = buildGameItems(localLanList, null, storeLanList);

            // level is the 1-based position in the combined list.
            if (modelItems != null)
            {
                for (int i = 0; i < modelItems.Length; i++)
                {
                    modelItems[i].level = i + 1;
                }
            }

            if (landItems != null)
            {
                for (int i = 0; i < landItems.Length; i++)
                {
                    landItems[i].level = i + 1;
                }
            }

            //for error opon updating pre-v982 purchases array
            for (int i = 0; i < landItems.Length; i++)
            {
                // Marks every landscape as type 2 (landscape), whatever the loader set.
                landItems[i].type = 2; //1 - model,2-landscape
            }

            if (debugFlag)
                Debug.Log("loadOnlineContent: modelItems.Length = " + modelItems.Length);

            if (debugFlag)
                Debug.Log("loadOnlineContent: landItems.Length = " + landItems.Length);

            bool freeModels = false;

            if (enableFreeModels == 1f)
            {
                freeModels = true;
            }

            // Free unlocks are looked up by product ID. IDs not in the catalog are skipped because
            // getGameItem returns null and enableContent ignores null.
            if (freeModels == true)
            {
                if (modelType == APP_ALL)
                {                    
                    enableContent(getGameItem(modelItems, "com.wellafen.cvall.aquila"));
                    enableContent(getGameItem(modelItems, "heli.bell47"));
                    enableContent(getGameItem(modelItems, "drone.stormrace"));
                    enableContent(getGameItem(modelItems, "boat.easycat"));
                    enableContent(getGameItem(modelItems, "com.wellafen.cvall.lego"));
                }

                if (modelType == APP_PLANE)
                {
                    enableContent(getGameItem(modelItems, "com.wellafen.cvplane2.aquila"));
                    enableContent(getGameItem(modelItems, "heli.bell47"));
                    enableContent(getGameItem(modelItems, "drone.stormrace"));
                    enableContent(getGameItem(modelItems, "boat.easycat"));
                    enableContent(getGameItem(modelItems, "com.wellafen.cvplane2.lego"));
                }

                if (modelType == APP_HELI)
                {
                    Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
                    enableContent(getGameItem(modelItems, "com.wellafen.cvheli2.aquila"));
                    enableContent(getGameItem(modelItems, "heli.bell47"));
                    enableContent(getGameItem(modelItems, "drone.stormrace"));
                    enableContent(getGameItem(modelItems, "boat.easycat"));
                    enableContent(getGameItem(modelItems, "com.wellafen.cvheli2.lego"));
                }

                if (modelType == APP_BOATS)
                {
                    Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
                    enableContent(getGameItem(modelItems, "com.wellafen.cvplane2.aquila"));
                    enableContent(getGameItem(modelItems, "boat.bell47"));
                    enableContent(getGameItem(modelItems, "drone.stormrace"));
                    enableContent(getGameItem(modelItems, "boat.cat1"));
                    enableContent(getGameItem(modelItems, "com.wellafen.cvplane2.lego"));
                }
            }

            // Full (paid) builds unlock a fixed set of models and landscapes for their variant.
            if (appType == APP_FULL)
            {
                if (modelType == APP_PLANE)
                {
                    enableContent(getGameItem(modelItems, "plane.at6"));
                    enableContent(getGameItem(modelItems, "plane.p51"));
                    enableContent(getGameItem(modelItems, "plane.a10"));
                    enableContent(getGameItem(landItems, "plane.land.islandfliers"));
                    enableContent(getGameItem(landItems, "plane.land.tangamanga"));
                }

                if (modelType == APP_HELI)
                {
                    enableContent(getGameItem(modelItems, "heli.twister"));
                    enableContent(getGameItem(modelItems, "heli.ch46"));
                    enableContent(getGameItem(modelItems, "heli.trex450"));
                    enableContent(getGameItem(landItems, "heli.land.islandfliers"));
                    enableContent(getGameItem(landItems, "heli.land.tangamanga"));
                }
            }
 
            // Runs after the unlocks above, so the saved PlayerPrefs value decides each final
            // state. enableContent has just saved 1 for unlocked items, and remote owned items
            // become state 5 for download.
            loadPurchases(modelItems);
            loadPurchases(landItems);

            loadPackOffers();            

            // Billing queries product IDs rather than indices, so registering before reorder
            // changes nothing in what it asks for.
            if (!useAll)
                initInAppPurchases();

            if (!useAll)
                reorder(modelItems);

            if (!useAll)
                reorder(landItems);

            // Landscapes are renumbered after reorder. Models keep the levels assigned before
            // reorder.
            if (landItems != null)
            {
                for (int i = 0; i < landItems.Length; i++)
                {
                    landItems[i].level = i + 1;
                }
            }

            // useAll unlocks every item and sends each remote one to state 5 for download.
            if (useAll)
            {
                if (modelItems != null)
                {
                    for (int i = 0; i < modelItems.Length; i++)
                    {
                        enableContent(modelItems[i]);
                        if (modelItems[i].localContent == 0)
                            modelItems[i].state = 5;
                    }
                }

                if (landItems != null)
                {
                    for (int i = 0; i < landItems.Length; i++)
                    {
                        enableContent(landItems[i]);
                        if (landItems[i].localContent == 0)
                            landItems[i].state = 5;
                    }
                }
            }

            if (loadFileModels == 1)
            {
                loadDownloadedModels();
            }

            // Rebuilds controller channel data. A saved string under the ControlerData key
            // restores the calibration and sets controllerDataExist to 1.
            cd = new ControlerData();
            cd.initCtlChans();

            String str = PlayerPrefs.GetString(ctx.cd.getKey());

            if (!string.IsNullOrEmpty(str))
            {
                controllerDataExist = 1;
                cd.fromString(str);
            }

            if (winFlag > 0 && controllerDataExist == 1)
            {
                cd.ctlConnected = 1f;
            }

            ctx.lm = new LicenseManager(this);

            // Signals Awake3 that the catalogs are ready to use.
            loadingAllContentFinished = 1;
        }
        catch (System.Exception ex)
        {
            if (debugFlag)
                Debug.Log("loadOnlineContent: " + ex.StackTrace);

            if (debugFlag)
                Debug.Log(ex.StackTrace);
        }
    }

    /// <summary>
    /// A pack counts as bought only when its PlayerPrefs value is exactly 1. Otherwise it is
    /// offered again and its flag is cleared. When useAll is set, the arrays are left as they are.
    /// </summary>
    public void loadPackOffers()
    {
        if (useAll == true)
            return;

        for (int i = 0; i < packOfferID.Length; i++)
        {
            if (PlayerPrefs.GetFloat(packOfferID[i]) == 1.0f)
            {
                packOffer[i] = false;
                packOfferFlag[i] = 1;
            }
            else
            {
                packOffer[i] = true;
                packOfferFlag[i] = 0;
            }
        }
    }

    /// <summary>
    /// Returns true when the cached model or landscape list is missing or has a different line
    /// count from the web copy. It returns false when offline, when a web copy cannot be read, or
    /// when the counts match. Only counts are compared, so a list with edited lines but the same
    /// length returns false.
    /// </summary>
    public bool reloadContent()
    {
        string[] lines = null;
        string[] lines1 = null;

        if (ctx.internetConnect == false)
            return false;

        lines = readFileLines(Application.persistentDataPath, string.Empty, appID + "." + modelList);

        if (lines == null)
            return true;

        lines1 = readWebFileLines(webAddress + "/" + modelList);

        if (lines1 == null)
            return false;

        if (lines.Length != lines1.Length)
            return true;

        lines = readFileLines(Application.persistentDataPath, string.Empty, appID + "." + landscapeList);

        if (lines == null)
            return true;

        lines1 = readWebFileLines(webAddress + "/" + landscapeList);

        if (lines1 == null)
            return false;

        if (lines.Length != lines1.Length)
            return true;

        return false;
    }

    /// <summary>
    /// Stable partition: items with a nonzero state keep their order at the front and state-0 items
    /// follow. For example, states [0,1,5,0] become [1,5,0,0]. The array is rewritten in place, so
    /// existing references to it see the new order.
    /// </summary>
    public void reorder(GameItem[] gi)
    {
        GameItem[] git = new GameItem[gi.Length];
        int k = 0;

        for (int i = 0; i < gi.Length; i++)
        {
            if (gi[i].state != 0f)
            {
                git[k] = gi[i];
                k++;
            }
        }

        for (int i = 0; i < gi.Length; i++)
        {
            if (gi[i].state == 0f)
            {
                git[k] = gi[i];
                k++;
            }
        }

        for (int i = 0; i < gi.Length; i++)
            gi[i] = git[i];
    }

    /// <summary>
    /// Moves state-1 items forward by repeated swaps. Unlike reorder it does not keep the original
    /// relative order.
    /// </summary>
    public void reorder1(GameItem[] gi)
    {
        for (int i = 0; i < gi.Length; i++)
        {
            if (gi[i].state != 1.0f)
            {
                for (int j = i + 1; j < gi.Length; j++)
                {
                    if (gi[j].state == 1.0f)
                    {
                        GameItem item = gi[i];

                        gi[i] = gi[j];
                        gi[j] = item;
                    }
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Builds the UI. If CreateUI reports failure, ui is set to null. Only slot 0 of the three
        // menus is created, as the loading menu that OnGUI updates every frame.
        Debug.Log("Context Start method called");
        ui = new UIUtil();

        if (ui.CreateUI() > 0)
        {
            Debug.Log("Unable to init UI - state=" + ui.state);
            ui = null;
        }

        mn = new UIMenu[menuNum];

        mn[0] = new UIMenu(1, loadingMenu, null, null);

        Debug.Log("Context UI Created");
    }

    /// <summary>
    /// Builds a timestamped PNG path in a screenshots folder next to the Assets data path, for
    /// example ".../screenshots/screen_1920x1080_&lt;time&gt;.png".
    /// </summary>
    public static string ScreenShotName(int width, int height)
    {
        return string.Format("{0}/../screenshots/screen_{1}x{2}_{3}.png", Application.dataPath, width, height,
            DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    /// <summary>
    /// Captures the whole screen into a texture, encodes it as PNG and writes it to the
    /// ScreenShotName path. There is no yield, so calling it runs the capture at once and returns
    /// null.
    /// </summary>
    private IEnumerator UploadPNG()
    {
        takeHiResShot = false;

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        string fileName = ScreenShotName(width, height);
        FileUtils.WriteAllBytes(string.Empty, string.Empty, fileName, bytes);
        Debug.Log(string.Format("Took screenshot to: {0}", fileName));

        return null;
    }

    /// <summary>
    /// Creates a new Wind for preset i, using wfName[i] as the script name. wind is assigned before
    /// anything can throw, so even when loading fails Update1 sees it as non-null and does not call
    /// this again.
    /// </summary>
    public void loadWind(int i)
    {
        try
        {
            wind = new Wind(this);
            wind.windPath = "wind";
            wind.windScriptName = wfName[i];
            wind.loadFlag = 1f;
            wind.calcWind(Time.deltaTime);
        }
        catch (System.Exception e)
        {
        }
    }

    /// <summary>
    /// Every exception from Update1 is swallowed, so a throwing step only ends that frame's work
    /// early.
    /// </summary>
    void Update()
    {
        if (noStart == true)
            return;

        try
        {
            Update1();
        }
        catch (System.Exception e)
        {
        }
    }

    /// <summary>
    /// Per-frame driver. The first block is a startup counter: initState 0 starts the loader and
    /// becomes 1, and it waits while below 2. From 2 it advances one step per frame, and at 9
    /// Awake2 and Awake3 run before it reaches 10. For example, reaching 2 on frame N runs Awake2
    /// on frame N+7, and normal updates start on frame N+8.
    /// </summary>
    private void Update1()
    {
        if (addMan != null)
            addMan.Update(Time.deltaTime, -1f, false);

        if (initState < 10f)
        {
            if (initState == 0f)
            {
                initState = 1f;
                ThreadedLoad loader = new ThreadedLoad();
                loader.setContext(this, Application.persistentDataPath);
                loader.Start();
                return;
            }

            if (initState < 2f)
                return;

            if (initState == 9f)
            {
                Awake2();
                Awake3();
            }

            initState++;
            return;
        }

        // Pressing "k" saves a screenshot named with the screen size and a running index.
        if (Input.GetKeyDown("k"))
        {
            if (takeHiResShot == false)
            {
                takeHiResShot = true;
                int scale = 1;
                imgInd++;
                ScreenCapture.CaptureScreenshot("Screenshot" + Screen.width * scale + "x" + Screen.height * scale + "_" +
                                                imgInd + ".png", scale);
            }
        }
        else
        {
            takeHiResShot = false;
        }

        computeFPS();
        computeFPS1();

        if (wind == null)
        {
            if (debugFlag)
                Debug.Log("*********** start the wind system ***********");

            curWind = 0;
            loadWind(curWind);
        }
        else
        {
            wind.windDir = windDir;
            wind.windCoef = windCoef;
            wind.calcWind(Time.deltaTime);
        }

        // Counts owned items (state not 0 and not 3) across both catalogs. Pack unlocks done here
        // raise startingContentCount, so after the subtraction they are not counted as bought.
        totalPurchased = 0;

        if (modelItems != null)
        {
            for (int i = 0; i < modelItems.Length; i++)
            {
                if (modelItems[i].state != 0 && modelItems[i].state != 3)
                    totalPurchased++;

                // A bought pack unlocks each still-unowned model of its type on every frame. Index
                // 0 covers helicopters (mType 1) and index 1 planes (mType 2). Remote models go to
                // state 5 to download and local ones to state 1, so new catalog entries are
                // covered too.
                for (k = 0; k < packOfferFlag.Length; k++)
                {
                    if (packOfferFlag[k] == 1)
                    {
                        if (k == 0 && modelItems[i].mType == 1 && modelItems[i].state == 0)
                        {
                            enableContent(modelItems, modelItems[i].productIdentifier);

                            if (modelItems[i].localContent == 0)
                                modelItems[i].state = 5;

                            if (modelItems[i].localContent == 1)
                                modelItems[i].state = 1;
                        }

                        if (k == 1 && modelItems[i].mType == 2 && modelItems[i].state == 0)
                        {
                            enableContent(modelItems, modelItems[i].productIdentifier);

                            if (modelItems[i].localContent == 0)
                                modelItems[i].state = 5;

                            if (modelItems[i].localContent == 1)
                                modelItems[i].state = 1;
                        }
                    }
                }
            }
        }

        if (landItems != null)
        {
            for (int i = 0; i < landItems.Length; i++)
            {
                if (landItems[i].state != 0 && landItems[i].state != 3)
                    totalPurchased++;
            }
        }

        totalPurchased = totalPurchased - startingContentCount;

        if (totalPurchasedTest > 0)
            totalPurchased = totalPurchasedValue;

        // Starts one image load per item whose showState is 0. showState is set to 2 first, so the
        // next frame does not start a second coroutine for the same item.
        if (modelItems != null)
        {
            for (int i = 0; i < modelItems.Length; i++)
            {
                if (dStarted >= 1)
                    break;

                if (modelItems[i].showState == 0)
                {
                    modelItems[i].showState = 2;
                    StartCoroutine(modelItems[i].webDownloadOrLoadFile(webAddress, appID, "image.jpg", 1f));
                }
            }
        }

        if (landItems != null)
        {
            for (int i = 0; i < landItems.Length; i++)
            {
                if (dStarted >= 1)
                    break;

                if (landItems[i].showState == 0)
                {
                    landItems[i].showState = 2;

                    if (debugFlag)
                        Debug.Log("####### Download image for: " + landItems[i].productIdentifier);

                    StartCoroutine(landItems[i].webDownloadOrLoadFile(webAddress, appID, "image.jpg", 1f));
                }
            }
        }

        // Only items whose image is ready (showState 1) take part. State 5 becomes 8 when the
        // bundle is already on disk, or 2 with a web download started. State 9 becomes 10 and
        // loads from the web or a file. Each state changes before its coroutine starts, so a
        // download is never started twice.
        if (modelItems != null)
        {
            for (int i = 0; i < modelItems.Length; i++)
            {
                if (dStarted >= 1)
                    break;

                if (modelItems[i].showState == 1)
                {
                    if (modelItems[i].state == 5)
                    {
                        if (modelItems[i].fileExist(appID, assetName))
                        {
                            modelItems[i].state = 8;
                        }
                        else
                        {
                            modelItems[i].state = 2;

                            if (debugFlag)
                                Debug.Log("####### Download content for: " + modelItems[i].productIdentifier);

                            StartCoroutine(modelItems[i].webDownload(webAddress, appID, assetName, 2f));
                        }
                    }

                    if (modelItems[i].state == 9)
                    {
                        modelItems[i].state = 10;

                        if (debugFlag)
                            Debug.Log("####### Download content for: " + modelItems[i].productIdentifier);

                        StartCoroutine(modelItems[i].webDownloadOrLoadFile(webAddress, appID, assetName, 2f));
                    }
                }
            }
        }

        if (landItems != null)
        {
            for (int i = 0; i < landItems.Length; i++)
            {
                if (dStarted >= 1)
                    break;

                if (landItems[i].showState == 1)
                {
                    if (landItems[i].state == 5)
                    {
                        if (landItems[i].fileExist(appID, assetName))
                        {
                            landItems[i].state = 8;
                        }
                        else
                        {
                            landItems[i].state = 2;

                            if (debugFlag)
                                Debug.Log("####### Download content for: " + landItems[i].productIdentifier);

                            StartCoroutine(landItems[i].webDownload(webAddress, appID, assetName, 2f));
                        }
                    }

                    if (landItems[i].state == 9)
                    {
                        landItems[i].state = 10;

                        if (debugFlag)
                            Debug.Log("####### Download content for: " + landItems[i].productIdentifier);

                        StartCoroutine(landItems[i].webDownloadOrLoadFile(webAddress, appID, assetName, 2f));
                    }
                }
            }
        }

        // One-time pass, closed by setting productDataReceived to 2. It waits for both the
        // catalogs and the store product list before copying the store metadata.
        if (flagUnapprovedPurchases == 1 && loadingAllContentFinished == 1 && productDataReceived == 1)
        {
            productDataReceived = 2;

            for (int i = 0; i < modelItems.Length; i++)
                checkAndDisable(modelItems[i]);

            for (int i = 0; i < landItems.Length; i++)
                checkAndDisable(landItems[i]);
        }

        if (ctx.demoMode > 0)
            demoControls();

        // Runs the license check on both catalogs every frame after startup.
        lm.licenseTest(modelItems, landItems, Time.deltaTime);
    }

    /// <summary>
    /// Demo mode moves the model by hand with physics off. Axis 2 past ±0.8 raises or lowers it, or
    /// moves it along its horizontal direction from the origin. Axis 1 past +0.8 orbits it around
    /// the origin, and past -0.8 spins it in place. The other pitch and roll values become tilt.
    /// </summary>
    private void demoControls()
    {
        if (modelObject == null)
            return;

        if (ctx.ctl == null)
            return;

        body = modelObject.GetComponent<Rigidbody>();
        body.isKinematic = true;

        Vector3 pos = body.transform.position;
        float axis = ctx.ctl.getAxis(2);

        if (axis > 0.8f)
        {
            pos.y = pos.y + ctx.ctl.getAxis(4) * Time.deltaTime * 1f;
            body.transform.position = pos;
        }

        if (axis < -0.8f)
        {
            Vector3 dir = pos;
            dir.y = 0;
            dir.Normalize();
            pos += dir * ctx.ctl.getAxis(4) * Time.deltaTime * 2f;
            body.transform.position = pos;
        }

        axis = ctx.ctl.getAxis(1);

        if (axis > 0.8f)
            body.transform.RotateAround(Vector3.zero, Vector3.up, ctx.ctl.getAxis(4));

        int pitchAxis = 1;
        int rollAxis = 2;
        int yawAxis = 4;

        if (ctx.mType == M_BOAT)
        {
            pitchAxis = 2;
            rollAxis = 1;
            yawAxis = 4;
        }

        float rate = 0.5f;

        if (axis < -0.8f)
            body.transform.Rotate(new Vector3(0, ctx.ctl.getAxis(yawAxis), 0));

        // Pitch input is shaped into a continuous tilt. Values within ±0.1 are zero, values past
        // ±0.8 are zero because those ranges serve as mode switches, and the remainder is shifted
        // by 0.1. For example, 0.5 becomes 0.4, which tilts 0.2 degrees per frame at rate 0.5.
        axis = ctx.ctl.getAxis(pitchAxis);

        if (axis < 0.1f && axis > -0.1f)
            axis = 0;

        if (axis > 0.8f || axis < -0.8f)
            axis = 0;

        if (axis > 0.1f)
            axis -= 0.1f;

        if (axis < -0.1f)
            axis += 0.1f;

        if (ctx.mType == M_HELI)
            axis = -axis;

        body.transform.Rotate(new Vector3(axis * rate, 0, 0));

        axis = ctx.ctl.getAxis(rollAxis);

        if (axis < 0.1f && axis > -0.1f)
            axis = 0;

        if (axis > 0.8f || axis < -0.8f)
            axis = 0;

        if (axis > 0.1f)
            axis -= 0.1f;

        if (axis < -0.1f)
            axis += 0.1f;

        if (ctx.mType == M_HELI)
            axis = -axis;

        if (ctx.mType == M_BOAT)
            axis = -axis;

        body.transform.Rotate(new Vector3(0, 0, axis * rate));
    }

    /// <summary>
    /// Copies the store's title, description and formatted price onto the item with the same
    /// product ID. Items stay enabled. It does nothing without a store list.
    /// </summary>
    private void checkAndDisable(GameItem to)
    {
        if (to == null)
            return;

        if (saleItemsList == null)
            return;

        if (saleItemsList.Count == 0)
            return;

        foreach (GameItem gi in saleItemsList)
        {
            if (to.productIdentifier == gi.productIdentifier)
            {
                to.title = gi.title;
                to.description = gi.description;
                to.formattedPrice = gi.formattedPrice;
            }
        }
    }

    public static void setContext(Context c)
    {
        ctx = c;
    }

    /// <summary>
    /// When no instance exists and noStart is false, it loads the start scene but still returns the
    /// current null for this call, so callers must handle null.
    /// </summary>
    public static Context getContext()
    {
        if (noStart == false && ctx == null)
            Application.LoadLevel(LEVEL_START);

        return ctx;
    }

    public static bool isCreated()
    {
        if (ctx == null)
            return false;

        return true;
    }

    /// <summary>
    /// Returns the item's prefab. The index is not range-checked.
    /// </summary>
    public GameObject getModel(int i)
    {
        if (debugFlag)
            Debug.Log("getModel param=" + i);

        return modelItems[i].gobj;
    }

    public GameItem getModelGameItem(int i)
    {
        return modelItems[i];
    }

    /// <summary>
    /// Null-safe only for a missing catalog. An out-of-range index still throws.
    /// </summary>
    public GameItem getLandGameItem(int i)
    {
        if (landItems == null)
            return null;

        return landItems[i];
    }

    public GameObject getModelC(int i)
    {
        if (debugFlag)
            Debug.Log("getModelC param=" + i);

        return modelItems[i].gobj1;
    }

    public GameObject getLandscape(int i)
    {
        if (debugFlag)
            Debug.Log("getLandscape param=" + i + " " + landItems[i].productIdentifier);

        return landItems[i].gobj;
    }

    /// <summary>
    /// Maps indices 0 to 2 to the three inspector landscape objects. Any other index gives null,
    /// which instantiateLandscape treats as nothing to spawn.
    /// </summary>
    public GameObject getLandscapeObject(int i)
    {
        if (i == 0)
            return landscapeObject1;

        if (i == 1)
            return landscapeObject2;

        if (i == 2)
            return landscapeObject3;

        return null;
    }

    void OnPauseGame()
    {
        paused = true;
    }

    void OnResumeGame()
    {
        paused = false;
    }

    /// <summary>
    /// First line of a remote text file, or null when it cannot be read or an exception occurs.
    /// </summary>
    public string getWebText(string url)
    {
        try
        {
            string[] lines = readWebFileLines(url);

            if (lines == null)
                return null;

            return lines[0];
        }
        catch (System.Exception e)
        {
        }

        return null;
    }

    /// <summary>
    /// Renames the prefab, mutes its AudioSource (the prefab must have one) and keeps it as model2.
    /// Items with no prefab are ignored.
    /// </summary>
    public void initObj(GameItem item)
    {
        if (item.gobj == null)
            return;

        item.gobj.name = "ModelObject";
        item.gobj.gameObject.GetComponent<AudioSource>().mute = true;
        model2 = item.gobj;
    }

    /// <summary>
    /// Picks the ad link and text file names for the current variant, fetches one line from each
    /// and keeps the defaults for any that fail.
    /// </summary>
    public void loadAddData()
    {
        string urlFile = string.Empty;
        string textFile = string.Empty;

        urlFile = "/mobileAddURL.txt";
        textFile = "/mobileAddText.txt";

        if (appType == APP_IAP)
        {
            if (modelType == APP_HELI)
            {
                urlFile = "/mobileAddURL4.txt";
                textFile = "/mobileAddText4.txt";
            }

            if (modelType == APP_PLANE)
            {
                urlFile = "/mobileAddURL3.txt";
                textFile = "/mobileAddText3.txt";
            }

            if (modelType == APP_ALL)
            {
                urlFile = "/mobileAddURL.txt";
                textFile = "/mobileAddText.txt";
            }

            if (modelType == APP_BOATS)
            {
                urlFile = "/mobileAddURL3.txt";
                textFile = "/mobileAddText3.txt";
            }
        }

        if (appType == APP_FULL)
        {
            urlFile = "/mobileAddURL.txt";
            textFile = "/mobileAddText.txt";
        }

        string url = getWebText(serverURL + urlFile);
        string text = getWebText(serverURL + textFile);

        if (url != null)
            addURL = url;

        if (text != null)
            addText = text;
    }

    /// <summary>
    /// Instantiates a downloaded bundle's main asset at a fixed pose, adds ModelContext and Shadow,
    /// and mutes its sound. The main asset must contain an AudioSource.
    /// </summary>
    private void createObject(WWW download)
    {
        AssetBundle bundle = download.assetBundle;
        Quaternion q = Quaternion.EulerAngles(0f, 30f, 0f);
        Vector3 v = new Vector3(4f, 0f, -1f);

        GameObject go = (GameObject) Instantiate(bundle.mainAsset, v, q);
        go.AddComponent<ModelContext>();
        go.AddComponent<Shadow>();
        go.name = "ModelObject";
        go.gameObject.GetComponent<AudioSource>().mute = true;
    }

    /// <summary>
    /// Adds each frame's instant rate (timeScale divided by deltaTime) and reports the average when
    /// the window runs out. For example, 3 seconds at a steady 30 frames per second add 30 about 90
    /// times, giving 2700/90 = 30. The first call starts a window right away, and the frames guard
    /// prevents division by zero.
    /// </summary>
    private void computeFPS()
    {
        if (timeleft <= 0f)
        {
            if (frames != 0)
                fps = accum / frames;

            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }

        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        frames++;
    }

    private void computeFPS1()
    {
        if (timeleft1 <= 0f)
        {
            if (frames1 != 0)
                fps1 = accum1 / frames1;

            timeleft1 = updateInterval1;
            accum1 = 0f;
            frames1 = 0;
        }

        timeleft1 -= Time.deltaTime;
        accum1 += Time.timeScale / Time.deltaTime;
        frames1++;
    }

    /// <summary>
    /// Alternative visibility filter. Models (type 1) pass whenever showState is 1. Landscapes are
    /// filtered by the current mType: planes skip helicopter-only landscapes, boats need the
    /// boat-track lType, and other types skip boat tracks.
    /// </summary>
    public static bool showItem111(GameItem[] gItems, int i, int type, int modelType)
    {
        if (gItems[i].showState != 1)
            return false;

        if (gItems[i].type == 1)
            return true;

        if (ctx.mType == M_PLANE && gItems[i].landPlaneFlag == 0 && gItems[i].landHeliFlag == 1)
            return false;

        if (ctx.mType == M_BOAT && gItems[i].lType != L_BOATS_TRACK)
            return false;

        if (ctx.mType != M_BOAT && gItems[i].lType == L_BOATS_TRACK)
            return false;

        return true;
    }

    /// <summary>
    /// Makes the current landscape fit the current model and records the landscape class in
    /// PurchaseMenu.landTypeStart, where class 1 means plane-capable and 2 means helicopter-only. A
    /// helicopter model keeps a helicopter-only landscape as class 2. Otherwise planes map to class
    /// 1, and the current landscape is kept if it passes or replaced by the first match. For
    /// example, a helicopter on a mixed landscape fails class 2, passes class 1 and stays.
    /// </summary>
    public void getProperLandscape()
    {
        if (showAllItems)
            return;

        GameItem gi = ctx.getModelGameItem(ctx.curModel);
        int landType = gi.mType;

        if (landType == 1 && showItem(landItems, ctx.curLandscape, 1, 2))
        {
            landType = 2;
            PurchaseMenu.landTypeStart = landType;
            Debug.Log("getProperLandscape0 PurchaseMenu.modelType=" + landType);
            return;
        }

        if (landType == 2)
            landType = 1;

        if (showItem(landItems, ctx.curLandscape, 1, landType))
        {
            PurchaseMenu.landTypeStart = landType;
            return;
        }

        ctx.curLandscape = getNext(landItems, -1, 1, landType);
        PurchaseMenu.landTypeStart = landType;
        Debug.Log("getProperLandscape2 PurchaseMenu.modelType=" + landType);
    }

    /// <summary>
    /// Derives the model class from the current landscape's flags. Later checks win, so a car flag
    /// beats a boat flag, and a mixed landscape gives 2. Helicopter-only, boat and car landscapes
    /// need an exact model type. A mixed landscape accepts a helicopter or a plane and otherwise
    /// falls back to the first plane. PurchaseMenu.modelTypeStart is set only when the model
    /// changes.
    /// </summary>
    public void getProperModel()
    {
        if (showAllItems)
            return;

        int mt = 1;
        GameItem gi = ctx.getLandGameItem(ctx.curLandscape);

        if (gi.landBoatFlag == 0)
            mt = 2;

        if (gi.landHeliFlag == 1 && gi.landPlaneFlag == 0 && gi.landBoatFlag == 0)
            mt = 1;

        if (gi.landBoatFlag == 1)
            mt = 3;

        if (gi.landCarFlag == 1)
            mt = 4;

        Debug.Log("getProperModel modelType=" + mt);

        if (mt == 1 || mt == 3 || mt == 4)
        {
            if (showItem(modelItems, ctx.curModel, 0, mt))
                return;

            ctx.curModel = getNext(modelItems, -1, 0, mt);
            PurchaseMenu.modelTypeStart = mt;
            return;
        }

        if (showItem(modelItems, ctx.curModel, 0, 1))
            return;

        if (showItem(modelItems, ctx.curModel, 0, 2))
            return;

        mt = 2;
        ctx.curModel = getNext(modelItems, -1, 0, mt);
        PurchaseMenu.modelTypeStart = mt;
    }

    /// <summary>
    /// Central visibility test. Hidden items (showState not 1) always fail, even with showAllItems.
    /// type 0 compares a model's mType with modelType. type 1 filters landscapes: 1 keeps
    /// plane-capable ones without boat or car flags, 2 keeps helicopter-only ones, 3 needs the boat
    /// flag and 4 needs the car flag. Other type values only check showState.
    /// </summary>
    public static bool showItem(GameItem[] gItems, int i, int type, int modelType)
    {
        if (gItems[i].showState != 1)
            return false;

        if (showAllItems)
            return true;

        if (type == 0 && gItems[i].mType != modelType)
            return false;

        if (type == 1)
        {
            if (modelType == 1)
            {
                if (gItems[i].landBoatFlag == 1)
                    return false;

                if (gItems[i].landCarFlag == 1)
                    return false;

                if (gItems[i].landHeliFlag == 1 && gItems[i].landPlaneFlag == 0)
                    return false;
            }

            if (modelType == 2)
            {
                if (gItems[i].landPlaneFlag == 1)
                    return false;

                if (gItems[i].landBoatFlag == 1)
                    return false;

                if (gItems[i].landCarFlag == 1)
                    return false;

                if (gItems[i].landHeliFlag != 1)
                    return false;
            }

            if (modelType == 3 && gItems[i].landBoatFlag != 1)
                return false;

            if (modelType == 4 && gItems[i].landCarFlag != 1)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Steps backwards with wraparound to the previous visible item. For example, with 5 items,
    /// curInd 0 is tried as 4 first. When nothing passes after more than Length extra steps it
    /// returns 0, which may itself not be visible.
    /// </summary>
    public static int getPrev(GameItem[] gItems, int curInd, int type, int modelType)
    {
        int count = 0;

        curInd--;

        if (curInd <= -1)
            curInd = gItems.Length - 1;

        while (!showItem(gItems, curInd, type, modelType))
        {
            curInd--;

            if (curInd <= -1)
                curInd = gItems.Length - 1;

            if (showItem(gItems, curInd, type, modelType))
                break;

            count++;

            if (count > gItems.Length)
            {
                curInd = 0;
                break;
            }
        }

        return curInd;
    }

    /// <summary>
    /// Forward version of getPrev. Passing -1 checks index 0 first, which is how other methods find
    /// the first matching item. It also falls back to 0 when no item passes.
    /// </summary>
    public static int getNext(GameItem[] gItems, int curInd, int type, int modelType)
    {
        int count = 0;

        curInd++;

        if (curInd >= gItems.Length)
            curInd = 0;

        while (!showItem(gItems, curInd, type, modelType))
        {
            curInd++;

            if (curInd >= gItems.Length)
                curInd = 0;

            if (showItem(gItems, curInd, type, modelType))
                break;

            count++;

            if (count > gItems.Length)
            {
                curInd = 0;
                break;
            }
        }

        return curInd;
    }

    void loadingMenu(UIMenu uim)
    {
        uim.goList.Add(ui.CreateText(0.3f, 0.45f, 0.4f, 0.1f, null, "Still loading..."));
    }

    /// <summary>
    /// The loading menu refreshes before the noStart check. While initState is 5 to 8 the loading
    /// flag is set, the camera stops clearing the screen, and GUI is scaled from the 2048x1536
    /// design canvas. For example, a 1024x768 screen uses a scale of 0.5 on both axes.
    /// </summary>
    void OnGUI()
    {
        mn[0].update(loadingScreenFlag);

        if (noStart == true)
            return;

        loadingScreenFlag = 0;

        if (initState > 4f && initState < 9f)
        {
            loadingScreenFlag = 1;

            if (camObject == null)
                camObject = GameObject.Find("Camera");

            if (camObject != null)
                cam = camObject.GetComponent<Camera>();

            if (cam != null)
                cam.clearFlags = CameraClearFlags.Nothing;

            GUI.matrix = UnityEngine.Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
                new Vector3(Screen.width / getDesignWidth(), Screen.height / getDesignHeight(), 1));
            updateResolution();
            setGUIStyle();
        }
    }

    public void updateResolution()
    {
        resRefres = false;
        if (wscr != Screen.width)
        {
            wscr = Screen.width;
            resRefres = true;
        }

        if (hscr != Screen.height)
        {
            hscr = Screen.height;
            resRefres = true;
        }
    }

    /// <summary>
    /// Clamps a fraction to 0..1 and converts it to design-canvas pixels. For example, 0.25 gives
    /// 512 for width and 384 for height.
    /// </summary>
    private float getX(float f)
    {
        if (f < 0)
            f = 0;

        if (f > 1)
            f = 1;

        return getDesignWidth() * f;
    }

    private float getY(float f)
    {
        if (f < 0)
            f = 0;

        if (f > 1)
            f = 1;

        return getDesignHeight() * f;
    }

    public void initWindowsPurchases()
    {
    }

    /// <summary>
    /// Sets up billing and asks the store about ownership. Handlers are registered and the variant
    /// key is passed to init. The query lists every model and landscape whose state is not 1, plus
    /// all pack IDs. For example, model states [1,0,5] and landscape states [1,1] give 2 + 0 + 2
    /// IDs. Replies arrive in queryInventorySucceededEvent. Members mode stops before any billing
    /// setup.
    /// </summary>
    public void initInAppPurchases()
    {
        htGameItems = new Hashtable();

        try
        {
            if (ctx.membersFlag == 1)
            {
                return;
            }

            initWindowsPurchases();

            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

            // the key from Google Play Developer Console
            string key = "GOOGLE_PLAY_LICENSE_KEY";

            if (appType == APP_IAP)
            {
                if (modelType == APP_PLANE)
                    key = keyPlaneFree;

                if (modelType == APP_HELI)
                    key = keyHeliFree;

                if (modelType == APP_ALL)
                    key = keyAllFree;

                if (modelType == APP_BOATS)
                    key = keyBoatFree;
            }

            if (appType == APP_FULL)
            {
                if (modelType == APP_PLANE)
                    key = keyPlanePaid;

                if (modelType == APP_HELI)
                    key = keyHeliPaid;
            }

            GoogleIAB.init(key);

            if (debugFlag)
                Debug.Log("########################################### @@@@@@@@@@@ init iapp purchase");

            int nm = 0;
            int nl = 0;

            for (int i = 0; i < modelItems.Length; i++)
            {
                if (modelItems[i].state != 1)
                    nm++;
            }

            for (int i = 0; i < landItems.Length; i++)
            {
                if (landItems[i].state != 1)
                    nl++;
            }

            int[] modIds = null;
            int[] lanIds = null;

            if (nm > 0)
                modIds = new int[nm];

            if (nl > 0)
                lanIds = new int[nl];

            int k = 0;

            if (nm > 0)
            {
                for (int i = 0; i < modelItems.Length; i++)
                {
                    if (modelItems[i].state != 1)
                    {
                        modIds[k] = i;
                        k++;
                    }
                }
            }

            k = 0;

            if (nl > 0)
            {
                for (int i = 0; i < landItems.Length; i++)
                {
                    if (landItems[i].state != 1)
                    {
                        lanIds[k] = i;
                        k++;
                    }
                }
            }

            int pl = packOfferID.Length;

            string[] prodIds = new string[nm + nl + pl];

            if (nm > 0)
            {
                for (int i = 0; i < nm; i++)
                    prodIds[i] = modelItems[modIds[i]].productIdentifier;
            }

            if (nl > 0)
            {
                for (int i = nm; i < nm + nl; i++)
                    prodIds[i] = landItems[lanIds[i - nm]].productIdentifier;
            }

            if (pl > 0)
            {
                for (int i = nm + nl; i < nm + nl + pl; i++)
                    prodIds[i] = packOfferID[i - nm - nl];
            }

            for (int i = 0; i < prodIds.Length; i++)
            {
                if (debugFlag)
                    Debug.Log("*** req product data for prod " + prodIds[i]);
            }

            GoogleIAB.queryInventory(prodIds);
        }
        catch (System.Exception e)
        {
            if (debugFlag)
                Debug.Log("initAppPurchases: exception " + e.Message);
        }
    }

    /// <summary>
    /// Builds the folder name "Model&lt;i&gt;/" or "Landscape&lt;i&gt;/" for type 1 or 2 and loads
    /// it. Any other type returns null.
    /// </summary>
    public GameItem loadResource(int i, int type)
    {
        string name = "none";

        if (type == 1)
            name = "Model" + i + "/";
        else if (type == 2)
            name = "Landscape" + i + "/";
        else
        {
            if (debugFlag)
                Debug.Log("loadResource for " + name + " type=" + type + " - invalid type");

            return null;
        }

        return loadResource(name, type);
    }

    /// <summary>
    /// Builds a GameItem from a Resources folder. desc needs at least 3 lines (title, description,
    /// price), and productId, image and params are also required. A missing prefab rejects models
    /// only, and a missing crashed prefab reuses the normal one. The params are also written to
    /// persistent data as "&lt;appID&gt;.&lt;productId&gt;.params.txt". Local items start owned and
    /// visible.
    /// </summary>
    public GameItem loadResource(string name, int type)
    {
        try
        {
            GameItem gi = new GameItem();

            // Splits "models/Foo" into the parent path "models/" and the folder name "Foo". The
            // path with a slash appended then prefixes every resource name below.
            int last1 = name.LastIndexOf("/");

            if (last1 >= 0)
            {
                gi.appDataPath = name.Substring(0, last1 + 1);
                gi.modelDirName = name.Substring(last1 + 1);
            }

            gi.path = name;
            name = name + "/";

            if (resourceTable == null)
                resourceTable = new Hashtable();

            if (debugFlag)
                Debug.Log("loadResource for " + name + "desc");

            string[] lines = readResourceText(name + "desc");

            if (lines == null)
            {
                if (debugFlag)
                    Debug.Log("111 loadResource for " + name + " desc missing");

                return null;
            }

            if (debugFlag)
                Debug.Log("loaded");

            if (lines.Length < 3)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " desc less than 3 lines");

                return null;
            }

            string[] pl = readResourceText(name + "productId");

            if (pl == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " productId missing");

                return null;
            }

            gi.productIdentifier = pl[0];
            gi.title = lines[0];
            gi.description = lines[1];
            gi.formattedPrice = lines[2];
            gi.state = 1f;
            gi.showState = 1f;
            gi.localContent = 1f;
            gi.texture = readResourceImage(name + "image");
            if (gi.texture == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " image missing");

                return null;
            }

            gi.type = type;
            gi.gobj = (GameObject) Resources.Load(name + "Prefab");

            if (gi.gobj == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " prefab missing");

                if (type == 1)
                    return null;
            }

            gi.gobj1 = (GameObject) Resources.Load(name + "PrefabCrashed");

            if (gi.gobj1 == null)
                gi.gobj1 = gi.gobj;

            gi.skyMat = readResourceMaterial(name + "SkyMat");

            if (gi.skyMat == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " image missing");
            }

            gi.cubeMap = (Cubemap) Resources.Load(name + "CubeMap");

            gi.paramLines = readResourceText(name + "params");

            if (gi.paramLines == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " params missing");

                return null;
            }

            FileUtils.WriteAllLines(Application.persistentDataPath, string.Empty, appID + "." + gi.productIdentifier + ".params.txt", gi.paramLines);

            gi.loadParams();

            gi.paramLines1 = getSecondParamLines(0, gi);
            
            gi.intObjBase = (GameObject)Resources.Load(name + "ObjectsBase");

            if (gi.intObjBase == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " ObjectBase not found");
            }

            gi.intObjAir = (GameObject)Resources.Load(name + "ObjectsAir");

            if (gi.intObjAir == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " ObjectAir not found");
            }

            gi.intObjWater = (GameObject)Resources.Load(name + "ObjectsWater");

            if (gi.intObjWater == null)
            {
                if (debugFlag)
                    Debug.Log("loadResource for " + name + " ObjectWater not found");
            }

            // Hashtable.Add throws on a duplicate key. A second item with the same product ID is
            // only logged and still returned, while the table keeps the first folder.
            try
            {
                resourceTable.Add(gi.productIdentifier, name);
            }
            catch (Exception e)
            {
                Debug.Log("************* duplicate product id " + gi.productIdentifier + " for name " + name);
            }

            return gi;
        }
        catch (Exception e)
        {
            Debug.Log("**************loadResource exception for " + name + " type=" + type);
            return null;
        }
    }

    /// <summary>
    /// Uses the global deleteCache as the cache policy.
    /// </summary>
    public string[] getFile(string apath, string url, string appID, string prodId, string prodLoc, string listname)
    {
        return getFile(apath, url, appID, prodId, prodLoc, listname, ctx.deleteCache);
    }

    /// <summary>
    /// Fetches one text file for a product, with caching. prodId is appended to the cache prefix
    /// and prodLoc to the URL, and empty strings count as null. For example, appID "a", prodId "x",
    /// prodLoc "P/X" and "desc.txt" fetch "&lt;url&gt;/P/X/desc.txt" and cache "a.x.desc.txt".
    /// delcache true tries the web first and falls back to the cache; false tries the cache first
    /// and writes what the web returns.
    /// </summary>
    public string[] getFile(string apath, string url, string appID, string prodId, string prodLoc, string listname, bool delcache)
    {
        if (debugFlag)
            Debug.Log("getFile: " + url + " appID=" + appID + " prodId=" + prodId + " prodLoc=" + prodLoc + " name=" + listname + " cache=" + delcache);

        string s1 = string.Empty;
        string s2 = string.Empty;

        if (prodId != null)
        {
            if (prodId.Length == 0)
                prodId = null;
        }

        if (prodLoc != null)
        {
            if (prodLoc.Length == 0)
                prodLoc = null;
        }

        if (prodId != null)
        {
            s1 = "." + prodId;
        }

        if (prodLoc != null)
        {
            s2 = "/" + prodLoc;
        }

        appID = appID + s1;
        url = url + s2;

        string[] nameLinesS = null;

        try
        {
            if (delcache)
            {
                nameLinesS = readWebFileLines(url + "/" + listname);

                if (nameLinesS == null)
                {
                    nameLinesS = readFileLines(apath, string.Empty, appID + "." + listname);
                }
                else
                {
                    FileUtils.WriteAllLines(apath, string.Empty, appID + "." + listname, nameLinesS);
                }
            }
            else
            {
                nameLinesS = readFileLines(apath, string.Empty, appID + "." + listname);

                if (nameLinesS == null)
                {
                    nameLinesS = readWebFileLines(url + "/" + listname);
                    FileUtils.WriteAllLines(apath, string.Empty, appID + "." + listname, nameLinesS);
                }
            }

            if (nameLinesS == null)
            {
                if (debugFlag)
                    Debug.Log("getFile: " + url + "/" + listname + " is NULL");
            }

            if (nameLinesS != null)
            {
                if (debugFlag)
                    Debug.Log("getFile: " + url + "/" + listname + " #lines=" + nameLinesS.Length);
            }

            return nameLinesS;
        }
        catch (Exception e)
        {
            if (debugFlag)
                Debug.Log("getFile exeption=" + e.Message);

            if (debugFlag)
                Debug.Log("file " + url + "/" + listname);

            return null;
        }
    }

    /// <summary>
    /// Maps location to product ID from a "id location" list, skipping lines without exactly two
    /// tokens. Hashtable.Add throws on a repeated location, and the catch then drops the remaining
    /// lines.
    /// </summary>
    private Hashtable readNetItems(Hashtable ht, string url, string appID, string listname)
    {
        try
        {
            string[] nameLinesS = null;
            string sPath = Application.persistentDataPath + "/" + appID;

            nameLinesS = getFile(apath, url, appID, null, null, listname, true);

            if (nameLinesS != null)
            {
                for (int i = 0; i < nameLinesS.Length; i++)
                {
                    if (debugFlag)
                        Debug.Log("readGameItems: content name=" + nameLinesS[i]);

                    string[] nameLinesS1 = null;
                    string prodId = null;
                    string prodLoc = null;

                    string[] nameLinesS2 = geTwoEntries(nameLinesS[i]);

                    if (nameLinesS2 == null)
                        continue;

                    prodId = nameLinesS2[0];
                    prodLoc = nameLinesS2[1];

                    if (debugFlag)
                        Debug.Log("readGameItems: prodId=" + prodId + " prodLoc=" + prodLoc);

                    ht.Add(prodLoc, prodId);
                }
            }
        }
        catch (Exception e)
        {
        }

        return ht;
    }

    /// <summary>
    /// Reads a catalog list whose lines are "id location", or one token used as both. Each entry's
    /// desc.txt must have at least 3 lines or the entry is skipped. mType comes from the folder
    /// names in the location, and "Landscapes" marks a landscape for helicopters and planes. For
    /// example, "p.x ModelPlanes/X" gives mType 2. Any exception returns null for the whole list.
    /// </summary>
    private List<GameItem> readGameItems(string apath, string url, string appID, string listname)
    {
        try
        {
            List<GameItem> list = new List<GameItem>();
            string[] nameLinesS = null;
            string sPath = apath + "/" + appID;

            nameLinesS = getFile(apath, url, appID, null, null, listname, true);

            if (nameLinesS != null)
            {
                if (debugFlag)
                    Debug.Log("readGameItems: length=" + nameLinesS.Length + " url=" + url);
            }

            if (nameLinesS == null)
            {
                if (debugFlag)
                    Debug.Log("readGameItems: length=0 url=" + url);
            }

            if (nameLinesS != null)
            {
                for (int i = 0; i < nameLinesS.Length; i++)
                {
                    if (debugFlag)
                        Debug.Log("readGameItems: content name=" + nameLinesS[i]);

                    string[] nameLinesS1 = null;
                    string prodId = null;
                    string prodLoc = null;

                    string[] nameLinesS2 = geTwoEntries(nameLinesS[i]);

                    if (nameLinesS2 == null)
                    {
                        if (debugFlag)
                            Debug.Log("readGameItems: prodId=prodLoc=" + nameLinesS[i]);

                        prodId = nameLinesS[i];
                        prodLoc = nameLinesS[i];
                    }
                    else
                    {
                        prodId = nameLinesS2[0];
                        prodLoc = nameLinesS2[1];

                        if (debugFlag)
                            Debug.Log("readGameItems: prodId=" + prodId + " prodLoc=" + prodLoc);
                    }

                    if (ctx.storageType == STORAGE_COMMON && prodLoc == null)
                    {
                        if (debugFlag)
                            Debug.Log("readGameItems: Context.STORAGE_COMMON - content location missing for name=" +
                                      nameLinesS[i]);
                    }

                    nameLinesS1 = getFile(apath, url, appID, prodId, prodLoc, "desc.txt", ctx.deleteCache);

                    if (nameLinesS1 != null)
                    {
                        if (nameLinesS1.Length >= 3)
                        {
                            GameItem gi = new GameItem();

                            gi.productIdentifier = prodId;
                            gi.productLocation = prodLoc;
                            gi.title = nameLinesS1[0];
                            gi.description = nameLinesS1[1].Trim();
                            gi.formattedPrice = nameLinesS1[2];

                            if(gi.productLocation.Contains("ModelHelis"))
                                gi.mType = 1;
                            
                            if(gi.productLocation.Contains("ModelPlanes"))
                                gi.mType = 2;

                            if(gi.productLocation.Contains("ModelBoats"))
                                gi.mType = 3;

                            if(gi.productLocation.Contains("ModelCars"))
                                gi.mType = 4;

                            if (gi.productLocation.Contains("Landscapes") == true)
                            {
                                gi.landHeliFlag = 1f;
                                gi.landPlaneFlag = 1f;
                                gi.landBoatFlag = 0f;
                            }

                            list.Add(gi);

                            if (debugFlag)
                                Debug.Log("readGameItems: *** Adding prodId=" + prodId + " prodLoc=" + prodLoc);
                        }
                    }
                }
            }

            if (list != null && debugFlag)
                Debug.Log("readGameItems list items=" + list.Count);

            if (list == null && debugFlag)
                Debug.Log("readGameItems list IS NULL");

            return list;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns exactly two tokens split on spaces with empty runs dropped, or null otherwise. For
    /// example, "a  b" gives ["a","b"], while "a b c", a blank line or a tab-separated pair give
    /// null.
    /// </summary>
    private string[] geTwoEntries(string line)
    {
        try
        {
            line = line.Trim();

            if (line.Length == 0)
                return null;

            char[] ca = {' '};
            string[] la = line.Split(ca, StringSplitOptions.RemoveEmptyEntries);

            if (la == null)
                return null;

            if (la.Length != 2)
                return null;

            return la;
        }
        catch (Exception e)
        {
            return null;
        }
    }

    /// <summary>
    /// Concatenates the three lists in order, and null lists add nothing. a2, a3 and a4 are end
    /// offsets. For example, 2 items in a, b null and 3 in c give offsets 2, 2 and 5: slots 0 and 1
    /// come from a and slots 2 to 4 from c.
    /// </summary>
    private GameItem[] buildGameItems(List<GameItem> a, List<GameItem> b, List<GameItem> c)
    {
        GameItem[] ga = null;
        GameItem[] gb = null;
        GameItem[] gc = null;

        if (a != null)
            ga = a.ToArray();

        if (b != null)
            gb = b.ToArray();

        if (c != null)
            gc = c.ToArray();

        int tl = 0;

        int a2 = 0;
        int a3 = 0;
        int a4 = 0;

        if (ga != null)
        {
            tl = tl + ga.Length;
            a2 = tl;
        }

        if (gb != null)
        {
            tl = tl + gb.Length;
            a3 = tl;
        }
        else
            a3 = tl;

        if (gc != null)
        {
            tl = tl + gc.Length;
            a4 = tl;
        }
        else
            a4 = tl;


        GameItem[] gx = new GameItem[tl];

        for (int i = 0; i < tl; i++)
        {
            if (i < a2)
                gx[i] = ga[i];

            if (i >= a2 && i < a3)
                gx[i] = gb[i - a2];

            if (i >= a3 && i < a4)
                gx[i] = gc[i - a3];
        }

        return gx;
    }

    /// <summary>
    /// Removes from pruned every entry whose product ID occurs in orig. The loop runs over an array
    /// snapshot, so removing from the list during the scan does not disturb it.
    /// </summary>
    private void prune(List<GameItem> orig, List<GameItem> pruned)
    {
        if (pruned == null)
            return;

        if (orig == null)
            return;

        GameItem[] git = pruned.ToArray();

        if (git == null)
            return;

        foreach (GameItem gi in orig)
        {
            for (int i = 0; i < git.Length; i++)
            {
                if (gi.productIdentifier == git[i].productIdentifier)
                {
                    pruned.Remove(git[i]);
                }
            }
        }
    }

    /// <summary>
    /// Any exception, including a missing file, gives null, which callers use as their cue to try
    /// the web.
    /// </summary>
    public string[] readFileLines(string appDataPath, string path, string name)
    {
        try{
            if(debugFlag == true)
                Debug.Log("readFileLines: appPath=" + appDataPath + " path=" + path + " name=" + name);
        
            string[] sa = FileUtils.ReadAllLines(appDataPath, path, name);
            return sa;
        }
        catch(System.Exception ex){
            if(debugFlag == true)
                Debug.Log("readFileLines: NOT FOUND: " + appDataPath + " path=" + path + " name=" + name);

            return null;
        }
    }

    /// <summary>
    /// Sets internetConnect to true for a LAN or carrier-data route and false otherwise. If reading
    /// reachability throws, the previous value stays.
    /// </summary>
    public void checkInternet()
    {
        try
        {
            bool flag = false;

            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                flag = true;
            }

            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                flag = true;
            }

            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                flag = true;
            }

            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                flag = true;
            }

            internetConnect = flag;
        }
        catch (Exception e)
        {
        }
    }

    private string[] readWebFileLines(string url)
    {
        return FileUtils.readWebFileLines(url);
    }

    /// <summary>
    /// Loads a TextAsset and splits it into lines. It returns null when the asset is missing or has
    /// no lines, so callers cannot tell an empty file from a missing one.
    /// </summary>
    public string[] readResourceText(string respath)
    {
        StringReader sr = null;
        List<string> l1 = new List<string>();

        TextAsset ta = Resources.Load(respath, typeof (TextAsset)) as TextAsset;

        if (ta == null)
            return null;

        sr = new StringReader(ta.text);

        if (sr == null)
            return null;

        string s;

        while ((s = sr.ReadLine()) != null)
        {
            l1.Add(s);
        }

        if (l1.Count == 0)
            return null;

        string[] ss1 = l1.ToArray();

        return ss1;
    }

    /// <summary>
    /// Loads a Resources texture. A missing asset or a cast failure gives null, which loadResource
    /// treats as a missing image.
    /// </summary>
    private Texture readResourceImage(string respath)
    {
        Texture t = null;

        try
        {
            Texture2D t1 = new Texture2D(256, 256, TextureFormat.RGB24, false);
            t1 = ((Texture2D) Resources.Load(respath));
            t = t1;
        }
        catch (Exception e)
        {
        }

        return t;
    }

    private Material readResourceMaterial(string respath)
    {
        Material t = null;

        try
        {
            t = ((Material) Resources.Load(respath));
        }
        catch (Exception e)
        {
        }

        return t;
    }

    /// <summary>
    /// Fills the wind preset tables. Each index pairs a display name with the wind script name that
    /// loadWind uses, and index 0 is the calm preset Update1 loads at startup.
    /// </summary>
    public void bildWindNames()
    {
        wName = new string[15];
        wName[0] = "No Wind";
        wName[1] = "Gusty Day 1";
        wName[2] = "Gusty Day 2";
        wName[3] = "Gusty Day 3";
        wName[4] = "Gusty Day 4";
        wName[5] = "Windy Day 1";
        wName[6] = "Windy Day 2";
        wName[7] = "Windy Day 3";
        wName[8] = "Windy Day 4";
        wName[9] = "Summer Day 1";
        wName[10] = "Summer Day 2";
        wName[11] = "Summer Day 3";
        wName[12] = "Summer Day 4";
        wName[13] = "Steady Wind";
        wName[14] = "Steady Updraft";

        wfName = new string[15];
        wfName[0] = "DeadCalm";
        wfName[1] = "GustyDay1";
        wfName[2] = "GustyDay2";
        wfName[3] = "GustyDay3";
        wfName[4] = "GustyDay4";
        wfName[5] = "WindyDay1";
        wfName[6] = "WindyDay2";
        wfName[7] = "WindyDay3";
        wfName[8] = "WindyDay4";
        wfName[9] = "SummerDay1";
        wfName[10] = "SummerDay2";
        wfName[11] = "SummerDay3";
        wfName[12] = "SummerDay4";
        wfName[13] = "Constant1";
        wfName[14] = "ConstantUp1";
    }

    public string getAssetName()
    {
        return assetName;
    }

    public float getExitFlag()
    {
        return exitFlag;
    }

    public void setExitFlag(float fl)
    {
        exitFlag = fl;
    }

    public string getAPath()
    {
        return apath;
    }

    public bool getUse()
    {
        return useAll;
    }

    public bool isLowEnd()
    {
        return lowEnd;
    }

    private void setLowEnd()
    {
        lowEnd = true;
    }

    /// <summary>
    /// Millisecond stopwatch for profiling. timesInit starts it, timesGet returns and restarts the
    /// interval, and timesRec stores a labelled interval for timesPrint. For example,
    /// timesRec("load") 120 ms after timesInit records "load time=120".
    /// </summary>
    public void timesInit()
    {
        timeList = new List<string>();
        saveTime1 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    }

    public int timesGet()
    {
        long saveTime2 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        long deltaTime = saveTime2 - saveTime1;
        saveTime1 = saveTime2;
        return (int) deltaTime;
    }

    public void timesRec(string s)
    {
        long saveTime2 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        long deltaTime = saveTime2 - saveTime1;
        timeList.Add(s + " time=" + deltaTime);
        saveTime1 = saveTime2;
    }

    public void timesPrint()
    {
        foreach (string sx in timeList)
        {
            Debug.Log("--->" + sx);
        }
    }

    /// <summary>
    /// Records the current cache version under cacheDataVersionName, marking the bundled zip as
    /// extracted so extractCachedFiles skips it on later runs.
    /// </summary>
    public void extractCachedFilesDelete()
    {
        PlayerPrefs.SetString(cacheDataVersionName, cacheDataVersion);
        Debug.Log("******************* extract cache files end, wrote cache ver=" + cacheDataVersion);
    }

    /// <summary>
    /// Unpacks the bundled zip once per cache version. StreamingAssets can sit inside a compressed
    /// package on Android, so the zip is read through WWW in a busy wait, copied to persistent
    /// data, extracted into apath and deleted. The version check uses the value read in Awake1.
    /// </summary>
    public void extractCachedFiles()
    {
        try
        {
            Debug.Log("******************* extract cache files start, look for " + cacheDataVersion);
            if (foundDataVersion == cacheDataVersion)
            {
                Debug.Log("******************* extract cnot needed, found " + foundDataVersion);
                return;
            }

            Debug.Log("******************* proceed to extract ");

            FastZip fz = new FastZip();
            fz.CreateEmptyDirectories = false;

            Debug.Log("Application.streamingAssetsPath=" + ctx.streamingAssetsPath);
            Debug.Log("Application.persistentDataPath=" + ctx.persistentDataPath);

            try
            {
                WWW www1 = new WWW(ctx.streamingAssetsPath + "/" + cacheFileName);
                while (!www1.isDone)
                {
                }

                Debug.Log("**************** extract on andorid systems - this is the only way to do it here!");
                System.IO.File.WriteAllBytes(ctx.persistentDataPath + "/" + cacheFileName, www1.bytes);
                fz.ExtractZip(ctx.persistentDataPath + "/" + cacheFileName, apath, null);

                System.IO.File.Delete(ctx.persistentDataPath + "/" + cacheFileName);
                Debug.Log("**************** extract on andorid systems completed! ***********");
            }
            catch(System.Exception ex)
            {
                Debug.Log("********** extract cache files exeption " + ex.Message);
            }
        }
        catch (Exception ex)
        {
            Debug.Log("********** extract cache files exeption " + ex.Message);
        }
    }

    /// <summary>
    /// Order matters: getOptions sets enableFreeModels before loadContent reads it, and the cache
    /// version is recorded only after loadContent has run.
    /// </summary>
    public void Awake2()
    {
        getOptions();
        Debug.Log("before add man");
        addMan = new AddManager(ctx);
        Debug.Log("after add man");
        loadContent();
        extractCachedFilesDelete();
    }

    /// <summary>
    /// Chooses the starting model and landscape and leaves the loading scene. The first owned
    /// (state 1) model of the app's main type becomes current, with planes for all-type apps, and a
    /// fitting landscape is picked. Members may go to sign-in instead. No scene loads unless
    /// loadContent finished, and any exception leaves the app on the loading screen.
    /// </summary>
    public void Awake3()
    {
        try
        {
            if (ctx.getModelGameItem(ctx.curModel).mType == M_HELI)
                PurchaseMenu.modelTypeStart = 1;

            if (ctx.getModelGameItem(ctx.curModel).mType == M_PLANE)
                PurchaseMenu.modelTypeStart = 2;

            if (ctx.getModelGameItem(ctx.curModel).mType == M_BOAT)
                PurchaseMenu.modelTypeStart = 3;

            getProperLandscape();

            int naviScreen = 0;

            if (useNewMenu)
                LEVEL_MENU = LEVEL_NEWMENU;

            naviScreen = LEVEL_MENU;

            if (test == 2)
                naviScreen = LEVEL_PLAY;

            for (int i = 0; i < modelItems.Length; i++)
            {
                if (modelItems[i].state == 1 && modelItems[i].mType == M_PLANE && modelType == APP_PLANE)
                {
                    ctx.curModel = i;
                    getProperLandscape();
                    break;
                }
                if (modelItems[i].state == 1 && modelItems[i].mType == M_PLANE && modelType == APP_ALL)
                {
                    ctx.curModel = i;
                    getProperLandscape();
                    break;
                }
                if (modelItems[i].state == 1 && modelItems[i].mType == M_HELI && modelType == APP_HELI)
                {
                    ctx.curModel = i;
                    getProperLandscape();
                    break;
                }
                if (modelItems[i].state == 1 && modelItems[i].mType == M_BOAT && modelType == APP_BOATS)
                {
                    ctx.curModel = i;
                    getProperLandscape();
                    break;
                }
            }


            if (loadingAllContentFinished == 1)
            {
                if (ctx.membersFlag == 1)
                {
                    if (forceLogin == 1)
                    {
                        lm.logout(ctx.webAddress);
                    }

                    if (lm.login(ctx.webAddress) > 0 && ctx.signInMode > 0)
                    {
                        SignInMenu.menuState = 0;
                        Application.LoadLevel(LEVEL_SIGNIN);
                        return;
                    }
                }

                Application.LoadLevel(naviScreen);
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Adds models the user placed in persistent data. Each subfolder whose name is not already a
    /// model ID becomes an imported, owned item typed from its params.txt: 0 helicopter, 1 plane, 2
    /// boat, 3 car, and plane for anything else. Folders without a readable image.jpg are skipped.
    /// New items go in front of modelItems, which shifts every index.
    /// </summary>
    public void loadDownloadedModels()
    {
        try
        {
            string dataPath = Application.persistentDataPath + "/";

            Debug.Log("----> Application.persistentDataPath=" + dataPath);

            string[] sa = FileUtils.GetDirectories(dataPath);

            List<GameItem> glist = new List<GameItem>();

            for (int k = 0; k < sa.Length; k++)
            {
                string dirName = sa[k].Substring(sa[k].LastIndexOf("/") + 1);

                try
                {
                    string prodId = dirName;
                    bool flag = false;

                    for (int i = 0, l = ctx.modelItems.Length; i < l; i++)
                    {
                        if (prodId == ctx.modelItems[i].productIdentifier)
                        {
                            flag = true;
                        }
                    }

                    if (flag == true)
                        continue;

                    GameItem gi = new GameItem();

                    gi.productIdentifier = dirName;
                    gi.productLocation = sa[k];
                    gi.appDataPath = dataPath;
                    gi.modelDirName = dirName;
                    gi.title = dirName;
                    gi.description = "Imported model";
                    gi.importedContent = 1;
                    gi.formattedPrice = string.Empty;
                    gi.state = 1;
                    gi.loadMethod = 1;

                    gi.mType = 2;

                    int i1 = (int) getModelType(dataPath, dirName, "params.txt");

                    if (i1 == 0)
                        gi.mType = 1;

                    if (i1 == 1)
                        gi.mType = 2;

                    if (i1 == 2)
                        gi.mType = 3;

                    if (i1 == 3)
                        gi.mType = 4;

                    string imgName = dataPath + dirName + "/" + "image.jpg";

                    if (FileUtils.FileExists(dataPath, dirName, "image.jpg"))
                    {
                        WWW www1 = new WWW("file://" + imgName);
                        while (true)
                        {
                            try
                            {
                                if (www1.isDone)
                                    break;
                            }
                            catch (System.Exception ex)
                            {
                                Debug.Log("www exception " + ex.ToString());
                                break;
                            }
                        }

                        if (www1.error != null)
                        {
                            Debug.Log("getWWW: read file error " + www1.error);
                        }
                        else
                        {
                            Texture2D t1 = new Texture2D(256, 256, TextureFormat.RGB24, false);
                            www1.LoadImageIntoTexture(t1);
                            gi.texture = t1;
                            gi.showState = 1;

                            glist.Add(gi);

                            Debug.Log("model added " + gi.title);
                        }
                    }
                    else
                    {
                        Debug.Log(" image not found " + imgName);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.Log("loadDownloadedModels: load " + ex.Message);
                }
            }

            if (glist.Count > 0)
            {
                GameItem[] comArray = glist.ToArray();

                int tlen = ctx.modelItems.Length + comArray.Length;
                GameItem[] nmi = new GameItem[tlen];

                for (int i = 0; i < tlen; i++)
                {
                    if (i < comArray.Length)
                        nmi[i] = comArray[i];
                    else
                        nmi[i] = ctx.modelItems[i - comArray.Length];
                }

                ctx.modelItems = nmi;
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("loadDownloadedModels: " + ex.Message);
        }
    }

    /// <summary>
    /// Returns the first "modelType" value in a params file, skipping blank lines, full-line "//"
    /// comments and trailing comments. For example, "modelType 1 // plane" gives 1. It returns -1
    /// when reading or parsing fails and -2 when no such key exists.
    /// </summary>
    public float getModelType(string appDataPath, string path, string pName)
    {
        try
        {
            Debug.Log("getModelType: read params from " + pName);

            string[] plines =
                FileUtils.ReadAllLines(appDataPath, path, pName);

            if (plines == null)
                return -1;

            int i = 0;

            for (i = 0; i < plines.Length; i++)
            {
                string s1 = plines[i].Trim();

                if (s1.Length == 0)
                    continue;

                int j1 = s1.IndexOf("//");

                if (j1 == 0)
                    continue;

                if (j1 > 0)
                    s1 = s1.Substring(0, j1);

                char[] ca = {' '};
                string[] sa = s1.Split(ca, StringSplitOptions.RemoveEmptyEntries);

                if (sa == null)
                    continue;

                if (sa.Length < 2)
                    continue;

                {
                    if (sa[0] == "modelType")
                    {
                        return (float)double.Parse(sa[1]);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("loadParams: e=" + e.Message);
            return -1;
        }

        return -2;
    }

    /// <summary>
    /// A first params line of the form "$&lt;template&gt; &lt;name&gt;" names a secondary parameter
    /// file. It is looked up first in the Resources template folder, then according to mode: 0 a
    /// resource beside the item, 1 "&lt;name&gt;.txt" in the model folder, 2 the web through
    /// getFile. For example, "$Jets f16" tries "models/Templates/Jets/f16". Without a leading "$"
    /// and two tokens it returns null.
    /// </summary>
    public string[] getSecondParamLines(int mode, GameItem ga)
    {
        if (ga == null)
            return null;

        if (ga.paramLines == null)
            return null;

        if (ga.paramLines.Length == 0)
            return null;

        string s1 = ga.paramLines[0];

        string[] sa2 = null;

        if (s1 != null && s1.Length > 0 && s1.Substring(0, 1) == "$")
        {
            string[] sa1 = s1.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);

            if (sa1.Length > 1)
            {
                string s2 = sa1[0].Substring(1);
                s2 = s2.Trim();
                string s3 = sa1[1].Trim();

                if (s3 != null)
                {
                    ga.secondParamName = s3;

                    sa2 = readResourceText("models/Templates/" + s2 + "/" + s3);

                    if (mode == 0) // local
                    {
                        if (sa2 == null)
                        {
                            Debug.Log("getSecondParamLines: mode 0 (local): NOT FOUND " + s3 +
                                      ".txt from models/Templates/" + s2 + "/" + s3);

                            string path1 = ga.path + "/" + s3;
                            sa2 = readResourceText(path1);

                            Debug.Log("getSecondParamLines: mode 0 (local): loading " + s3 + ".txt from " + path1);

                            if (sa2 != null)
                                Debug.Log("Found! lines=" + sa2.Length);
                            else
                                Debug.Log("Not Found!");
                        }
                        else
                        {
                            Debug.Log("getSecondParamLines: mode 0 (local): use " + s3 +
                                      ".txt from the template folder " + s2);
                        }
                    }

                    if (mode == 1) // file
                    {
                        if (sa2 == null)
                        {
                            Debug.Log("getSecondParamLines: mode 1 (file): use " + s3 +
                                      ".txt from the model folder" + ga.modelDirName);

                            sa2 = FileUtils.ReadAllLines(ga.appDataPath, ga.modelDirName, s3 + ".txt");
                        }
                        else
                        {
                            Debug.Log("getSecondParamLines: mode 1 (file): use " + s3 +
                                      ".txt from the template folder " + s2);
                        }
                    }

                    if (mode == 2) // web
                    {
                        if (sa2 == null)
                        {
                            sa2 = ctx.getFile(getAPath(), webAddress, appID, ga.productIdentifier, ga.productLocation,
                                s3 + ".txt");

                            Debug.Log("getSecondParamLines: mode 2 (web): use " + s3 + ".txt from the product id " +
                                      ga.productIdentifier + " location=" + ga.productLocation);
                        }
                        else
                        {
                            Debug.Log("getSecondParamLines: mode 2 (web): use " + s3 +
                                      ".txt from the template folder " + s2);
                        }
                    }
                }
            }
        }

        return sa2;
    }

    /// <summary>
    /// Spawns the current model through ModelControl. loadMethod 1 builds it from files in an
    /// imported folder, and 2 instantiates the prefab, optionally reloading parameters. Model type
    /// comes from ModelControl plus 1 (0 becomes M_HELI). Throttle hold is on for all but
    /// helicopters, and a transforming model clears it only when in helicopter mode. The start pose
    /// comes from the landscape with an extra 180 degrees of yaw.
    /// </summary>
    public void instantiateModelEvneRo()
    {
        Context ctx = this;
        throttleHold = 0;
        idleUp = 0;

        GameItem ga = ctx.getModelGameItem(ctx.curModel);
        GameObject go = null;
        ModelControl mc = null;

        if (ga.loadMethod == 1)
        {
            go = ModelControl.createInstanceFromFiles(ga.appDataPath, ga.modelDirName);
            ga.paramLines = FileUtils.ReadAllLines(ga.appDataPath, ga.modelDirName, "params.txt");
            ga.paramLines1 = getSecondParamLines(1, ga);
            mc = ModelControl.createModelFromInstanceNew(go, ga.paramLines, ga.paramLines1);
            go = mc.model;
            go.name = "Model";
            ModelControl.organizeModel(mc);
            ModelControl.organizeSound(1, mc, ga.appDataPath, ga.modelDirName);
            Debug.Log("ga.modelType=" + ga.modelType + " ga.mType=" + ga.mType);
            ga.loadMethod = 1;
        }
        else if (ga.loadMethod == 2)
        {
            go = (GameObject) GameObject.Instantiate(ga.gobj, Vector3.zero, Quaternion.identity);

            if (ga.localContent == 1 && forceLoadParams)
            {
                Debug.Log("---------------load local param files for " + ga.productIdentifier);
                ga.paramLines = readResourceText(ga.path + "/params");
                ga.paramLines1 = getSecondParamLines(0, ga);
                ga.loadParams();
            }
            else if (forceLoadParams)
            {
                Debug.Log("load web param file for " + ga.productIdentifier);
                // getFile reads the global deleteCache, so it is forced to true to fetch fresh web
                // params and restored afterwards.
                bool savedDeleteCache = deleteCache;
                deleteCache = true;
                ga.paramLines = ctx.getFile(getAPath(), webAddress, appID, ga.productIdentifier, ga.productLocation,
                    "params.txt");
                ga.paramLines1 = getSecondParamLines(2, ga);
                ctx.deleteCache = savedDeleteCache;
                ga.loadParams();
            }

            mc = ModelControl.createModelFromInstanceNew(go, ga.paramLines, ga.paramLines1);
            go = mc.model;
            go.name = "Model";
            ModelControl.organizeModel(mc);
            ModelControl.organizeSound(2, mc, ga.appDataPath, ga.modelDirName);
        }

        ctx.getGX().setGameMode(0);
        ctx.mType = M_PLANE;
        ga.mType = (int) mc.modelType + 1;
        ga.modelSubType = (int) mc.modelSubType;
        ctx.mType = ga.mType;
        mTYPE = ctx.mType;
        mc.muteSound(false);

        if (mc.modelType == ModelControl.MODELTYPE_HELI)
        {
            throttleHold = 0;
            idleUp = 0;
        }
        else
        {
            throttleHold = 1;
            idleUp = 0;
        }

        if (mc.modelTransCapab > 0)
        {
            throttleHold = 1;
            idleUp = 0;

            if (mc.transHeliSwitch == 1)
            {
                throttleHold = 0;
                idleUp = 0;
            }
        }

        ctx.crashFlag = 0;

        modelStartPos1 = ctx.getLandGameItem(ctx.curLandscape).getParamVect(modelStartPos, "modelStartPos", 0);
        modelStartRotDeg1 = ctx.getLandGameItem(ctx.curLandscape).getParamVect(modelStartRotDeg, "modelStartRotDeg", 0);
        modelStartRotDeg1.y = modelStartRotDeg1.y + 180.0f;

        // Transformation states 4 and 8 rotate the start yaw again: 90 degrees for 4, and for 8,
        // 90 on boat landscapes or -180 elsewhere.
        if (ctx.modelTransState == 4)
        {
            modelStartRotDeg1.y = modelStartRotDeg1.y + 90.0f;
            mc.s_shift = -10000f;
        }

        if (ctx.modelTransState == 8)
        {
            if (ctx.getLandGameItem(ctx.curLandscape).landBoatFlag == 1)
                modelStartRotDeg1.y = modelStartRotDeg1.y + 90.0f;
            else
                modelStartRotDeg1.y = modelStartRotDeg1.y - 180.0f;

            mc.s_shift = 0.01f;
        }

        modelStartRot1 = Quaternion.Euler(modelStartRotDeg1);
        // Sets the model's lowest point 0.01 above the ground at -1.7. For example, bounds with
        // min y -0.3 give -1.7 + 0.3 + 0.01 = -1.39.
        modelStartPos1.y = -1.7f - mc.getModelBoundsMin().y + 0.01f;

        go.transform.position = modelStartPos1;
        go.transform.rotation = modelStartRot1;

        ctx.model = go;
        ctx.mobj = go.transform.Find("body").gameObject;
        ctx.modelObject = go;

        // Shadow offset per type. This overrides the values set for transformation states above
        // whenever the type matches.
        if (ctx.mType == M_HELI)
            mc.s_shift = 0.0f;

        if (ctx.mType == M_PLANE)
            mc.s_shift = 0.07f;

        if (ctx.mType == M_BOAT)
            mc.s_shift = -10000f;

        if (ctx.mType == M_CAR)
            mc.s_shift = 0.01f;
    }

    /// <summary>
    /// Joins the names of the object and its ancestors with "-", root first, and appends the
    /// running counter. For example, Root/Arm/Hand gives "Root-Arm-Hand1", and the next call ends
    /// in 2.
    /// </summary>
    private string getFullName(GameObject go)
    {
        string fullName = go.name;

        for (GameObject g = go; g.transform.parent != null; g = g.transform.parent.gameObject)
            fullName = g.transform.parent.name + "-" + fullName;

        fullName += mk;
        mk++;
        return fullName;
    }

    /// <summary>
    /// Spawns the current model. Items in state 7 load their game object first, and items with a
    /// loadMethod use the ModelControl path instead. Otherwise the type comes from "conentType",
    /// yaw is adjusted, the prefab is placed at the landscape's start pose, and ModelContext learns
    /// its type and item. Exceptions are only logged.
    /// </summary>
    public void instantiateModel()
    {
        try
        {
            Context ctx = this;
            Time.timeScale = 1;
            
            if (ctx.getModelGameItem(ctx.curModel).state == 7)
            {
                ctx.getModelGameItem(ctx.curModel).loadGameObject();
            }

            if (ctx.getModelGameItem(ctx.curModel).loadMethod > 0)
            {
                instantiateModelEvneRo();
                return;
            }

            modelTransState = 0;

            ctx.mType = (int) ctx.getModelGameItem(ctx.curModel).getParamNum("conentType", 0);
            mTYPE = ctx.mType;

            ctx.lType = (int) ctx.getLandGameItem(ctx.curLandscape).getParamNum("conentType", 0);

            modelStartPos1 = ctx.getLandGameItem(ctx.curLandscape)
                .getParamVect(modelStartPos, "modelStartPos", 0);

            modelStartRotDeg1 = ctx.getLandGameItem(ctx.curLandscape)
                .getParamVect(modelStartRotDeg, "modelStartRotDeg", 0);

            // When the landscape's start rotation equals the built-in default of (0,-90,0), boats
            // and cars turn 180 degrees. With a custom rotation, boats turn 90 and cars 180.
            // Helicopters keep the value either way.
            if (modelStartRotDeg1 == modelStartRotDeg)
            {
                if (ctx.mType == M_HELI)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 0.0f;
                }

                if (ctx.mType == M_BOAT)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 180.0f;
                }

                if (ctx.mType == M_CAR)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 180.0f;
                }
            }
            else
            {
                if (ctx.mType == M_HELI)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 0.0f;
                }

                if (ctx.mType == M_BOAT)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 90.0f;
                }

                if (ctx.mType == M_CAR)
                {
                    modelStartRotDeg1.y = modelStartRotDeg1.y + 180.0f;
                }
            }

            modelStartRot1 = Quaternion.Euler(modelStartRotDeg1);

            ctx.model = (GameObject) GameObject.Instantiate(
                ctx.getModel(ctx.curModel),
                modelStartPos1,
                modelStartRot1);

            mctx = ctx.model.gameObject.GetComponent<ModelContext>();

            if (mctx != null)
                mctx.setMType(mType);

            if (mctx != null)
                mctx.setMyGameItem(ctx.getModelGameItem(ctx.curModel));

            if (ctx.mType == M_HELI)
            {
                Shadow.shift = 0.0f;
            }

            // Shadow offset per model type, with a very large negative value for boats.
            if (ctx.mType == M_PLANE)
            {
                Shadow.shift = 0.07f;
            }

            if (ctx.mType == M_BOAT)
            {
                Shadow.shift = -10000f;
            }

            if (ctx.mType == M_CAR)
            {
                Shadow.shift = 0.01f;
            }

            if (ctx.mType == M_BOAT)
            {
                ctx.model.AddComponent<WaterBlastNew>();
                Debug.Log("--------------Added Water Blast New");
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("instantiateModel exception: " + e.Message);
        }
    }

    /// <summary>
    /// Tracks whether the application is paused in paused1, cleared when it resumes.
    /// </summary>
    void OnApplicationPause(bool status)
    {
        if (!status)
        {
            if (paused1)
            {
                paused1 = false;
            }
        }
        else
        {
            paused1 = true;
        }
    }

    /// <summary>
    /// Adds active flight time. A helicopter counts once above ground + 0.9, a plane above ground +
    /// 1.0 or faster than maxSpeed, and any other type above half of maxSpeed. With ground at -1.7
    /// a helicopter counts above -0.8. The first call loads the saved total, with -2 meaning no key
    /// so 0 is stored, and the total is saved every 30 active seconds.
    /// </summary>
    public void updateModelUse(float dt, Rigidbody body)
    {
        if (body == null)
            return;

        float speed = body.velocity.magnitude;
        bool flag111 = false;

        if (ctx.mType == Context.M_HELI)
        {
            //helicopter - throttle up - lift off :)
            if (body.position.y > ctx.groundLevel + 0.9f)
            {
                flag111 = true;
            }
        }
        else if (ctx.mType == Context.M_PLANE)
        {
            if (body.position.y > ctx.groundLevel + 1.0f)
            {
                flag111 = true;
            }

            if ((float) speed > maxSpeed)
            {
                flag111 = true;
            }
        }
        else
        {
            if ((float) speed > (maxSpeed / 2.0f))
            {
                flag111 = true;
            }
        }

        if (flag111 == true && uRunTime > 0)
            uRunTime -= dt;

        if (totalUseTime == -1)
        {
            totalUseTime = PlayerPrefs.GetFloat("totalUseTime", -2);

            if (totalUseTime == -2)
            {
                PlayerPrefs.SetFloat("totalUseTime", 0);
                PlayerPrefs.Save();
            }

            if (totalUseTime < 0)
                totalUseTime = 0;
        }

        if (flag111 == true)
        {
            totalUseTime = totalUseTime + dt;
            totalUseDelta = totalUseDelta - dt;
            if (totalUseDelta < 0)
            {
                totalUseDelta = totalUseDelta1;
                PlayerPrefs.SetFloat("totalUseTime", totalUseTime);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Reads the saved total lazily with -1 as the default. A missing key keeps the sentinel, so
    /// the next call reads again. It returns whole seconds, or -1 when nothing was ever saved.
    /// </summary>
    public int getTotalUseTime()
    {
        if (totalUseTime == -1)
        {
            totalUseTime = PlayerPrefs.GetFloat("totalUseTime", -1);
        }

        return (int) totalUseTime;
    }

    #region Carrier

    /// <summary>
    /// Builds the scene for the current landscape. A sky material takes precedence over the
    /// landscape prefab, and an optional TileManager prefab from the landscape folder is spawned
    /// first. Default landscapes get shared water for boat landscapes, or a floor plus a landscape
    /// object for helicopters and transforming models. Boat tracks give water objects to boats,
    /// cars and non-transforming models, and a floor otherwise. Custom landscapes replace the floor
    /// with their own objects.
    /// </summary>
    public void instantiateLandscape()
    {
        Context ctx = this;

        if (ctx.demoMode == 2)
        {
            ctx.landscape = null;
            return;
        }

        if (ctx.getLandGameItem(ctx.curLandscape).state == 7)
        {
            ctx.getLandGameItem(ctx.curLandscape).loadGameObject();
        }

        ctx.lType = (int) ctx.getLandGameItem(ctx.curLandscape).getParamNum("conentType", 0);
        ctx.gType = (int) ctx.getLandGameItem(ctx.curLandscape).getParamNum("gameType", 0);

        if (gType <= 0)
            gType = 0;

        Quaternion q = Quaternion.identity;
        Vector3 v = new Vector3(0.0f, 0.0f, 0.0f);

        // Water level is reset to 0 for every landscape, so a value from the previous landscape
        // does not carry over.
        setWaterLevel(0.0f);

        GameObject tileManager;
        GameObject tm2;
        GameObject waterObject2 = null;

        tileManager = Resources.Load(ctx.getLandGameItem(ctx.curLandscape).path + "/TileManager") as GameObject;

        if (tileManager != null)
        {
            tm2 = UnityEngine.Object.Instantiate(tileManager, new Vector3(0.0f, 0.0f, 0.0f),
                Quaternion.identity) as GameObject;
        }

        if (ctx.getLandGameItem(ctx.curLandscape).skyMat != null)
        {
            ctx.landscape = null;
            RenderSettings.skybox = ctx.getLandGameItem(ctx.curLandscape).skyMat;
            if (debugFlag)
                Debug.Log("Using sky box, no landscape");
        }
        else if (ctx.getLandGameItem(ctx.curLandscape).gobj != null)
        {
            ctx.landscape = (GameObject) GameObject.Instantiate(ctx.getLandGameItem(ctx.curLandscape).gobj, v, q);

            if (winFlag >= 0)
            {
                landscapeRenderFix(ctx.landscape);
            }

            if (debugFlag)
                Debug.Log("Landscape was scaled!!! culLandscape=" + ctx.curLandscape);
            RenderSettings.skybox = null;
        }
        else
        {
            ctx.landscape = null;
        }

        if (ctx.lType == L_DEFAULT)
        {
            if (ctx.getLandGameItem(ctx.curLandscape).landBoatFlag == 1)
            {
                Debug.Log("---Load the water object");
                ctx.lakeObject1 = (GameObject)(Resources.Load("landscapes/Common/WaterObject"));

                waterObject2 = (GameObject) GameObject.Instantiate(
                    ctx.lakeObject1,
                    v, q);
                waterObject2.name = "ObjectsWater";

                if (ctx.landscape != null)
                {
                    ctx.landscape.layer = LAYER_PHOTO_LANSCAPE;

                    foreach (Transform childTransform in ctx.landscape.transform)
                    {
                        childTransform.gameObject.layer = LAYER_PHOTO_LANSCAPE;
                    }
                }
            }
            else
            {
                GameObject.Instantiate(ctx.floorObject1, v, q);

                if (ctx.mType == M_HELI || ctx.modelTransState > 0)
                {
                    ctx.curLandobject = ctx.getLandGameItem(ctx.curLandscape).landObjectInd;

                    if (ctx.getLandscapeObject(ctx.curLandobject) != null)
                    {
                        GameObject.Instantiate(
                            ctx.getLandscapeObject(ctx.curLandobject),
                            v, q);
                    }
                }
            }
        }

        if (ctx.lType == L_BOATS_TRACK)
        {
            if (ctx.mType == M_BOAT || ctx.mType == M_CAR || ctx.modelTransState == 0)
            {
                waterObject2 = ctx.getLandGameItem(ctx.curLandscape).intObjWater;

                if (waterObject2 != null)
                {
                    waterObject2 = GameObject.Instantiate(waterObject2, v, q) as GameObject;
                }

                if (waterObject2 != null)
                    waterObject2.name = "ObjectsWater";
            }
            else
            {
                GameObject.Instantiate(
                    ctx.floorObject1,
                    v, q);
            }
        }

        if (ctx.lType == L_CUSTOM)
        {
            removeDefaultFloor();
            loadExtraObjects();
        }
    }

    /// <summary>
    /// Reassigns the shader found by name to every renderer whose material uses it. Reading
    /// r.material gives each renderer its own material instance.
    /// </summary>
    private void landscapeRenderFix(GameObject ga)
    {
        if (ga == null)
            return;

        Transform t = ga.transform;

        try
        {
            Renderer[] renderers = t.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                Material mat = r.material;

                if (mat != null && mat.shader != null && mat.shader.name == "SKUnlit/CustomSkyBox")
                    mat.shader = Shader.Find("SKUnlit/CustomSkyBox");
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Spawns a custom landscape's base objects, plus its water set for boats or its air set
    /// otherwise, naming the instance "ObjectsWater" or "ObjectsAir". It then looks up "Sky Dome"
    /// by name.
    /// </summary>
    private void loadExtraObjects()
    {
        GameObject gc = null;
        Quaternion q = Quaternion.identity;
        Vector3 v = new Vector3(0, 0, 0);

        if (ctx.getLandGameItem(ctx.curLandscape).intObjBase != null)
        {
            GameObject.Instantiate(ctx.getLandGameItem(ctx.curLandscape).intObjBase, v, q);
        }

        if (ctx.mType == M_BOAT)
        {
            gc = ctx.getLandGameItem(ctx.curLandscape).intObjWater;
        }

        if (ctx.mType != M_BOAT)
        {
            gc = ctx.getLandGameItem(ctx.curLandscape).intObjAir;
        }

        if (gc != null)
        {
            gc = UnityEngine.Object.Instantiate(gc, v, q) as GameObject;

            gc.name = "ObjectsAir";

            if (ctx.mType == M_BOAT)
            {
                gc.name = "ObjectsWater";
            }
        }

        skyDome = GameObject.Find("Sky Dome");
    }

    public void setActiveWaterId(int i)
    {
        waterId = i;
    }

    public int getActiveWaterId()
    {
        return waterId;
    }

    /// <summary>
    /// The level set here is 0 until other code changes it. instantiateLandscape resets it for each
    /// landscape.
    /// </summary>
    public void setWaterLevel(float f)
    {
        waterLevel1 = f;
    }

    public float getWaterLevel()
    {
        return waterLevel1;
    }


    /// <summary>
    /// Floors are deactivated before Destroy because Destroy takes effect only at the end of the
    /// frame, and deactivating hides them at once.
    /// </summary>
    private void removeDefaultFloor()
    {
        GameObject fl1 = GameObject.Find("GrassFloor");
        GameObject fl2 = GameObject.Find("FloorCube");
        GameObject fl3 = GameObject.Find("FloorCube1");

        if (fl1 != null)
            fl1.active = false;

        if (fl2 != null)
            fl2.active = false;

        if (fl3 != null)
            fl3.active = false;

        if (fl1 != null)
            GameObject.DestroyObject(fl1);

        if (fl2 != null)
            GameObject.DestroyObject(fl2);

        if (fl3 != null)
            GameObject.DestroyObject(fl3);
    }

    /// <summary>
    /// Changes the shared Button and Label styles of the current GUI skin, applying font1, centring
    /// text and setting white labels. Every GUI drawn later with this skin is affected.
    /// </summary>
    public void setGUIStyle()
    {
        GUIStyle st = GUI.skin.GetStyle("Button");

        st.font = ctx.font1;
        st.alignment = TextAnchor.MiddleCenter;
        st.contentOffset = new UnityEngine.Vector2(0, 0);
        st.clipping = TextClipping.Overflow;


        st = GUI.skin.GetStyle("Label");
        st.font = ctx.font1;
        st.normal.textColor = new UnityEngine.Color(1, 1, 1, 1);
        st.alignment = TextAnchor.MiddleCenter;
        st.contentOffset = new UnityEngine.Vector2(0, 0);
    }

    public void setGameCamera(GameObject go)
    {
        gameCamera = go;
    }

    public GameObject getGameCamera()
    {
        return gameCamera;
    }

    /// <summary>
    /// Virtual canvas of 2048x1536. OnGUI scales it to the real screen, and getX and getY convert
    /// fractions into it.
    /// </summary>
    public static float getDesignWidth()
    {
        return 2048;
    }

    public static float getDesignHeight()
    {
        return 1536;
    }

    #endregion Carrier

}
