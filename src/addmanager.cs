/*
 * Drives banner and interstitial adverts through the mobile ads library. The constructor picks ad
 * unit strings and an option keyword from the context's model and app type, and readAddParams may
 * then replace the timing and frequency defaults from a matching option line. Update runs once per
 * frame. It picks a plays-per-advert frequency from total use time and removes all ads when there
 * are purchases or the frequency is zero. It keeps one interstitial request open, shows it once
 * loadCount reaches the frequency and the ad has loaded, and switches the banner on and off on a
 * timer. The interstitial event handlers move addState and reset loadCount.
 */
using UnityEngine;
using System;

using GoogleMobileAds.Api;

public class AddManager
{
	/// <summary>
	/// Recomputed on every Update from the three time bands below; 0 means no adverts in that band.
	/// </summary>
	public float addFreq; //num plays per advert

	/// <summary>
	/// The three timeInt/addFreq pairs are consecutive bands of total use time in seconds. With the
	/// defaults, under 900 s uses 5, under 1800 s uses 3, under 3600 s uses 2, and beyond that
	/// Update uses 1.
	/// </summary>
	public float timeInt1=15*60; //15 min
	public float addFreq1=5;

	public float timeInt2=15*60; //15 min
	public float addFreq2=3;

	public float timeInt3=30*60; //30 min
	public float addFreq3=2;
	
	public float bannerRotTime=55; //secs
	public float bannerPauseTime=5; //secs
	/// <summary>
	/// Banner cycle timer in seconds. Negative values are the pause with no banner, and 0 up to
	/// bannerRotTime is the showing window, so starting at -5 holds back the first banner for 5
	/// seconds.
	/// </summary>
	private float bannerTime=-5;

	public float interstitualShown=0;
	public float bannerShown=0;
	/// <summary>
	/// Setting this to 1 makes the next Update push the timer past bannerRotTime, so the banner is
	/// destroyed and a pause begins.
	/// </summary>
	public float hideBanner=0;

	private string bannerAppId= "ca-app-pub-3940256099942544/6300978111"; //test ad unit
	private string interAppId= "ca-app-pub-3940256099942544/1033173712"; //test ad unit


	private string bannerAppIdTest= "ca-app-pub-3940256099942544/6300978111"; //test ad unit
	private string interAppIdTest= "ca-app-pub-3940256099942544/1033173712"; //test ad unit


	Context ctx;
	
	BannerView bannerView=null;
	InterstitialAd interstitual=null;
	/// <summary>
	/// Set to 1 while an interstitial request is open or its ad is waiting to be shown, so Update
	/// does not create another; cleared when the ad is shown or fails to load.
	/// </summary>
	float interRequested=0;
	
	AdRequest adRequest=null;
	
	/// <summary>
	/// Moves from requested (Update) to loaded (load handler) to presented (Update), and back to
	/// the request state on close or failure.
	/// </summary>
	public float addState=0;
	public float ADD_STATE0=0; //request new add
	public float ADD_STATE1=1; //add requested
	public float ADD_STATE2=2; //add loaded
	public float ADD_STATE3=3; //add presented

	public float ADD_STATE4=4;
	
	/// <summary>
	/// Nothing in this class increases it. Update compares it with addFreq, and the close and
	/// failure handlers set it back to 0.
	/// </summary>
	public float loadCount=0;
	private float[] addParams;
	private string addOpt;
	private string addKeyword;

