/*
 * Turns the control values of other parts into one output value per channel, in one of two ways
 * chosen by controlMode. Mode 4 is a four-motor mixer: FixedUpdate reads aileron, elevator,
 * throttle and rudder sources each physics step, applies the enabled assists (level, height, turn,
 * drift, cyclic angle PIDs), and runs each axis through its AxisGyro; getControlData then splits
 * the cached results into front-left, front-right, back-left and back-right outputs for channels 1
 * to 4. The other modes combine two sources (input1, input2) with link ratios inside
 * getControlData and clamp the result to -1..1. findControllingPart must wire the sources and
 * Start must load parameters before FixedUpdate produces anything useful.
 */
using UnityEngine;
using System;

public class SimMixer: SimPart {
        public SimMixer (string t, string n) : base (t, n)
	{
		
		
	}
	
	/// <summary>
	/// Wraps the same backing field that findControlledPart compares against, so a name and type
	/// set here decide which PhysicsPart that search selects.
	/// </summary>
	public string controlledPartName{
		get{return controlledPartName_;}
		set{controlledPartName_= value;}	
	}
	
	public string controlledPartType{
		get{return controlledPartType_;}
		set{controlledPartType_= value;}	
	}
	
	/// <summary>
	/// Filled by findControlledPart when a part's name and type both match; stays null until then.
	/// </summary>
	public PhysicsPart controlledPart{
		get{return controlledPart_;}
		set{controlledPart_= value;}	
	}
	
	public void Awake(){
		
	}

