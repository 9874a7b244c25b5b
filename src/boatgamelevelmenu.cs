/*
 * Runs the boat scene's on-screen interface with Unity's immediate-mode GUI. Start builds the
 * model and landscape, and Update handles crash respawn, Escape to the menu and the timing of the
 * balloon-pop challenge. OnGUI draws the layer for the current game type. The challenge goes from
 * waiting for Start, to timing while unpopped balloons remain, to finished with lap and best times
 * shown, and addBaloon and popBaloon keep the counts. The default layer draws menu and reset
 * buttons, wind and speed readouts in mph, and stick help panels until input is seen.
 */
using UnityEngine;


/// <summary>
/// Boat game level menu.
/// 
/// </summary>
public class BoatGameLevelMenu : MonoBehaviour
{
	private Context ctx;
	
	float menuState=Context.G_DEFAULT;
	/// <summary>
	/// Layout uses a virtual 600 by 400 space that OnGUI scales to the real screen.
	/// </summary>
	private float natWidth   = 600f;
	private float natHeight  = 400f;
	
	private Quaternion rot; 
	private Vector3 pos;
	
	
	bool  stickMoved;
	/// <summary>
	/// -1 means no crash countdown. handleModelCrash sets it to 0 and reloads the play level once
	/// it passes 3 seconds.
	/// </summary>
	float time=-1;
	
	int balPop=0;
	int balTot=0;
	
	int timeSec=0;
	float timeSecF=0;
	float lapTime=0;
	
	/// <summary>
	/// Challenge phase: 0 waiting for Start, 1 timing, 2 finished.
	/// </summary>
	float start=0;
	
	/// <summary>
	/// Static, so it keeps its value across level reloads within the same run; 999 means no
	/// finished run yet.
	/// </summary>
	static float bestTime=999;
	
	/// <summary>
	/// 1 shows the stick help panels. Any panel press or detected stick input sets it to 0, where
	/// it stays for the scene; the balloon layer sets it to 0 every frame.
	/// </summary>
	float flag=1;
	
	
	ScreenShot pic=new ScreenShot();
	
	
	void Start()
	{
		start=0;
		ctx=Context.getContext();
		
		if (ctx == null)
		{
			return;
		}
		
		ctx.instantiateModel();
		ctx.instantiateLandscape();

		timeSecF=0;

	}
	
	void Update()
	{
		ctx=Context.getContext();
		
		if (ctx == null)
		{
			return;
		}
		
		if (ctx.ctl == null)
		{
			return;
		}
		
		handleModelCrash();
		
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		
		menuState=ctx.gType;
		
		// The timer only advances while balloons remain, and the run ends on the first frame with
		// none left, copying the time into lapTime and bestTime when it is lower.
		if(start==1)
		{
			if(balTot-balPop>0)
				timeSecF+=Time.deltaTime;
		}
		if(start==1 && balTot-balPop<=0)
		{
			start=2;
			lapTime=timeSecF;
			if(lapTime<bestTime) { bestTime=lapTime; }
		}
		
		timeSec=(int)timeSecF;
	}
	
	
	void OnGUI()
	{
		if (ctx == null)
		{
			return;
		}
		
		// Scales getX/getY coordinates to the screen; on a 1200 by 800 screen each virtual unit is
		// 2 pixels on both axes.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity,
		                           new Vector3(Screen.width / natWidth, Screen.height / natHeight, 1));
		
		ctx.updateResolution();
		