	/// <summary>
	/// Each if below is independent. IAP app types get ad unit strings and a keyword, while FULL
	/// heli and plane get empty strings and keep addKeyword null. Any combination not listed also
	/// keeps the keyword null, which turns readAddParams and Update into no-ops.
	/// </summary>
	public AddManager(Context c)
	{
		ctx=c;

		Debug.Log("add manager created ------------------------");

		addKeyword=null;

		if(ctx.modelType==Context.APP_HELI && ctx.appType==Context.APP_IAP)
		{
			bannerAppId= "YOUR_HELI_BANNER_AD_UNIT_ID"; //replace with your ad unit id

			interAppId="YOUR_HELI_INTERSTITIAL_AD_UNIT_ID";
			addKeyword="andrHeliAP";
		}


		if(ctx.modelType==Context.APP_PLANE && ctx.appType==Context.APP_IAP)
		{
			bannerAppId= "YOUR_PLANE_BANNER_AD_UNIT_ID"; //replace with your ad unit id
			interAppId="YOUR_PLANE_INTERSTITIAL_AD_UNIT_ID";
			addKeyword="andrPlaneAP";
		}


		if(ctx.modelType==Context.APP_BOATS && ctx.appType==Context.APP_IAP)
		{
			bannerAppId= "YOUR_BOAT_BANNER_AD_UNIT_ID"; //replace with your ad unit id
			interAppId="YOUR_BOAT_INTERSTITIAL_AD_UNIT_ID";

			addKeyword="andrBoatAP";
		}
		
		
		if(ctx.modelType==Context.APP_ALL && ctx.appType==Context.APP_IAP)
		{
			bannerAppId= "YOUR_ALL_BANNER_AD_UNIT_ID"; //replace with your ad unit id
			interAppId="YOUR_ALL_INTERSTITIAL_AD_UNIT_ID";

			addKeyword="andrAllAPAP";
		}
		
		
		if(ctx.modelType==Context.APP_HELI && ctx.appType==Context.APP_FULL)
		{
			bannerAppId=string.Empty; 
			interAppId=string.Empty; 
		}

		if(ctx.modelType==Context.APP_PLANE && ctx.appType==Context.APP_FULL)
		{
			bannerAppId=string.Empty; 
			interAppId=string.Empty; 
		}

		// Must run after the keyword is chosen, because it returns at once when the keyword is
		// null.
		readAddParams();
	}
	
	private  void readAddParams()
	{
		if(addKeyword==null) { return ; }

		string ss="default addparams "+timeInt1+" "+addFreq1+" "+timeInt2+" "+addFreq2+" "+timeInt3+" "+addFreq3+" "+bannerRotTime;
			
		Debug.Log("Add Keyword="+addKeyword+" "+ss);
		
		if(ctx.optionLines==null)
		{
			Debug.Log("optionLines is null, using default values");
		}

		if(ctx.optionLines!=null)
		{
		for(int i=0;i<ctx.optionLines.Length;i++)
		{
		// A line matches if the keyword appears anywhere in it, and every matching line is applied
		// in turn, so the last one wins. Substring drops the first keyword-length characters, so
		// the keyword is expected at the start, e.g. "andrHeliAP 600 4 900 3 1800 2 45 5".
		if(ctx.optionLines[i].IndexOf(addKeyword)>=0)
		{
			Debug.Log("FOUND!!! keyword="+addKeyword);
			
			addOpt=ctx.optionLines[i].Substring(addKeyword.Length);
			
			Debug.Log("get "+addKeyword+" string="+addOpt);
			
			addParams=stringToFloats(addOpt);
			
			string res=string.Empty;
			
			// res only carries a status message, and it is replaced below whenever values are
			// applied.
			if(addParams==null)
			{
				res="Bad addparams. Expecting 8 numbers";
			}else if(addParams.Length<8)
			{
				res="params="+addParams.Length+" expecting 8";
			}else{
				res="8 add params accepted";
			}
			
			// Seven numbers are enough and the eighth, the banner pause, is optional. Tokens that
			// failed to parse arrive as -999, so the clamps below turn such times and frequencies
			// into 0.
			if(addParams!=null && addParams.Length>=7)
			{
				timeInt1=addParams[0];
				addFreq1=addParams[1];
				timeInt2=addParams[2];
				addFreq2=addParams[3];
				timeInt3=addParams[4];
				addFreq3=addParams[5];
				bannerRotTime=addParams[6];
				if(addParams.Length>=8) { bannerPauseTime=addParams[7]; }
				
				if(timeInt1<0) { timeInt1=0; }
				if(timeInt2<0) { timeInt2=0; }
				if(timeInt3<0) { timeInt3=0; }
				
				// A rotation of 0 or less is kept and makes Update keep the banner off; positive
				// values under 10 are raised to 10 seconds.
				if(bannerRotTime>0 && bannerRotTime<10) { bannerRotTime=10; }
				
				if(addFreq1<0) { addFreq1=0; }
				if(addFreq2<0) { addFreq2=0; }
				if(addFreq3<0) { addFreq3=0; }
				
				res="loaded "+addKeyword+" "+timeInt1+" "+addFreq1+" "+timeInt2+" "+addFreq2+" "+timeInt3+" "+addFreq3+" "+bannerRotTime+" "+bannerPauseTime;
				
				Debug.Log("Reading ADD options: "+res);
			}
		}
		}
		}
	}
	
	
	/// <summary>
	/// Splits on spaces and drops empty entries, so "  5  3 " gives [5, 3]; null or blank input
	/// returns null. Invariant culture makes '.' the decimal separator on any device locale. A
	/// token that fails to parse stays -999 instead of discarding the whole list.
	/// </summary>
	public float[] stringToFloats(string s)
	{
		if(s==null) { return null; }
		
		s=s.Trim();
		string[] sa=s.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		
		if(sa==null) 	{ return null; }
		if(sa.Length==0) 	{ return null; }
		

		float[] ff=new float[sa.Length];
		for(int i=0;i<ff.Length;i++)
		{
			ff[i]=-999;
			try
			{
				ff[i]=float.Parse(sa[i], System.Globalization.CultureInfo.InvariantCulture);
			}catch(Exception){}
		}
		
		return ff;
	}
	