	/// <summary>
	/// Each getParamNum or getParamVal call gets the field's current value along with its key, so
	/// the initialisers further down are what reach the parameter source for every setting.
	/// setPIDGain runs last so the PID gains are in place before the first FixedUpdate.
	/// </summary>
	public void Start(){
		
		base.Start ();

		if (debug == 1) {
			Debug.Log("start mixer name="+name);
		}
		transformType = pr.getParamNum(transformType, "transformType");
		
		input1Chanel= pr.getParamNum(input1Chanel, "input1Chanel");
		input1Name =  pr.getParamVal(input1Name, "input1Name");
		input1Type =  pr.getParamVal(input1Type, "input1Type");
		
		input2Chanel= pr.getParamNum(input2Chanel, "input2Chanel");
		input2Name =  pr.getParamVal(input2Name, "input2Name");
		input2Type =  pr.getParamVal(input2Type, "input2Type");
		
		linkRatio1= pr.getParamNum(linkRatio1, "linkRatio1");
		linkRatio2= pr.getParamNum(linkRatio2, "linkRatio2");
		
		controlMode= pr.getParamNum(controlMode, "controlMode");
		mode1LowSpeedMPH= pr.getParamNum(mode1LowSpeedMPH, "mode1LowSpeedMPH");
		mode1HighSpeedMPH= pr.getParamNum(mode1HighSpeedMPH, "mode1HighSpeedMPH");
		mode1LinkRatio= pr.getParamNum(mode1LinkRatio, "mode1LinkRatio");
		
		inputAChanel= pr.getParamNum(inputAChanel, "inputAChanel");
		inputAName =  pr.getParamVal(inputAName, "inputAName");
		inputAType =  pr.getParamVal(inputAType, "inputAType");
		
		inputEChanel= pr.getParamNum(inputEChanel, "inputEChanel");
		inputEName =  pr.getParamVal(inputEName, "inputEName");
		inputEType =  pr.getParamVal(inputEType, "inputEType");
		
		inputTChanel= pr.getParamNum(inputTChanel, "inputTChanel");
		inputTName =  pr.getParamVal(inputTName, "inputTName");
		inputTType =  pr.getParamVal(inputTType, "inputTType");
		
		inputRChanel= pr.getParamNum(inputRChanel, "inputRChanel");
		inputRName =  pr.getParamVal(inputRName, "inputRName");
		inputRType =  pr.getParamVal(inputRType, "inputRType");
		
		AenableControlMix =  pr.getParamNum( AenableControlMix, "AenableControlMix");
		AenableHeadingHoldMix =  pr.getParamNum( AenableHeadingHoldMix, "AenableHeadingHoldMix");
		AgyroControlGain =  pr.getParamNum( AgyroControlGain, "AgyroControlGain");
		AgyroHeadingHoldGain =  pr.getParamNum( AgyroHeadingHoldGain, "AgyroHeadingHoldGain");
		AgyroRateGain =  pr.getParamNum( AgyroRateGain, "AgyroRateGain");
		AheadingHoldMaxRotationsPerSec =  pr.getParamNum( AheadingHoldMaxRotationsPerSec, "AheadingHoldMaxRotationsPerSec");
		AheadingHoldRangeDegree =  pr.getParamNum( AheadingHoldRangeDegree, "AheadingHoldRangeDegree");
		AresolutionMaxRotationsPerSec =  pr.getParamNum( AresolutionMaxRotationsPerSec, "AresolutionMaxRotationsPerSec");
		AresolutionMinRotationsPerSec =  pr.getParamNum( AresolutionMinRotationsPerSec, "AresolutionMinRotationsPerSec");
		AreverseDirection = pr.getParamNum( AreverseDirection, "AreverseDirection");
		AsoftwareVersion =  pr.getParamNum( AsoftwareVersion, "AsoftwareVersion");
		
		EenableControlMix =  pr.getParamNum( EenableControlMix, "EenableControlMix");
		EenableHeadingHoldMix =  pr.getParamNum( EenableHeadingHoldMix, "EenableHeadingHoldMix");
		EgyroControlGain =  pr.getParamNum( EgyroControlGain, "EgyroControlGain");
		EgyroHeadingHoldGain =  pr.getParamNum( EgyroHeadingHoldGain, "EgyroHeadingHoldGain");
		EgyroRateGain =  pr.getParamNum( EgyroRateGain, "EgyroRateGain");
		EheadingHoldMaxRotationsPerSec =  pr.getParamNum( EheadingHoldMaxRotationsPerSec, "EheadingHoldMaxRotationsPerSec");
		EheadingHoldRangeDegree =  pr.getParamNum( EheadingHoldRangeDegree, "EheadingHoldRangeDegree");
		EresolutionMaxRotationsPerSec =  pr.getParamNum( EresolutionMaxRotationsPerSec, "EresolutionMaxRotationsPerSec");
		EresolutionMinRotationsPerSec =  pr.getParamNum( EresolutionMinRotationsPerSec, "EresolutionMinRotationsPerSec");
		EreverseDirection = pr.getParamNum( EreverseDirection, "EreverseDirection");
		EsoftwareVersion =  pr.getParamNum( EsoftwareVersion, "EsoftwareVersion");
		
		RenableControlMix =  pr.getParamNum( RenableControlMix, "RenableControlMix");
		RenableHeadingHoldMix =  pr.getParamNum( RenableHeadingHoldMix, "RenableHeadingHoldMix");
		RgyroControlGain =  pr.getParamNum( RgyroControlGain, "RgyroControlGain");
		RgyroHeadingHoldGain =  pr.getParamNum( RgyroHeadingHoldGain, "RgyroHeadingHoldGain");
		RgyroRateGain =  pr.getParamNum( RgyroRateGain, "RgyroRateGain");
		RheadingHoldMaxRotationsPerSec =  pr.getParamNum( RheadingHoldMaxRotationsPerSec, "RheadingHoldMaxRotationsPerSec");
		RheadingHoldRangeDegree =  pr.getParamNum( RheadingHoldRangeDegree, "RheadingHoldRangeDegree");
		RresolutionMaxRotationsPerSec =  pr.getParamNum( RresolutionMaxRotationsPerSec, "RresolutionMaxRotationsPerSec");
		RresolutionMinRotationsPerSec =  pr.getParamNum( RresolutionMinRotationsPerSec, "RresolutionMinRotationsPerSec");
		RreverseDirection = pr.getParamNum( RreverseDirection, "RreverseDirection");
		RsoftwareVersion =  pr.getParamNum( RsoftwareVersion, "RsoftwareVersion");
		
		autoLevelCoef = pr.getParamNum( autoLevelCoef, "autoLevelCoef");
		autoTurnControl = pr.getParamNum( autoTurnControl, "autoTurnControl");
		autoHeightControl = pr.getParamNum( autoHeightControl, "autoHeightControl");
		autoDriftCoef = pr.getParamNum( autoDriftCoef, "autoDriftCoef");
		autoDriftCtlZoneCoef = pr.getParamNum( autoDriftCtlZoneCoef, "autoDriftCtlZoneCoef");
		autoCyclicControl = pr.getParamNum( autoCyclicControl, "autoCyclicControl");

		setPIDGain();
	}
	