		// Any other game type draws nothing.
		if(menuState==Context.G_DEFAULT) { OnGUI_Default(); return;  }
		if(menuState==Context.G_BALPOP1) { OnGUI_Balpop1(); return;  }
		
	}
	
	
	public void addBaloon(int i)
	{
		balTot++;
	}
	
	public void popBaloon(int i)
	{
		balPop++;
	}
	
	private void OnGUI_Balpop1()
	{
		flag=0;
		
		if(start==0)
		{
			ctx.ctl.LockThrottle(-1,1); // locks the throttle, or sets back to normal
		}
		if(start==0)
		{
			
			GUI.Label(new Rect(getX(0.30f), getY(0.70f),  getX(0.40f), getY(0.10f)),"Goal: Pop all baloons for the fastest time!");
			
			// Pressing Start resets the timer and calls LockThrottle with new arguments before
			// timing begins.
			if (GUI.Button(new Rect(getX(0.40f), getY(0.80f),  getX(0.20f), getY(0.10f)), "Start"))
			{
				start=1;
				timeSecF=0;
				ctx.ctl.LockThrottle(-0.5f,0);
			}
		}
		
		if(start==2)
		{
			string bestText=string.Empty;
			string resetText=" - Reset for new run.";
			
			if(bestTime != 999) { bestText=" Best time="+bestTime.ToString("0.00"); }
			
			GUI.Label(new Rect(getX(0.35f), getY(0.70f),  getX(0.40f), getY(0.10f)),"Your time="+lapTime.ToString("0.00")+bestText);
			
		}
		
		
		float secf=(int)(timeSecF*100);
		secf/=100;
		
		if(start==1)
		{
			GUI.Button(new Rect(getX(0.30f), getY(0.80f),  getX(0.40f), getY(0.10f)),
			           "Total="+balTot+" Popped="+balPop+" Seconds="+timeSecF.ToString("0.00"));
		}
		
		// The default buttons and readouts are drawn on top; flag is 0 here, so the help panels
		// are skipped.
		OnGUI_Default();
	}
	
	
	private void OnGUI_Default()
	{
		
		if (GUI.Button(new Rect(getX(0.01f), getY(0.01f),  getX(0.10f), getY(0.10f)), "Menu"))
		{
			
			
			Application.LoadLevel(Context.LEVEL_MENU);
		}
		
		
		if (GUI.Button(new Rect(getX(0.86f), getY(0.01f),  getX(0.10f), getY(0.10f)), "Reset"))
		{
			
			Application.LoadLevel(Context.LEVEL_PLAY);
		}
		
		
		if(ctx.curWind>0.1f  && ctx.showWindsock)
		{
			float ts=ctx.windVect.magnitude;
			
			
			// m/s times 3600/1000 gives km/h, and times 0.621371 gives mph. For example, 10 m/s is
			// 36 km/h, or 22.37 mph, which the next two lines truncate to 22.3.
			ts=ts*3600*0.621371f/1000f;
			
			ts=(int)(ts*10);
			ts/=10;
			
			GUI.Label(new Rect(getX(0.36f), getY(0.90f), getX(0.10f), getY(0.10f)),""+ts+"\nmph");
			
		}
		
		
		// Speed is shown only above 23 frames per second and with the close camera option on.
		if(ctx.modelObject!=null && ctx.fps>23 && ctx.showCloseCam)
		{
			float s=ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude;
			
			
			s=s*3600*0.621371f/1000f;
			
			s=(int)(s*10);
			s/=10;
			
			GUI.Label(new Rect(getX(0.58f), getY(0.90f), getX(0.10f), getY(0.10f)),""+s+"\nmph");
			
		}
		
		
		if(flag==0) { return; }
		
		string leftText=string.Empty;
		string rightText=string.Empty;
		
		if(ctx.controlMode==1)
		{
			leftText="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Rudder";
			rightText="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
		}
		
		if(ctx.controlMode==2)
		{
			leftText="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Rudder";
			rightText="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
		}
		
		if(ctx.controlMode==3)
		{
			leftText="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Elevator\nSideways - Ailerons";
			rightText="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Throttle\nSideways - Rudder";
		}
		
		if(ctx.controlMode==4)
		{
			leftText="Left Stick Control Area\n\nThumb slide here to move the left stick.\n\nUp/Down - Throttle\nSideways - Ailerons";
			rightText="Right Stick Control Area\n\nThumb slide here to move the right stick.\n\nUp/Down - Elevator\nSideways - Rudder";
		}
		
		
		// For boats, control modes 5 and 6 replace the stick texts with steering and throttle
		// areas on opposite sides.
		if(ctx.mType==Context.M_BOAT)
		{
			
			if(ctx.controlModeBoat==5)
			{
				leftText="Rudder Control Area\n\nSlide sideways controls steering";
				rightText="Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			
			if(ctx.controlModeBoat==6)
			{
				rightText="Rudder Control Area\n\nSlide sideways controls steering";
				leftText="Throttle Control Area\n\nSlide Up/Down controls Throttle";
			}
			
		}
		
		// On the two checked operating system strings, axis 3 away from its rest value hides the
		// help; the first check also treats -1 as rest.
		if(SystemInfo.operatingSystem.IndexOf("Windows")>=0 &&
		   ctx.ctl.getAxis(3)!=0 && ctx.ctl.getAxis(3)!=-1) { flag=0;}
		
		if(SystemInfo.operatingSystem.IndexOf("Mac OS X")>=0 &&
		   ctx.ctl.getAxis(3)!=0) { flag=0;}
		
		
		// When the controller state is 2, input on axis 3 (other than 0 or -1) or on axes 1, 2 or
		// 4 hides the help, and so does tapping the notice button.
		if(ctx.ctl.mogaConnected==2)
		{
			
			if(ctx.ctl.getAxis(3)!=0 &&
			   ctx.ctl.getAxis(3)!=-1) { flag=0;}
			else if(ctx.ctl.getAxis(1)!=0 ||
			        ctx.ctl.getAxis(2)!=0 || 
			        ctx.ctl.getAxis(4)!=0 ) { flag=0;}
			
			if(GUI.Button(new Rect(getX(0.20f), getY(0.10f),  getX(0.60f), getY(0.20f)), 
			              "MOGA Controller Detected\n\nTip: Trim or control the throttle onscreen.")) { flag=0;}
		}
		
		// The panels are buttons, so a tap anywhere in either one dismisses the help.
		if(GUI.Button(new Rect(getX(0.01f), getY(0.39f),  getX(0.40f), getY(0.60f)), leftText)) { flag=0;}
		if(GUI.Button(new Rect(getX(0.59f), getY(0.39f),  getX(0.40f), getY(0.60f)), rightText)) { flag=0;}
		
		
	}
	
	
	
	/// <summary>
	/// Clamps the fraction to 0..1 and returns virtual units, so 0.40 gives 240.
	/// </summary>
	private float getX(float f)
	{
		
		if(f<0) { f=0;}
		if(f>1) { f=1;}
		
		
		return natWidth*f;
	}
	
	private float getY(float f)
	{
		if(f<0) { f=0;}
		if(f>1) { f=1;}
		
		return natHeight*f;
	}
	
	/// <summary>
	/// When crashFlag is 1, swaps the model for its crashed version at the same position and
	/// rotation, destroying the separate shadow object first. crashFlag becomes 2 so this runs
	/// once, and after more than 3 seconds the play level reloads. Without a crashed model only the
	/// countdown starts.
	/// </summary>
	protected void handleModelCrash()
	{
		if(ctx.modelObject!=null && ctx.crashFlag==1)
		{
			
			if(ctx.getModelC(ctx.curModel)!=null )
			{
				
				
				rot = ctx.modelObject.transform.rotation;
				pos = ctx.modelObject.transform.position;
				
				Shadow shadow =ctx.modelObject.GetComponent<Shadow>();
				
				if(shadow!=null && shadow.shadow!=null)
				{
					GameObject.Destroy(shadow.shadow);
				}
				
				
				GameObject.Destroy(ctx.modelObject);
				
				Object result = Object.Instantiate<GameObject>(ctx.getModelC(ctx.curModel), pos, rot);
				
				result.name="ModelObject";
				
				if(Context.debugFlag) { Debug.Log("Loaded crashed model "+result.name); }
				
				
				time=0;
				ctx.crashFlag=2; // handled
				
			}else{
				
				time=0;
				ctx.crashFlag=2; // handled
				
			}
			
			
		}
		
		if(time>=0)
		{
			time+=Time.deltaTime;
			if(time>3)
			{
				
				time=0;
				Application.LoadLevel(Context.LEVEL_PLAY);
			}
			
		}
	}
	
	
	
}