	/// <summary>
	/// dt is the frame time in seconds. A negative sceneId, the context's no-ads switch or a null
	/// keyword skips all ad work.
	/// </summary>
	public  void Update(float dt, float sceneId, bool showInterstit)
	{
		if(sceneId<0) { return; }
		
		if(ctx.showNoAdds) { return ; }
		
		if(addKeyword==null) { return ; }
		
		float totPurch=ctx.totalPurchased;
		float totTime=ctx.getTotalUseTime();
		
		// addTest 1 swaps in test purchase and time values and also overwrites the ad unit fields
		// with the test units for the rest of the session; addTest 2 swaps only the values.
		if(ctx.addTest==1) { totPurch=ctx.addTestTotalPurch; totTime=ctx.addTestTotalTime;
		
			bannerAppId=bannerAppIdTest;
			interAppId=interAppIdTest;
		}
		if(ctx.addTest==2) { totPurch=ctx.addTestTotalPurch; totTime=ctx.addTestTotalTime;
			
		}		
		
		// The band bounds are cumulative. With the defaults, totTime 1200 s is not under 900 but
		// is under 1800, so addFreq becomes addFreq2 = 3.
		if(totTime<timeInt1) 															{ addFreq=addFreq1; }
		else if(totTime<(timeInt1+timeInt2)) 	{ addFreq=addFreq2; }
		else if(totTime<(timeInt1+timeInt2+timeInt3)) 	{ addFreq=addFreq3; }													
		else																{ addFreq=1; }

		// Purchases or a zero frequency remove the ads only when the current model's
		// importedContent is 0; otherwise the ads carry on.
		if(ctx.getModelGameItem(ctx.curModel).importedContent==0)
		{
		if(totPurch>0 || addFreq==0)
		{
			DestroyBanner();
			if(interstitual!=null)
			{
				interstitual.Destroy();
				interstitual=null;
			}
			return ;
		}
		}
		
		if(adRequest==null)
		{
			adRequest=CreateAdRequest();
		}

		
		// Only one interstitial is requested at a time. After a successful load interstitual is
		// non-null, so this block does not run again until the close or failure handler nulls it.
		if(interstitual==null && interRequested==0)
		{
			interRequested=1;
			ctx.addMan.addState=ctx.addMan.ADD_STATE1;
			adRequest=CreateAdRequest();
			
			RequestInterstitial(adRequest);
		
			Debug.Log("request inter loadCount="+loadCount);
		}
		
		if(showInterstit)
		{
			Debug.Log("-----------showInterstit=true  loadCount="+loadCount+" addFreq="+addFreq);
			if(addFreq>0)
			{
			if(ctx.addMan.loadCount>=addFreq)
			{
				Debug.Log("atempt to play inter loadCount="+loadCount+" ctx.addMan.addState="+ctx.addMan.addState);
				// Shows only in the loaded state; otherwise nothing happens until a later call
				// with showInterstit. Clearing interRequested lets a new request start once the
				// close handler has nulled interstitual.
				if(ctx.addMan.addState==ctx.addMan.ADD_STATE2)
				{
					ctx.addMan.addState=ctx.addMan.ADD_STATE3;
					ctx.addMan.ShowInterstitial();
					interRequested=0;
					Debug.Log("load inter loadCount="+loadCount);
				}
			}
			}
		}

		if(hideBanner==1)
		{
			hideBanner=0;
			bannerTime=bannerRotTime+1;
		}
		bannerTime+=dt;
		
		// With the defaults the timer runs from -5 to 0 with no banner, then from 0 to 55 with the
		// banner built once; past 55 the banner is destroyed and the timer reset to -5, giving a
		// 60 s cycle.
		if(bannerRotTime>0)
		{		
			if(bannerTime<0)
			{
			}
			else if(bannerTime>bannerRotTime)
			{
				bannerTime=-bannerPauseTime;
				DestroyBanner();
			}
			else
			{
				if(bannerView==null) { CreateBanner(); }
			}
			
		}else{
			DestroyBanner();
		}

	}
	