	/// <summary>
	/// Gains are fixed here and not read from parameters; vSpeedPID.pGain is raised to 1 again on
	/// every height-control step in FixedUpdate.
	/// </summary>
	private void setPIDGain(){
		vSpeedPID.iGain=0.1f;
		vSpeedPID.dGain=0.1f;
		vSpeedPID.pGain=0.1f;
		
		vLevelPID.iGain=0.1f;
		vLevelPID.dGain=0.1f;
		vLevelPID.pGain=0.1f;
		
		xPID.iGain=0.002f;
		xPID.dGain=0.002f;
		xPID.pGain=0.002f;
		
		yPID.iGain=0.005f;
		yPID.dGain=0.01f;
		yPID.pGain=0.01f;
		
		zPID.iGain=0.002f;
		zPID.dGain=0.002f;
		zPID.pGain=0.002f;
		
		
		xDriftPID.iGain=0.2f;
		xDriftPID.dGain=0.2f;
		xDriftPID.pGain=0.2f;
		
		zDriftPID.iGain=0.01f;
		zDriftPID.dGain=0.01f;
		zDriftPID.pGain=0.01f;
	}
	
	public void Update(float dt){
	}

	/// <summary>
	/// Inputs are sampled on every step whatever the mode, so getControlData in the two-input modes
	/// sees values from the latest physics step. A source that was never matched keeps its last
	/// value, which is 0 by default.
	/// </summary>
	public void FixedUpdate(float fdt){
		
		if (controllingPart1 != null) {
			controlData1 =  controllingPart1.getControlData(input1Chanel);
		}
		if (controllingPart2 != null) {
			controlData2 =  controllingPart2.getControlData(input2Chanel);
		}
		if (controllingPartA != null) {
			controlDataA =  controllingPartA.getControlData(inputAChanel);
		}
		if (controllingPartE != null) {
			controlDataE =  controllingPartE.getControlData(inputEChanel);
		}
		if (controllingPartT != null) {
			controlDataT =  controllingPartT.getControlData(inputTChanel);
		}
		if (controllingPartR != null) {
			controlDataR =  controllingPartR.getControlData(inputRChanel);
		}
		
		// Everything below computes the drone-mode axis outputs (aCtl, eCtl, rCtl, tCtl); other
		// modes only need the cached inputs.
		if (controlMode != 4f) {
			return;
		}
		// vAng is refreshed before the assists because the cyclic step compares stick targets
		// against these angles in degrees.
		vAng =  calcEilerAngles();
		aTmp1 = controlDataA;
		eTmp1 = controlDataE;
		rTmp1 = controlDataR;
		tTmp1 = controlDataT;
		
		// Throttle passes straight through unless height control replaces it below.
		tCtl=tTmp1;
		// Extra scale for the aileron target angle in the cyclic step: a full stick of 1 asks for
		// 1*90*2 = 180 degrees on that axis against 90 for elevator.
		float cpa = 2;
			// Levelling is applied only when cyclic angle control is off, and it shifts aTmp1 and
			// eTmp1 before the turn and drift assists read them.
			if (autoLevelCoef > 0 && autoCyclicControl == 0) {
				this.coning();
			}
			if (autoHeightControl == 1) {
				float speedCorr = 0;
				float c = 0;
				float current_y_vel = 0;
				// The throttle stick is mapped to a target vertical speed through msVal/msPts:
				// sticks within -0.2..0.2 give 0, so the craft holds height; 0.6 gives 0 +
				// 6*((0.6-0.2)/(1-0.2)) = 3.
				float hct = getCurveValue(tTmp1, msVal, msPts);
				if (hct != 0) {
					spdOld = hct;
				} else {
					// The current height is latched only on the step where the target speed falls
					// to zero from a nonzero value; while the stick stays centred, vLevelPID gets
					// the error from that latched height.
					if (spdOld != 0) {
						spdOld = 0;
						spdSave = mctx.gameObject.transform.position.y;
					}
					// c stays 0 whenever a nonzero target speed is requested, so the level PID
					// adds only while holding height.
					c = vLevelPID.updatePID((spdSave - mctx.gameObject.transform.position.y), mctx.gameObject.transform.position.y);
				}
				current_y_vel = mctx.body.velocity.y;
				vSpeedPID.pGain = 1f;
				// Speed error is target minus actual vertical velocity, and the PID output is
				// doubled before it is added to the height term.
				speedCorr = 2f * vSpeedPID.updatePID((hct-current_y_vel), current_y_vel);
				tCtl = speedCorr+c;
				// Throttle is clamped to -1..1, the range getControlData expects for the
				// collective.
				if (tCtl>1) {
					tCtl=1;
				}
				if (tCtl<-1) {
					tCtl=-1;
				}
			}
			
			// Adds coordinated-turn mixing; it acts only when cyclic angle control is also on.
			if (autoTurnControl == 1 && autoCyclicControl == 1) {
				// Velocity is converted to the body's local axes: z is the forward speed and x the
				// sideways speed.
				float ff = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity).z;
				float ss = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity).x;
				float gain = 1;
				// The sign of the mix flips with the direction of sideways motion.
				if (ss > 0) {
					gain = -1;
				}
				float zoneSize = 3;
				// Forward speed is clamped to ±3 and scaled to -1..1; at 1.5 the factor (1-|ff|)
				// is 0.5, so half the aileron input is added to rudder, and at 3 or more none is.
				if (ff > zoneSize) {
					ff = zoneSize;
				}
				if (ff < -zoneSize) {
					ff = -zoneSize;
				}
				ff = ff / zoneSize;
				rTmp1 = rTmp1 + gain*aTmp1*(1-Math.Abs(ff))*1;
				// The elevator is reduced by the aileron magnitude with the same sign flip,
				// whatever the forward speed.
				eTmp1 = eTmp1 - Math.Abs(aTmp1)*gain*1;
			}
		
			// Drift damping pushes against local velocity, but only while the sticks are near
			// centre.
			if (autoDriftCoef > 0) {
			Vector3 d = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity);
			float windowSize = autoDriftCtlZoneCoef;
			// A zero or negative window is raised to 0.001 so the divisions below stay finite.
			if (windowSize <= 0) {
				windowSize = 0.001f;
			}
			float de = Math.Abs(eTmp1);
			float da = Math.Abs(aTmp1);
			float xzone = 3;
			float zzone = 3;
			float xSpd = d.x;
			float ySpd = d.z;
			// Both local speeds are clamped to ±3 and scaled to -1..1.
			if (xSpd > xzone) {
				xSpd = xzone;
			}
			if (xSpd < -xzone) {
				xSpd = -xzone;
			}
			if (ySpd > zzone) {
				ySpd = zzone;
			}
			if (ySpd < -zzone) {
				ySpd = -zzone;
			}
			xSpd = xSpd / xzone;
			ySpd = ySpd / zzone;
			if (de > windowSize) {
				de = windowSize;
			}
			if (da > windowSize) {
				da = windowSize;
			}
			// Each stick gets a weight of 1 at centre, falling to 0 at the window edge: with
			// window 0.1 and elevator 0.05 the weight is 1-0.05/0.1 = 0.5.
			de = 1-de/windowSize;
			da = 1-da/windowSize;
			// The smaller weight wins, so moving either stick to the window edge switches the
			// correction off.
			float co = Math.Min(de, da);
			// Lateral speed feeds elevator and forward speed feeds aileron, scaled by the weight
			// and autoDriftCoef; this applies only with cyclic angle control.
			if (autoCyclicControl == 1) {
				eTmp1 = eTmp1+xSpd*co*autoDriftCoef;
				aTmp1 = aTmp1+ySpd*co*autoDriftCoef;
			}
		}
			
		// Stick values become target angles in degrees and the PIDs are driven by the gap to the
		// current Euler angle, so their outputs replace the stick values given to the gyros.
		if (autoCyclicControl == 1) {
			eTmp1=zPID.updatePID(eTmp1*90-vAng.z, vAng.z);
			aTmp1=xPID.updatePID(aTmp1*90*cpa+vAng.x, -vAng.x);
		}
		// Rotation rates in rotations per second are multiplied by 2π to give radians per second,
		// and the hold range in degrees by 2π/360 to give radians. The X and Y axes pass the
		// negated local angular velocity, Z passes it unchanged.
		aCtl = gyroX.updateGyroAxis(AsoftwareVersion,fdt, aTmp1, -mctx.localAngularVelocity.x, 
		                            AresolutionMinRotationsPerSec*pi2, 
		                            AresolutionMaxRotationsPerSec*pi2,
		                            AheadingHoldMaxRotationsPerSec*pi2,
		                            AheadingHoldRangeDegree*pi2/360,
		                            
		                            AgyroControlGain,
		                            AgyroRateGain,
		                            AgyroHeadingHoldGain,
		                            AenableControlMix,
		                            AenableHeadingHoldMix);
		                            
		eCtl = gyroZ.updateGyroAxis(EsoftwareVersion,fdt, eTmp1, mctx.localAngularVelocity.z, 
		                            EresolutionMinRotationsPerSec*pi2, 
		                            EresolutionMaxRotationsPerSec*pi2,
		                            EheadingHoldMaxRotationsPerSec*pi2,
		                            EheadingHoldRangeDegree*pi2/360,
		                            
		                            EgyroControlGain,
		                            EgyroRateGain,
		                            EgyroHeadingHoldGain,
		                            EenableControlMix,
		                            EenableHeadingHoldMix);
		
		rCtl = gyroY.updateGyroAxis(RsoftwareVersion,fdt, rTmp1, -mctx.localAngularVelocity.y, 
		                            RresolutionMinRotationsPerSec*pi2, 
		                             RresolutionMaxRotationsPerSec*pi2,
		                            RheadingHoldMaxRotationsPerSec*pi2,
		                            RheadingHoldRangeDegree*pi2/360,
		                            
		                            RgyroControlGain,
		                            RgyroRateGain,
		                            RgyroHeadingHoldGain,
		                            RenableControlMix,
		                            RenableHeadingHoldMix);                                            	
	}
	
		/// <summary>
		/// Piecewise-linear lookup in which p holds ascending input points and c the output at each
		/// point. Null arrays, arrays of different lengths or empty arrays return the input
		/// unchanged, and inputs outside the end points are held at the end outputs.
		/// </summary>
		private float getCurveValue(float f, float[] c, float[] p) {
	
		if (c == null) {
			return f;
		}
		if (p == null) {
			return f;
		}
		int n = c.Length;
		if (n != p.Length) {
			return f;
		}
		if (n == 0) {
			return f;
		}
		if (n == 1) {
			return p[0];
		}
		if (f >= p[n - 1]) {
			return c[n - 1];
		}
		if (f <= p[0]) {
			return c[0];
		}
		// The first point above f picks the segment between i-1 and i; the end checks above ensure
		// i is at least 1 here.
		for (int i = 0; i < n; i++) {
			if (f < p[i]) {
				f = c[i - 1] + (c[i] - c[i - 1]) * ((f - p[i - 1]) / (p[i] - p[i - 1]));
				return f;
			}
		}
		return f;
	}
	
	
	/// <summary>
	/// Levelling assist that tilts the aileron and elevator commands against the body's tilt, using
	/// the components of world-up seen in local axes.
	/// </summary>
	private void coning(){
		if (mctx == null) {
			return;
		}
		Vector3 dd = new Vector3(0,1,0);
		dd = mctx.gameObject.transform.InverseTransformDirection(dd);
		
		Vector3 dd2 = new Vector3(0,1,0);
		// Vector3.Angle returns 0..180 degrees, here the tilt between the body's up axis and world
		// up.
		float dval = Vector3.Angle(dd, dd2);
		// Between 60 and 120 degrees of tilt no correction is made; beyond 120 the correction
		// applies again.
		if (Math.Abs(dval)>60 && Math.Abs(dval)<120) {
			return;
		}
		aTmp1 = aTmp1-dd.z*autoLevelCoef;
		eTmp1 = eTmp1-dd.x*autoLevelCoef;
	}
	
	/// <summary>
	/// Unity returns Euler angles in 0..360. x and z are mapped to -180..180, and y is shifted by a
	/// further -90: 300 becomes -60 and then -150, and 0 becomes -90.
	/// </summary>
	private Vector3 calcEilerAngles() {
		Vector3 e = mctx.gameObject.transform.eulerAngles;
		if (e.x > 180) {
			e.x -= 360;
		}
		if (e.y > 270) {
			e.y -= 360;
		}
		e.y -= 90;
		if (e.z > 180) {
			e.z -= 360;
		}
		return e;
	}
	
	/// <summary>
	/// Together with msPts this is the throttle-to-vertical-speed curve used by height control: ±6
	/// at full stick and 0 across the -0.2..0.2 band.
	/// </summary>
	private float[] msVal = new float[] { -6,  0,  0,  6 };
	private float[] msPts = new float[] { -1,  -0.2f,  0.2f,  1 };
	
	/// <summary>
	/// In mode 4 with a model context, the channel picks one motor output; any channel other than 1
	/// to 4 gives 0. Without the context, mode 4 falls through to the two-input path.
	/// </summary>
	public override float getControlData(float channel){
		if (controlMode == 4f) {
			if(mctx != null) {
				//collective input is -1..1
				//and speed is 0..1
				float s = (tCtl+1)*0.5f;
				float limit = 1;
				if (s < 0.25) {
					limit = s;
				}
				// Each motor is the collective plus a signed sum of aileron, elevator and rudder,
				// scaled by s so the corrections fade to nothing at minimum collective. With tCtl
				// 0 and aCtl 0.2, s is 0.5: front-left and back-left get -0.1, front-right and
				// back-right 0.1.
				flVal = ( tCtl+(-aCtl-eCtl+rCtl)*s); //front left
				frVal = ( tCtl+(aCtl-eCtl-rCtl)*s); //front right
				blVal = ( tCtl+(-aCtl+eCtl-rCtl)*s); //back left
				brVal = ( tCtl+(aCtl+eCtl+rCtl)*s); //back right
				float transParam = 1;
				if (transformType == ModelControl.TRANSFORM_DRONE_ENG) {
					transParam = mctx.transDroneEngine;
				}
				
				// Scaling is applied to value+1, so an output of -1 stays -1 for any transParam,
				// and other values move in proportion.
				if (channel == 1) {
					return (flVal+1)*transParam-1;
				} else if (channel == 2) {
				   	return (frVal+1)*transParam-1;
			   	} else if (channel == 3) {
				   	return (blVal+1)*transParam-1;
				} else if (channel == 4) {
				   	return (brVal+1)*transParam-1;
			   	}
				return 0;
			}
					
		}
		// Default mix, which modes 1, 3, 5 and 6 overwrite; for any other mode this is the value
		// that gets clamped and returned.
		cval = linkRatio1*controlData1 + linkRatio2*controlData2;
				
		if (debug == 1) {
			Debug.Log("SimMixer "+name+" cval="+cval+" ch1="+input1Chanel+" in1="+ controlData1+
				       " ch2="+input2Chanel+ " in2="+ controlData2+" controlMode="+controlMode);
		}
		
		// Mode 1 ignores the inputs and maps the body's speed to -1..1 across the low..high
		// window: with low 0, high 40 and 10 mph, the result is 10*2/40-1 = -0.5, then multiplied
		// by mode1LinkRatio.
		if (controlMode == 1 && mctx != null) {
			//speed range adjust
			try{
				float s = mctx.body.velocity.magnitude;
				s = s * 2.2369f; //m/s to mph
				// Demo mode pins the speed at the high end, giving +1 times the ratio.
				if (mctx.ctx.demoMode > 0) {
					s = mode1HighSpeedMPH;
				}
				if (s < mode1LowSpeedMPH) {
					s = mode1LowSpeedMPH;
				}
				if (s > mode1HighSpeedMPH) {
					s = mode1HighSpeedMPH;
				}
				// A window of 0.1 mph or less leaves the default mix in place and avoids dividing
				// by a tiny span.
				if(Math.Abs(mode1HighSpeedMPH-mode1LowSpeedMPH) > 0.1f) {
					cval = (s-mode1LowSpeedMPH)*2/(mode1HighSpeedMPH-mode1LowSpeedMPH)-1;
					cval = cval*mode1LinkRatio;
				}
				// Only NaN is unequal to itself, so a NaN result becomes 0.
				if (cval != cval) {
					cval = 0;
				}
			} catch (Exception ee){
				Debug.Log(ee.Message);
			}
		}
		
		//use controlData2 as tuning
		if (controlMode == 3) {
			// Mode 3 scales input 1 by an amplitude between |linkRatio2| (capped at 1) and 1, set
			// by input 2: ratio 0.4 and input 2 at 0 give tune 0.5, amplitude 0.4+0.5*0.6 = 0.7.
			float absAmp = Math.Abs(linkRatio2);
			float tune = (controlData2+1)/2f; //0..1
			
			// A negative ratio reverses the direction of the tuning input.
			if (linkRatio2 < 0) {
				tune = (-controlData2+1)/2f; //0..1
			}
			if (absAmp > 1) {
				absAmp = 1;
			}
			tune = tune * (1-absAmp);
			absAmp = absAmp+tune;
			cval = linkRatio1*controlData1*absAmp;
		}
		
		if (controlMode == 5) {
			// Mode 5 blends from linkRatio1 at input 1 = -1 to linkRatio2 at +1, then adds input
			// 2; at 0 it is their average plus input 2.
			float rv = (controlData1+1)*0.5f;
			
			cval = (1-rv)*linkRatio1 + rv*linkRatio2+ controlData2 ;
		}
		
		if (controlMode == 6) {
			// Mode 6 gives linkRatio1 at input 1 = -1 and 0 at +1, plus input 2 times linkRatio2.
			cval = linkRatio1*(1-(controlData1+1)*0.5f) + linkRatio2*controlData2;
		}
		
		// Every non-drone result is clamped to -1..1.
		if (cval > 1) {
			cval = 1;
		}
		
		if (cval < -1) {
			cval = -1;
		}
		if (debug == 1) {
			Debug.Log ("SimMixer "+name+" ch="+channel+" ret="+ cval + " controlData1="+controlData1 +" controlData2="+controlData2 );
		}
		return cval;
	}
	
	/// <summary>
	/// Every entry is checked against all six source name and type pairs, and a later match
	/// overwrites an earlier one. Matched entries are cast to SimPart, so a match that is not a
	/// SimPart throws InvalidCastException.
	/// </summary>
	public override void findControllingPart(ControlDataInterface[] parts) {
		if (parts == null) { return;}
		for(int i=0; i<parts.Length; i++) {
			if (parts[i].name==input1Name && parts[i].type==input1Type) {
				controllingPart1 = (SimPart)parts[i];
			}
			if (parts[i].name==input2Name && parts[i].type==input2Type) {
				controllingPart2 = (SimPart)parts[i];
			}
			if (parts[i].name==inputAName && parts[i].type==inputAType) {
				controllingPartA = (SimPart)parts[i];
			}
			if (parts[i].name==inputEName && parts[i].type==inputEType) {
				controllingPartE = (SimPart)parts[i];
			}
			if (parts[i].name==inputTName && parts[i].type==inputTType) {
				controllingPartT = (SimPart)parts[i];
			}
			if (parts[i].name==inputRName && parts[i].type==inputRType) {
				controllingPartR = (SimPart)parts[i];
			}
		}
	}
	
	private float input1Chanel= 1;
	//name of source
	private string input1Name = "none";
	//type of source
	private string input1Type = "none";
	
	
	
	private float input2Chanel= 1;
	//name of source
	private string input2Name = "none";
	//type of source
	private string input2Type = "none";
	//output value = (in1*ratio1+in2*ratio2)
	private float linkRatio1 = 1;

	private float linkRatio2 = 1;
	private float controlData1;
	private float controlData2;
	private float mode1LinkRatio;
	/// <summary>
	/// Selects the mixing rule: 4 is the motor mixer, and 1, 3, 5 and 6 are the variants in
	/// getControlData.
	/// </summary>
	private float controlMode;
	private float mode1LowSpeedMPH;
	/// <summary>
	/// With the low end at 0, the mode 1 window defaults to 0..0.5 mph, just wide enough to pass
	/// the 0.1 span check.
	/// </summary>
	private float mode1HighSpeedMPH = 0.5f;
	
	//Angular
	private float inputAChanel= 1;
	//name of source
	private string inputAName = "none";
	//type of source
	private string inputAType = "none";
	
	private float inputEChanel= 1;
	//name of source
	private string inputEName = "none";
	//type of source
	private string inputEType = "none";
	
	private float inputTChanel= 1;
	//name of source
	private string inputTName = "none";
	//type of source
	private string inputTType = "none";
	
	private float inputRChanel= 1;
	//name of source
	private string inputRName = "none";
	//type of source
	private string inputRType = "none";
	private string controlledPartName_="";
	private string controlledPartType_="";
	
	private PhysicsPart controlledPart_;
	
	public void Close(){
	}
	
	/// <summary>
	/// Matches on both name and type; if several parts match, the last one is kept, and each match
	/// is logged.
	/// </summary>
	public void findControlledPart(PhysicsPart[] parts) {
		if (parts == null) { return;}
		for(int i=0; i<parts.Length; i++) {
			if (parts[i].name==controlledPartName_ && parts[i].type==controlledPartType_) {
				controlledPart_= parts[i];
				Debug.Log("Servo "+name+" controls wingsurface " + controlledPart_.name);
			}
		}
	}
	
	private float inputChanel;
	
	private SimPart controllingPart1;
	private SimPart controllingPart2;	
	
	private float controlDataA;
	private float controlDataE;
	private float controlDataT;
	private float controlDataR;
	
	private ControlDataInterface controllingPartA;
	private ControlDataInterface controllingPartE;
	private ControlDataInterface controllingPartT;
	private ControlDataInterface controllingPartR;
	
	private float AenableControlMix;
	private float AenableHeadingHoldMix = 0.2f;
	private float AgyroControlGain = 0.6f;
	private float AgyroHeadingHoldGain;
	private float AgyroRateGain = 0.9f;
	private float AheadingHoldMaxRotationsPerSec = 2;
	private float AheadingHoldRangeDegree = 30;
	private float AreverseDirection;
	private float AresolutionMaxRotationsPerSec = 5;
	/// <summary>
	/// A near-zero minimum rate, converted to radians per second like the others before reaching
	/// the gyro.
	/// </summary>
	private float AresolutionMinRotationsPerSec = 0.0000001f;
	private float AsoftwareVersion = 2;
	
	private float EenableControlMix;
	private float EenableHeadingHoldMix = 0.2f;
	private float EgyroControlGain = 0.6f;
	private float EgyroHeadingHoldGain;
	private float EgyroRateGain = 0.9f;
	private float EheadingHoldMaxRotationsPerSec = 2;
	private float EheadingHoldRangeDegree = 30;
	private float EreverseDirection;
	private float EresolutionMaxRotationsPerSec = 5;
	private float EresolutionMinRotationsPerSec = 0.0000001f;
	private float EsoftwareVersion = 2;
	
	private float RenableControlMix;
	private float RenableHeadingHoldMix = 0.2f;
	private float RgyroControlGain = 0.6f;
	private float RgyroHeadingHoldGain;
	private float RgyroRateGain = 0.9f;
	private float RheadingHoldMaxRotationsPerSec = 2;
	private float RheadingHoldRangeDegree = 30;
	private float RreverseDirection;
	private float RresolutionMaxRotationsPerSec = 5;
	private float RresolutionMinRotationsPerSec = 0.0000001f;
	private float RsoftwareVersion = 2;
	
	private float autoHeightControl;
	private float autoTurnControl;
	private float autoDriftCoef;
	private float autoDriftCtlZoneCoef = 0.1f;
	private float autoCyclicControl;
	private float autoLevelCoef;
	
	/// <summary>
	/// PID instances keep their state between calls, so each axis or assist needs its own
	/// controller.
	/// </summary>
	PIDController vSpeedPID = new PIDController();
	PIDController vLevelPID = new PIDController();
	PIDController xPID = new PIDController();
	PIDController yPID = new PIDController();
	PIDController zPID = new PIDController();
	PIDController xDriftPID = new PIDController();
	PIDController zDriftPID = new PIDController();
	
	Vector3 vAng = new Vector3();
	
	/// <summary>
	/// spdSave is the height latched when the throttle returned to centre, and spdOld the last
	/// nonzero target speed that marks that moment.
	/// </summary>
	private float spdSave;
	private float spdOld;
	private float cval;
	private float flVal;
	private float frVal;
	private float blVal;
	private float brVal;
	private float selHeight = 1;
	private float eCtl;
	private float aCtl;
	/// <summary>
	/// aCtl, eCtl, rCtl and tCtl are written by FixedUpdate and read by getControlData in mode 4.
	/// </summary>
	private float tCtl;
	private float rCtl;
	
	private float eTmp1;
	private float aTmp1;
	private float tTmp1;
	private float rTmp1;
	
	private AxisGyro gyroX = new AxisGyro("X-Axis");
	private AxisGyro gyroY = new AxisGyro("Y-Axis");
	private AxisGyro gyroZ = new AxisGyro("Z-Axis");
	/// <summary>
	/// Factor that turns rotations into radians in the gyro calls.
	/// </summary>
	private float pi2 = Mathf.PI*2;
}
