/*
 * Runs the shop screen. Start gets the shared context and refreshes content when internet access
 * appears or a day has passed since the stored timestamp. It then builds a single UIMenu with
 * mainMenu as its build callback and mainMenuUpdate as its per-frame callback. The static fields
 * type, modelType, gItems, gInd and curInd carry the chosen catalogue and position across scene
 * loads. Each frame, Update textures and spins the preview cube, then drives the menu, which turns
 * the current item's state and orderState into texts and acts once on each Buy press.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// gets and loads specialty 3d model

    public class PurchaseMenu : MonoBehaviour 
    {
	
        /// <summary>
        /// Length of the mn array; Start fills only slot 0, and Update only ever drives mn[0].
        /// </summary>
        int menuNum = 5;
		
        /// <summary>
        /// Passed to mn[0].update every frame and never changed in this class.
        /// </summary>
        int mainMenuFlag = 1;
        UIUtil ui;
        UIMenu[] mn;
		
        // 0 - Models, 1 - Landscapes
        public static int type = 0;

        // 1 - Helis/Quads, 2 - Planes, 3 - Boats, 4 - Cars for models
        // 1 - Plane/Heli, 2 - Heli/Quad, 3 - Boat, 4 - Car for landscapes
        public static int modelType = 2;

        // model initial type, slected when entring shop
        public static int modelTypeStart = 1;

         // landscape initial type, slected when entring shop
        public static int landTypeStart = 1;

        /// <summary>
        /// Catalogue being browsed. reloadContent points it at the context's model list for type 0
        /// or the landscape list for type 1, and the Delete button replaces it with a shortened
        /// copy. Because it is static, it keeps its value through the scene reload that Delete
        /// triggers.
        /// </summary>
        public static GameItem[] gItems;
        /// <summary>
        /// Index taken from the context's current model or landscape; Start copies it into curInd,
        /// and every per-frame lookup uses curInd after that.
        /// </summary>
        public static int gInd = 0;
        public static int curInd = 0;
        /// <summary>
        /// Result of ctx.showPrices(). A value of 0 blanks the price in mainMenuUpdate. A value of
        /// 2 adds a price label above each pack button and moves pack 1 up one row.
        /// </summary>
        float showPrice;

        Context ctx;

        // 3D object that displayed in the model rotaion area
        GameObject go;
        Quaternion rot;
        /// <summary>
        /// Target for transform.LookAt; Update resets it to (4, 0.15, 0) every frame, so the value
        /// set in Start is overwritten.
        /// </summary>
        Vector3 pos;
        private int imgInd = 0;
        /// <summary>
        /// Preview cube speed in degrees per second, multiplied by Time.deltaTime in Update.
        /// mainMenuUpdate picks 80 while ordered, 180 while downloading, 110 while waiting and 20
        /// otherwise; at 20 the cube turns once every 18 seconds.
        /// </summary>
        float rotSpeed = 25;

        int buyActionCode;
        /// <summary>
        /// Press handshake: the Buy button delegate sets 1, and mainMenuUpdate consumes it by
        /// setting 2 so each action runs once even though it is checked every frame. Previous and
        /// Next reset it to 0 so a press does not carry over to another item.
        /// </summary>
        int buyButtonPressed;

        //extended model names switchers
        float oldState;
        bool loading;

        // button names & titles
        string homeBtName = "Home";
        string delBtName = "delete";
        string prevBtName = "prev";
        string nextBtName = "next";
        string packBtName = "Pack";
        string packName = "PackText";
        string restoreBtName = "Restore";
        string restoreBtText = "Restore";
        string titleName = "title";
        string descrName = "descr";
        string titleText = "title";
        string descrText = "descr";
        string addName = "addText";
        string addText = "Any purchase stops adds for all stock models!";
        string statusName = "status";
        string statusText = "status";
        string buyBtName = "buyButton";
        string buyBtText = "";
        /// <summary>
        /// Two slots, for pack offers 0 and 1. mainMenu fills a slot only when that offer is
        /// active, and mainMenuUpdate checks for null before toggling.
        /// </summary>
        GameObject[] pacLabelObject = new GameObject[2];
        GameObject[] pacBtObject = new GameObject[2];

        string price = "";

        // Put here Load Assets and other Init stuff
        void Start()
        {

            // Without a context Start returns before the menu exists; Update repeats the same
            // check each frame before it touches mn.
            ctx = Context.getContext();
            if (ctx == null)
            {
                return;
            }

            // set loading status on load scrren
            loading = false;

            // recheck the internet connection
            if (!ctx.internetConnect)
            {
                // The context's connection state can still be unset at this point, so it is
                // checked again before deciding to reload.
                ctx.checkInternet();
            }

            // if internet was not in the beginning, and now suddenly on load content
            // nexessary since asynch check of internet in Context does not always dtect inet in the beginnig
            if (!ctx.internetConnectOld && ctx.internetConnect)
            { 
              
                // Recording the new state first keeps this one-time reload from repeating on later
                // visits. mainMenuUpdate clears internetConnectOld when the connection drops,
                // which re-arms the reload.
                ctx.internetConnectOld = ctx.internetConnect;
                reloadContent();
            }

            // periodical check for new models

            // period in sec between updates
            int period = 24 * 60 * 60;
            // Seconds since the stored timestamp. For example, a value saved 25 hours ago gives
            // 90000, which exceeds the 86400 of one day and triggers the refresh.
            int secs = 0;  // number of seconds since last save

            // get date of last content saved
            string s = PlayerPrefs.GetString("loadContent");
            // The periodic refresh below runs only once some timestamp exists under this key.
            if (s == null) s = "";

            if (s.Length > 0)
            {
                DateTime now1 = System.DateTime.Now;
                // Parses the text that DateTime.Now.ToString() writes below, so both sides use the
                // device's current culture; a value that cannot be parsed throws and ends Start.
                DateTime dt1 = System.DateTime.Parse(s);
                secs = (int)now1.Subtract(dt1).TotalSeconds;

                // if time passed is over period, update content
                if (secs > period)
                {
                    // The new timestamp is stored before reloading, so the next visit within a day
                    // skips the refresh whatever the reload returns.
                    PlayerPrefs.SetString("loadContent", System.DateTime.Now.ToString());
                    PlayerPrefs.Save();

                    // The local reloadContent, which re-picks gItems and gInd, runs only when the
                    // context reports that a reload happened.
                    if (ctx.reloadContent())
                    { // extra check that there was reload 
                        reloadContent();
                    }

                }
            }

            ctx.resetOrderFlag(gItems);

            rot = Quaternion.identity;
            pos = new Vector3(0f, 0f, 0f);

            // Preview cube, looked up by name; if no object called Cube exists, go stays null and
            // Update skips all texturing.
            go = GameObject.Find("Cube");

            // Browsing starts at the item the context marks as current.
            curInd = gInd;

            // set lake level to the normal level

            ctx.lakeLevel = ctx.sectorStartPos.y;
            ctx.instantiateLandscape();      // load or replace landscape gameObject

            // reset type from models selected initially
            if (type == 0)
            {
                // The category tab returns to the one chosen when the shop was entered, for models
                // or for landscapes.
                modelType = modelTypeStart;
                Debug.Log("PurchaseMenu **** modelTypeStart=" + modelTypeStart);
            }

            // reset type from landscapes selected initially
            if (type == 1)
            {
                modelType = landTypeStart;
                Debug.Log("PurchaseMenu **** landTypeStart=" + landTypeStart);
            }

            // Offers must be loaded before mainMenu reads getPackOffer to lay out the pack
            // buttons.
            ctx.loadPackOffers();

            showPrice = ctx.showPrices();

            // Create User Interfce
            ui = new UIUtil();
            // A non-zero return means the UI could not be created; ui is cleared and mn stays
            // null.
            if (ui.CreateUI() > 0)
            {
                Debug.Log("Unable to init UI - state=" + ui.state);
                ui = null;
                return;
            }

            Debug.Log("UI Created");

            // create the only main menu window 
            mn = new UIMenu[menuNum];
            // Registers mainMenu and mainMenuUpdate as the callbacks of the single menu that
            // Update drives through mn[0].
            mn[0] = new UIMenu(1, mainMenu, mainMenuUpdate, null);

        }

        // load content when there is internet access in the beginning
        void reloadContent()
        {

            if (Context.debugFlag) Debug.Log("******** Internet Access Detected, load all content! ************");

            // After the context reloads, both the list and the index are taken from it again so
            // curInd starts on the context's current entry.
            ctx.loadContent();

            // reset Index counter
            gInd = ctx.curModel;
            // Model list and index are the default; the type checks below override them for
            // landscapes.
            gItems = ctx.modelItems;

            // reset type from models selected initially
            if (type == 0)
            {
                gInd = ctx.curModel;
                gItems = ctx.modelItems;
            }

            // reset type from landscapes selected initially
            if (type == 1)
            {
                gInd = ctx.curLandscape;
                gItems = ctx.landItems;
            }
            if (Context.debugFlag) Debug.Log("******** End load all content! ************");

        }


        // Update is called once per frame
        void Update()
        {

            // The context is fetched again every frame instead of relying on the copy from Start.
            ctx = Context.getContext();
            if (ctx == null)
            {
                return;
            }
            // set boolean for landscape state of loading 
            // to prevent initial gliding effect at landscape selection
            if (type == 1)
            { // 1 - landscapes

                // The flag is raised only on the landscape screen, and only while the context
                // reports a model transition state above 0.
                if (ctx.modelTransState > 0) Context.showAllItems = true;
                else Context.showAllItems = false;
            }
            else
            {
                Context.showAllItems = false;
            }

            // process possible gl fatal error through return key
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // On Android the back key arrives as Escape, so it always returns to the main menu
                // level.
                Application.LoadLevel(Context.LEVEL_MENU);
            }

            pos = new Vector3(4, 0.15f, 0);		
           
			transform.LookAt(pos);

            // if set textre from lsit and check all were downloaded
            if (go != null)
            {
                // Once the item has a texture, the cube shows it and spins. Until then the cube
                // stays still, and the image file is looked for on disk every frame.
                if (gItems[curInd].texture != null)
                {
                    Renderer r = go.GetComponent<Renderer>();
                    r.material.mainTexture = gItems[curInd].texture;
                    go.transform.Rotate(Vector3.up * Time.deltaTime * rotSpeed);

                }
                else
                {
                    // just try to load an image
                    string imageName;

                    // Image file name, for example appID + "." + productIdentifier + ".image.jpg"
                    // in the persistent data folder.
                    imageName = ctx.appID + "." + gItems[curInd].productIdentifier + ".image.jpg";

                    if (FileUtils.FileExists(Application.persistentDataPath, "", imageName))
                    {
                        // LoadImage resizes the texture to the image's own size, so 256x256 RGB24
                        // are only starting values.
                        Texture2D texture = new Texture2D(256, 256, TextureFormat.RGB24, false);

                        byte[] b = FileUtils.ReadAllBytes(FileUtils.cPath1(Application.persistentDataPath) + imageName);
                        texture.LoadImage(b); b = null;
                        gItems[curInd].texture = texture;

                        // clean up other images 
                        for (int i = 0; i < gItems.Length; i++)
                        {
                            // Only the current item's image stays in memory: textures of other
                            // items with loadImageTexture 1.0 are destroyed, and those items
                            // reload from disk when shown again.
                            if (i != curInd && gItems[i].texture != null && gItems[i].loadImageTexture == 1.0f)
                            {
                                UnityEngine.Object.Destroy(gItems[i].texture);
                                gItems[i].texture = null;
                            }
                        }
                    }
                }
            }

            // The menu is driven only after the cube work, so mainMenuUpdate sees the texture
            // state of this frame.
            if (mn != null) mn[0].update(mainMenuFlag);

        }


        void mainMenuUpdate(UIMenu uim)
        {

            // Any exception is logged and the frame's update is abandoned; the whole update runs
            // again on the next frame.
            try
            {

                // if not loaded exit
                if (gItems == null) return;

                // check if after purchase need to exit
                if (loadAction1()) return;

                // set state names
                GameObject xbuyObj = uim.getObject(buyBtName);
                // Objects are looked up by the names given to them in mainMenu, so those names
                // must match.
                Button xbuyBt = uim.getButtonObject(buyBtName);
                GameObject delBt = uim.getObject(delBtName);

                uim.setTText(titleName, gItems[curInd].title);
                uim.setTText(descrName, gItems[curInd].description);

                price = gItems[curInd].formattedPrice;

                // if downloaded, suppress price display;
                if (gItems[curInd].state != 0) price = "";
                if (showPrice == 0) price = "";

                // Base status per item state: 0 In Store or Available depending on membersFlag, 1,
                // 7, 8, 9 and 10 Ready, 2 Downloading, 3 Coming Soon, 4 Download Failed, 5
                // Waiting, 6 Cancelled.
                string xstatusText = "Status: Available";


                // ready to use
                if (gItems[curInd].state == 1)
                {
                    xstatusText = "Status: Ready";
                }

                // show ready not for my models.zip
                if (gItems[curInd].state == 7)
                {
                    xstatusText = "Status: Ready";
                }

                // show avalilable for online store and member's content in contemt state=0
                if (gItems[curInd].state == 0)
                {
                    if (ctx.membersFlag == 0) xstatusText = "Status: In Store";
                    else xstatusText = "Status: Available";
                }

                // for downloading
                if (gItems[curInd].state == 2)
                {
                    xstatusText = "Status: Downloading, Please Wait...";
                }

                if (gItems[curInd].state == 3)
                {
                    xstatusText = "Status: Coming Soon";
                }

                if (gItems[curInd].state == 4)
                {
                    xstatusText = "Status: Download Failed";
                }

                if (gItems[curInd].state == 5)
                {
                    xstatusText = "Status: Waiting to Download";
                }

                if (gItems[curInd].state == 6)
                {
                    xstatusText = "Status: Download Cancelled";
                }

                // if downloaded, sho Ready
                if (gItems[curInd].state == 8)
                {
                    xstatusText = "Status: Downloaded";
                }

                if (gItems[curInd].state == 8)
                {
                    xstatusText = "Status: Ready";
                }

                if (gItems[curInd].state == 9 || gItems[curInd].state== 10)
                {
                    xstatusText = "Status: Ready";
                }

                // Later checks overwrite statusText in order: ordered, no internet, purchases
                // disabled, then members sign-in. For example, with membersFlag 1, membersLogin 0
                // and no connection, an unowned item ends up showing Members Only.
                statusText = xstatusText;

                // overwrite for order is non zero
                if (gItems[curInd].orderState == 1)
                {
                    statusText = "Purchase in Progress";
                    buyBtText = "Ordered";
                }


                // hide purchase buttons during download and when "Waiting to Download"
                if (gItems[curInd].state == 2 || gItems[curInd].state == 5) 
        {
                    // While an item is downloading or waiting, the buy button is hidden, so no
                    // press can reach the actions below.
                    xbuyObj.SetActive(false);
                }
                else
                {
                    xbuyObj.SetActive(true);
                }


                // overwite buttons and statuses/no internet access etc 170102
                // recheck internet connection for buying
                ctx.checkInternet();
                // Offline, only unowned items (state 0) lose the buy button; installed content
                // stays selectable.
                if (!ctx.internetConnect)
                {
                    ctx.internetConnectOld = false;
                    if (gItems[curInd].state == 0) 
                    {
                        statusText = "No Internet connection.\nConnect to Internet to buy this content.";
                        xbuyObj.SetActive(false);
                    }

                }


                // check if purchase is enabled
                if (!ctx.purchaseEnabled && ctx.membersFlag == 0 && gItems[curInd].state == 0)
                {
                    // Applies only in store mode (membersFlag 0) and only to items not yet owned.
                    statusText = "\"In Game Purchases\" are disabled on this device.\nEnable \"In Game Purchases\" in order to buy this content.";
                    xbuyObj.SetActive(false);
                }

                // in case membersFlag = 1 and login is required

                if (ctx.membersFlag == 1 && gItems[curInd].state == 0 && ctx.membersLogin == 0)
                {
                    // In members mode, unowned items need a signed-in user before they can be
                    // ordered.
                    statusText = "Status: Members Only\nSign In required";
                    xbuyObj.SetActive(false);
                }


                // update Add request text
                GameObject addObj = uim.getObject(addName);
                // The ad notice appears only while nothing has been purchased and the shown item
                // is unowned.
                if (ctx.totalPurchased == 0 && gItems[curInd].state == 0)
                {
                    uim.setTText(addName, addText);
                    addObj.SetActive(true);
                }
                else
                {
                    uim.setTText(addName, "");
                    addObj.SetActive(false);

                }

                // The button label is rebuilt every frame from the state: 1, 9 and 10 give
                // Loading, 4 and 6 Retry, 2 Cancel, and 0 Purchase or Order, or Ordered while an
                // order is pending. Below, states 1, 7 and 8 are relabelled Select.
                buyBtText = "";
                if (gItems[curInd].state == 1 | gItems[curInd].state == 9 | gItems[curInd].state == 10) buyBtText = "Loading";
                if (gItems[curInd].state == 4) buyBtText = "Retry";
                if (gItems[curInd].state == 6) buyBtText = "Retry";
                if (gItems[curInd].state == 2) buyBtText = "Cancel";
                if (gItems[curInd].state == 0)
                {
                    if (ctx.membersFlag == 0) buyBtText = "Purchase";
                    else buyBtText = "Order";
                }
                if (gItems[curInd].orderState == 1) buyBtText = "Ordered";

                // display Delete button when imported$ show
                if (gItems[curInd].importedContent == 1)
                {
                    delBt.SetActive(true);
                }
                else
                {
                    delBt.SetActive(false);
                }

                // overwrite titles for read to use, may collide with orders
                if (gItems[curInd].state == 8 || gItems[curInd].state == 7 || gItems[curInd].state == 1)
                {
                    // Selecting a field item (type 2) sets curLandscape and asks the context for a
                    // matching model. Any other item sets curModel and asks for a matching
                    // landscape. loadAction then decides whether to leave the shop.
                    buyBtText = "Select";
                    if (buyButtonPressed == 1)
                    {
                        // The press is marked as consumed before acting, so the selection runs
                        // once per press.
                        buyButtonPressed = 2;
                        buyBtText = "Loading...";

                        if (gItems[curInd].type == 2)
                        {
                            ctx.curLandscape = curInd;
                            ctx.getProperModel();
                        }
                        else
                        {
                            ctx.curModel = curInd;
                            ctx.getProperLandscape();
                        }

                        loadAction();
                    }
                }

                // reset buyAction to retry to get landscape again
                if (gItems[curInd].state == 4 | gItems[curInd].state == 6)
                {
                    if (buyButtonPressed == 1)
                    {
                        // Retry only moves the item back to state 5, Waiting to Download.
                        buyButtonPressed = 2;

                        // reset status to waiting for retry
                        gItems[curInd].state = 5;
                    }
                }

                // cancel download, if download was started before  
                if (gItems[curInd].state == 2)
                {
                    if (buyButtonPressed == 1)
                    {
                        buyButtonPressed = 2;

                        // cancel item download
                        if (gItems[curInd].download != null)
                        {
                            // Disposing the transfer stops it. The state becomes 6 so Retry is
                            // offered, and one download slot is released through dStarted; without
                            // a download object the press is consumed with no change.
                            gItems[curInd].download.Dispose();

                            // set state to download cancelled, to be active again to retry later 1-read to use, 6-download cancelled
                            gItems[curInd].state = 6;

                            // new download freed, can be one more simultaneous download that before
                            ctx.dStarted--;
                        }
                    }
                }

                // purchase on button actions normal state 0
                if (gItems[curInd].state == 0 && buyButtonPressed == 1)
                {
                    // Store mode sends an in-app purchase. Members mode instead opens the web shop
                    // in the browser with the product identifier appended.
                    buyButtonPressed = 2;

                    if (ctx.membersFlag == 0)
                    {
                        // Repeat presses while an order is pending (orderState 1) do nothing.
                        if (gItems[curInd].orderState == 0)
                        {
                            Debug.Log("requested purchase for " + gItems[curInd].productIdentifier);
                            ctx.purchaseItem(gItems[curInd]);
                        }
                    }
                    else
                    {
                        Application.OpenURL("http://shop.example?action1=add&id=" + gItems[curInd].productIdentifier);

                    }
                }


                // do not replace titles for members, paths in context to overwritten to make them orderable
                if (ctx.membersFlag == 0 && ctx.internetConnect && ctx.purchaseEnabled)
                {
                    // Offers that are inactive and flagged 1 are hidden. Active offers are shown
                    // with their title and the price label, but only if mainMenu created their
                    // objects.
                    for (int i = 0; i < ctx.getPackOfferID().Length; i++)
                    {
                        // not active, already ordered
                        if (ctx.getPackOffer()[i] == false && ctx.getPackOfferFlag()[i] == 1)
                        {
                            if (pacLabelObject[i] != null) pacLabelObject[i].SetActive(false);
                            if (pacBtObject[i] != null) pacBtObject[i].SetActive(false);
                        }

                        // active, not ordered
                        if (ctx.getPackOffer()[i])
                        {
                            if (pacLabelObject[i] != null)
                            {
                                pacLabelObject[i].SetActive(true);
                                pacLabelObject[i].GetComponentInChildren<Text>().text = "$19.99";

                            }

                            if (pacBtObject[i] != null)
                            {
                                pacBtObject[i].SetActive(true);
                                // change text to button
                                pacBtObject[i].GetComponentInChildren<Text>().text = ctx.getPackOfferTitle()[i];
                            }
                        }
                    }

                }


                // Texts are written only after every override above has run.
                uim.setTText(statusName, statusText + " " + price);
                uim.setBText(buyBtName, buyBtText);


                // change rot speed 
                if (gItems[curInd].orderState == 1) rotSpeed = 80;

                else if (gItems[curInd].state == 2) rotSpeed = 180;      // cube while downloading file
                else if (gItems[curInd].state == 5) rotSpeed = 110;      // cube while waiting to download
                else rotSpeed = 20;                                      // cube in model view mode

            }
            catch (Exception e)
            {
                Debug.Log("excaption " + e.Message);
            }
        }


        // to light up selected button
        void setBColor(UIMenu uim, int i)
        {

            // All four category buttons go back to white, then "mdl" + i turns yellow; for
            // example, modelType 3 lights mdl3.
            uim.setBColor("mdl1", Color.white);
            uim.setBColor("mdl2", Color.white);
            uim.setBColor("mdl3", Color.white);
            uim.setBColor("mdl4", Color.white);

            uim.setBColor("mdl" + i, Color.yellow);

        }

        // Create Opening Main Menu window and its buttons
        void mainMenu(UIMenu uim)
        {
            // No widgets are created while the catalogue is not loaded.
            if (gItems == null) return;

            ctx = Context.getContext();
            string xType;

            if (gItems[curInd].type == 0) xType = "Model: ";
            if (gItems[curInd].type == 1) xType = "Model: ";
            if (gItems[curInd].type == 2) xType = "Field: ";


            // Rect values go through getX and getY, which return their argument unchanged.
            uim.goList.Add(ui.CreateButton(new Rect(getX(0.01f), getY(0.01f), getX(0.2f), getY(0.1f)), homeBtName, "Home",
                delegate () {Application.LoadLevel(Context.LEVEL_MENU); } ));

            // Restore is offered only in store mode when ctx.getUse() is false. Its delegate only
            // relabels the button and disables it, so it cannot be pressed twice.
            if (ctx.membersFlag == 0 && !ctx.getUse() ) uim.goList.Add(ui.CreateButton(new Rect(getX(0.79f), getY(0.01f), getX(0.2f), getY(0.1f)),
                    restoreBtName, "Restore\nPurchases", delegate () { uim.setBText(restoreBtName, "Restoring Purchases"); Button b = uim.getButtonObject(restoreBtName); b.interactable = false;}));

			// Signed-in members get Sync instead, which sets SignInMenu.menuState to 2 and opens
			// the sign-in level.
			if (ctx.membersFlag == 1 && ctx.membersLogin == 1) 
					uim.goList.Add(ui.CreateButton(new Rect(getX(0.84f), getY(0.01f), getX(0.15f), getY(0.15f)), 
			       restoreBtName, "Sync my\nContent", delegate () 
			       { SignInMenu.menuState = 2; Application.LoadLevel(Context.LEVEL_SIGNIN); }));
			
            uim.goList.Add(ui.CreateText(new Rect(getX(0.17f), getY(0.06f), getX(0.66f), getY(0.1f)), titleName, ""));
            uim.getTextObject(titleName).color = Color.yellow;
            uim.getTextObject(titleName).alignment = TextAnchor.UpperCenter;

            uim.goList.Add(ui.CreateText(new Rect(getX(0.17f), getY(0.14f), getX(0.66f), getY(0.3f)), descrName, ""));
            uim.getTextObject(descrName).alignment = TextAnchor.UpperCenter;



            // Delete removes the item's folder, then copies ctx.modelItems into an array one
            // shorter that skips curInd. For example, with 5 items and curInd 2, new[0..1] =
            // old[0..1] and new[2..3] = old[3..4]. The purchase level is then reloaded so the UI
            // is rebuilt from the static list.
            uim.goList.Add(ui.CreateButton(new Rect(getX(0.4f), getY(0.2f), getX(0.2f), getY(0.09f)), delBtName, "Delete",
            delegate () {
                FileUtils.DeleteDir(gItems[curInd].productLocation, "");

                // deleter record
                int s = ctx.modelItems.Length - 1;
                GameItem[] newItems = new GameItem[s];
                for (int i = 0; i < s; i++)
                {
                    if (i < curInd)
                    {
                        newItems[i] = ctx.modelItems[i];
                    }
                    else
                    {
                        newItems[i] = ctx.modelItems[i + 1];
                    }
                }

                ctx.modelItems = newItems;
                gItems = ctx.modelItems;
                if (ctx.curModel > curInd || ctx.curModel == s) ctx.curModel--;
                gInd = ctx.curModel;

                Application.LoadLevel(Context.LEVEL_PURCHASE);



            }));

            // Previous and Next first re-arm one pending image via retryImageDownload. They then
            // step through gItems filtered by type and modelType and drop any unconsumed press.
            uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.45f), getX(0.2f), getY(0.08f)), prevBtName, "Previous",
                delegate () { retryImageDownload(); curInd = Context.getPrev(gItems, curInd, type, modelType); buyButtonPressed = 0; }));

            uim.goList.Add(ui.CreateButton(new Rect(getX(0.75f), getY(0.45f), getX(0.2f), getY(0.08f)), nextBtName, "Next",
                delegate () { retryImageDownload(); curInd = Context.getNext(gItems, curInd, type, modelType); buyButtonPressed = 0; }));

            // for models
            if (type == 0)
            {
                // Button names follow the modelType number rather than screen order, so setBColor
                // can highlight by number; here Planes is mdl2 even though it is listed first.
                // curInd is stepped back one before getNext is called.
                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.08f)), "mdl2", "Planes",
                    delegate () { modelType = 2; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.08f)), "mdl1", "Helis/Quads",
                    delegate () { modelType = 1; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.08f)), "mdl3", "Boats",
                    delegate () { modelType = 3; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.08f)), "mdl4", "Cars",
                    delegate () { modelType = 4; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));
            }

            // for landscapes
            if (type == 1)
            {
                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.59f), getX(0.2f), getY(0.08f)), "mdl1", "Plane/Heli Fields",
                    delegate () { modelType = 1; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.68f), getX(0.2f), getY(0.08f)), "mdl2", "Heli/Quad Fields",
                    delegate () { modelType = 2; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.77f), getX(0.2f), getY(0.08f)), "mdl3", "Boat Fields",
                    delegate () { modelType = 3; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));

                uim.goList.Add(ui.CreateButton(new Rect(getX(0.05f), getY(0.86f), getX(0.2f), getY(0.08f)), "mdl4", "Car Fields",
                    delegate () { modelType = 4; curInd--; curInd = Context.getNext(gItems, curInd, type, modelType); setBColor(uim, modelType); }));
            }

            // Highlights the tab that matches the modelType chosen in Start.
            setBColor(uim, modelType);

            // display Pack buttons if offers are waiting to be processed

            // height of the button depending on display type
            float bty = 0;

            // Pack buttons appear only in store mode with internet and purchases enabled. Pack 0
            // sits at 0.86 and pack 1 at 0.77, or at 0.68 when showPrice is 2, with the price text
            // placed 0.06 above its button.
            if (ctx.membersFlag == 0 && ctx.internetConnect && ctx.purchaseEnabled)
            {
                for (int i = 0; i < ctx.getPackOfferID().Length; i++)
                {
                    if (ctx.getPackOffer()[i])
                    {

                        if (i == 1)
                        {
                            bty = getY(0.77f);
                            if (showPrice == 2) bty = getY(0.68f);
                        }

                        if (i == 0) bty = getY(0.86f);

                        if (showPrice == 2)
                        {
                            uim.goList.Add(ui.CreateText(new Rect(getX(0.75f), bty - 0.06f, getX(0.2f), getY(0.08f)), packName + i, "$19.99"));
                            pacLabelObject[i] = uim.getObject(packName + i);
                        }

                        if (i == 0)
                        {
                            uim.goList.Add(ui.CreateButton(new Rect(getX(0.75f), bty, getX(0.2f), getY(0.08f)), packBtName + i, ctx.getPackOfferTitle()[i], delegate ()
                            {
                                // Each delegate uses its own constant j, because capturing the
                                // loop variable i would give every button the value i holds after
                                // the loop ends.
                                int j = 0;
                                Debug.Log("ordered special pack " + j);
                                uim.setBText(packBtName + j, "Ordering...");
                                // Marking the offer inactive before buying lets mainMenuUpdate
                                // hide the pack once getPackOfferFlag reports 1.
                                ctx.setPackOffer(j, false);
                                ctx.purchaseSpecialItem(ctx.getPackOfferID()[j]);
                            }));

                            pacBtObject[i] = uim.getObject(packBtName + i);

                        }


                        if (i == 1)
                        {

                            uim.goList.Add(ui.CreateButton(new Rect(getX(0.75f), bty, getX(0.2f), getY(0.08f)), packBtName + i, ctx.getPackOfferTitle()[i], delegate ()
                            {
                                int j = 1;
                                Debug.Log("ordered special pack " + j);
                                uim.setBText(packBtName + j, "Ordering...");
                                ctx.setPackOffer(j, false);
                                ctx.purchaseSpecialItem(ctx.getPackOfferID()[j]);
                            }));

                            pacBtObject[i] = uim.getObject(packBtName + i);

                        }


                    }
                }
            }

            uim.goList.Add(ui.CreateText(new Rect(getX(0.25f), getY(0.73f), getX(0.5f), getY(0.13f)), statusName, statusText));

            // The delegate only raises the flag; mainMenuUpdate performs the action on its next
            // call.
            uim.goList.Add(ui.CreateButton(new Rect(getX(0.4f), getY(0.86f), getX(0.2f), getY(0.08f)), buyBtName, buyBtText,
                delegate () { buyButtonPressed = 1; }));


            // Starts with addText; mainMenuUpdate later shows or hides it every frame.
            uim.goList.Add(ui.CreateText(new Rect(getX(0.1f), getY(0.95f), getX(0.8f), getY(0.05f)), addName, addText));
            uim.getTextObject(addName).alignment = TextAnchor.UpperCenter;


        }
		
        // **** add landscape load here
        bool loadAction1()
        {

            // While the item is in state 10, the 10 is remembered in oldState. When the same
            // screen later sees state 7, it leaves for the main menu and returns true, so
            // mainMenuUpdate stops for that frame.
            if (gItems[curInd].state == 10) // if loading
            {
                oldState = 10;
                return false;
            }

            if (oldState == 10) // if downloaded, reset loading flag
            {
                if (gItems[curInd].state == 7 & oldState == 10)
                {
                    oldState = 0;
                    Application.LoadLevel(Context.LEVEL_MENU);
                    return true;
                }

            }
     
            return false;
        }


        void loadAction()
        {

            // A downloaded item (state 8) moves to state 9 and the loading flag is set; the shop
            // stays open.
            if (gItems[curInd].state == 8)
            {
                gItems[curInd].state = 9;

                oldState = 0;
                loading = true;
            }

            // for Plane/Heli content
            if (gItems[curInd].state == 7)
            {
                // Items in state 7 or 1 go straight to the main menu.
                Application.LoadLevel(Context.LEVEL_MENU);
            }

            // for zips
            if (gItems[curInd].state == 1)
            {
                Application.LoadLevel(Context.LEVEL_MENU);
            }

        }

        // convert percentages
        float getX(float f)
        {
            return f;
        }

        float getY(float f)
        {
            return f;

        }

        void retryImageDownload()
        {

            // Only the first item whose showState is 3 is reset to 0 on each call.
            for (int i = 0; i < gItems.Length; i++)
            {
                if (gItems[i].showState == 3)
                {
                    gItems[i].showState = 0;
                    break;
                }
            }
        }

    }