	/// <summary>
	/// Does nothing when there is no banner, so Update can call it on every frame.
	/// </summary>
	public void DestroyBanner()
	{
		if(bannerView!=null)
		{
			bannerView.Destroy();
			bannerView=null;
			bannerShown=0;
			Debug.Log("Remove banner");
		}
	}

/// <summary>
/// Uses the shared adRequest, which Update creates before any path that reaches this call.
/// </summary>
public  void CreateBanner()
{
	if(bannerView==null)
	{
		buildBanner(adRequest);
		Debug.Log("Create banner");
	}
}

private void buildBanner(AdRequest adr)
{
    // Create a smart banner at the top of the screen.
    bannerView = new BannerView(bannerAppId, AdSize.SmartBanner, AdPosition.Top);

    // Adds listeners for ad events.
    bannerView.OnAdLoaded += HandleAdLoaded;
    bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
    bannerView.OnAdLoaded += HandleAdOpened;
    bannerView.OnAdClosed += HandleAdClosed;
    bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

    // Load a banner ad.
    bannerView.LoadAd(adr);

    Debug.Log("Load Banner"); 
}

    /// <summary>
    /// Builds a request with no targeting options set.
    /// </summary>
    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
                .Build();
    }



    public  void ShowInterstitial()
    {
        if (interstitual.IsLoaded())
        {
            interstitual.Show();
        }else
		{
            Debug.Log("Interstitial is not ready yet");
		}
    }


    /// Loads the ad.
    
    private  void RequestInterstitial(AdRequest adr)
    {
        // Create an interstitial.
        interstitual = new InterstitialAd(interAppId);

        // Register for ad events.
        interstitual.OnAdLoaded += HandleInterstitialLoaded;
        // Each request makes a new InterstitialAd with its own handlers; the failure and close
        // handlers destroy it and reset the request flags.
        interstitual.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitual.OnAdOpening += HandleInterstitialOpened;
        interstitual.OnAdClosed += HandleInterstitialClosed;
        interstitual.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        

        // Load an interstitial ad.
        interstitual.LoadAd(adr);
    }


// Called when an ad request has successfully loaded.
    public  void HandleAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received");
        
        bannerShown=0;
    }

    // Called when an ad request failed to load.
    public  void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
        
        bannerShown=0;
    }

    // Called when an ad is shown.
    public  void HandleAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleAdOpened event received");
		bannerShown=1;
    }

    // Called when the ad is closed.
    public  void HandleAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleAdClosed event received");
        bannerShown=0;
    }

    // Called when the ad click caused the user to leave the application.
    public  void HandleAdLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeftApplication event received");
        bannerShown=0;
    }



    public  void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialLoaded event received");
        // The loaded state is what lets Update show the ad on the next call with showInterstit.
        ctx.addMan.addState=ctx.addMan.ADD_STATE2;
		interstitualShown=0;
    }

    public  void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
        
        // Destroying the ad and clearing interRequested make the next Update request a fresh
        // interstitial, and loadCount starts counting again from 0.
        ctx.addMan.addState=ctx.addMan.ADD_STATE0;
		interstitual.Destroy();
		interstitual=null;
		interRequested=0;
		
		ctx.addMan.loadCount=0;
		
		interstitualShown=0;
    }

    public  void HandleInterstitialOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialOpened event received");
		interstitualShown=1;
    }

    public  void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialClosed event received");
        
        // Nulling interstitual lets Update request the next ad (interRequested was already cleared
        // when the ad was shown), and resetting loadCount means the next interstitial waits
        // another addFreq plays.
        ctx.addMan.addState=ctx.addMan.ADD_STATE0;
        interstitual.Destroy();
		interstitual=null;
        
        ctx.addMan.loadCount=0;
        
        interstitualShown=0;
    }

    public  void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleInterstitialLeftApplication event received");
		interstitualShown=0;
    }
}
