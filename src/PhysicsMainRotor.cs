/*
 * Each physics step this reads aileron and elevator values from matched control parts. It feeds
 * those values and the body's angular velocity into a flybar object, subtracts the flybar's X and
 * Z angles from the inputs, and pushes the result onto the rigidbody as paired vertical forces
 * plus a hub offset force. Cyclic strength scales with the ratio of current to maximum rotor RPM.
 * findControllingPart has to run before FixedUpdate or both controls stay at zero. The summed
 * control size also sets a drag factor that adjustPropTorque reads, and a visual disk tilt is
 * rebuilt each step from body rotation rates.
 */
using System;
using UnityEngine;

public class PhysicsMainRotor : PhysicsTailRotor {
    /// <summary>
    /// Flybar state carried from step to step; FixedUpdate updates it once per step and then reads
    /// its angles for the Hiller correction.
    /// </summary>
    private readonly PhysicsFlyBar pFlyBar = new PhysicsFlyBar();
	[SerializeField] private float inputAileChanel = 1;                           
	[SerializeField] private string inputAileName = "none";                      
	[SerializeField] private string inputAileType = "none";                      
	[SerializeField] private float inputElevChanel = 1;                              
	[SerializeField] private string inputElevName = "none";                      
	[SerializeField] private string inputElevType = "none";                      
	[SerializeField] private float propDragAdjustment = 0.5f; // adj for torque	
	[SerializeField] private float visualRotorDiskTiltCoef = 1f;
	[SerializeField] private float visualRotorConningCoef = 1f;
	[SerializeField] private float cyclicDragCoef = 1f;
	[SerializeField] private float bladeFlapCoef = 0.8f;
	[SerializeField] private float bladeFlapDegree = 3f;
	[SerializeField] private float flybarTiltAngle = 30f;
	[SerializeField] private float flybarHillerCoef = 0.5f;
	[SerializeField] private float flybarPaddleCoef = 1f;
	[SerializeField] private float flybarWeightCoef = 1f;
	[SerializeField] private float cyclicForceCoef = 1f;

	private float controlData1;
	private float controlData2;

	public PhysicsMainRotor() { 
		type="mainrotor";
		name="noname";
	}
	/// <summary>
	/// Type and name go to the base constructor and are then set again here, so these values hold
	/// after construction.
	/// </summary>
	public PhysicsMainRotor(string t, string n) : base(t,n) { 
		type=t;
		name=n;
	}

    private float elevControl;
	private float ailControl;
	/// <summary>
	/// Null until findControllingPart finds a part whose name and type both match; while null, the
	/// matching control keeps its last value, which starts at zero.
	/// </summary>
	private  ControlDataInterface controllingPartAile;
	private  ControlDataInterface controllingPartElev;

	// Unity specific state

	private float mainRotorStep;
	private float rotXOld;
	private float rotZOld;


	/// <summary>
	/// Ranges from 0 to 0.5*cyclicDragCoef; FixedUpdate sets it each step and adjustPropTorque
	/// reads it.
	/// </summary>
	private float cyclicDragForce;

	private Vector3 mainRotTilt_;

	public Vector3 mainRotorTilt {
		get { return mainRotTilt_;  }
		set { mainRotTilt_  = value;  }
}


	/// <summary>
	/// Has no serialized default; Init reads it from the parameter record, and it scales the hub
	/// flex forces in applyCyclicForces.
	/// </summary>
	private float rotorFlexCoef;
	private float rotFlexCoef;
	private float pi2 = 6.2831855f;

	public void Start() {
		base.Start();
	}

	public override void Init() { 
		base.Init();
		inputAileChanel = pr.getParamNum (inputAileChanel, "inputAileChanel");
		inputAileName = pr.getParamVal (inputAileName, "inputAileName");
		inputAileType = pr.getParamVal (inputAileType, "inputAileType");
		inputElevChanel = pr.getParamNum (inputElevChanel, "inputElevChanel");
		inputElevName = pr.getParamVal (inputElevName, "inputElevName");
		inputElevType = pr.getParamVal (inputElevType, "inputElevType");
		visualRotorDiskTiltCoef = pr.getParamNum (visualRotorDiskTiltCoef, "visualRotorDiskTiltCoef");
		visualRotorConningCoef = pr.getParamNum(visualRotorConningCoef, "visualRotorConningCoef");
		cyclicDragCoef = pr.getParamNum (cyclicDragCoef, "cyclicDragCoef");
		cyclicForceCoef = pr.getParamNum (cyclicForceCoef, "cyclicForceCoef");
		rotorFlexCoef = pr.getParamNum (rotorFlexCoef, "rotorFlexCoef");
		flybarTiltAngle= pr.getParamNum(flybarTiltAngle, "flybarTiltAngle");
		flybarHillerCoef = pr.getParamNum (flybarHillerCoef, "flybarHillerCoef");
		flybarPaddleCoef = pr.getParamNum (flybarPaddleCoef, "flybarPaddleCoef");
		flybarWeightCoef = pr.getParamNum (flybarWeightCoef, "flybarWeightCoef");
		bladeFlapCoef = pr.getParamNum (bladeFlapCoef, "bladeFlapCoef");
		bladeFlapDegree = pr.getParamNum (bladeFlapDegree, "bladeFlapDegree");


		if (debug == 1) { 
			Debug.Log("PhysicsMainRotor: Init: "+name);
		}

	}

	/**
	 * This method checks all ControlData types looking for 
	 * parts which have the same name as what this part asked 
	 * for.
	 * 
	 * A helicopter's rotor will look for aellerton and elevator inputs
	 * from controls. A fixedWing will look for aileron inputs from controls.
	 * 
	 * Multiple transform classes within a model may receive input from the
	 * same control task, modulated by each type's individual settings.
	 */
	public override void findControllingPart(ControlDataInterface[] parts) {
		base.findControllingPart(parts);
		if (debug == 1) { 
			Debug.Log ("PhysicsMainRotor: findControllingPart: "+
				" looks for "+inputAileName+" "+inputAileType+
				" and "+inputElevName+" "+inputElevType);

		}
	   	if (parts == null) {
			return;
		}

		// Every part is checked, so if several match, the last one in the array wins; aileron and
		// elevator may resolve to the same part and be read on different channels.
		for (int j=0; j<parts.Length; j++) { 

			if (parts[j].name == inputAileName && parts[j].type == inputAileType) {
				controllingPartAile = parts[j];
				if (debug == 1) { 
					Debug.Log ("main rotor aile control found: tr name="+name+" inputAileName="+inputAileName+" inputAileType="+inputAileType);
				}
			}

			if (parts[j].name == inputElevName && parts[j].type == inputElevType) {
				controllingPartElev = parts[j];
				if (debug == 1) { 
					Debug.Log ("main rotor elev control found: tr name="+name+" inputElevName="+inputElevName+" inputElevType="+inputElevType);
				}
			}

		}
	}


	void FixedUpdate() {
		base.FixedUpdate();

		fdt = Time.fixedDeltaTime;


		if (controllingPartAile != null) {
			ailControl = -controllingPartAile.getControlData(inputAileChanel);
		} 

		if (controllingPartElev != null) {
			elevControl = controllingPartElev.getControlData(inputElevChanel);
		} 

		if (debug == 2) { 
			string ctrlPartAileFound=string.Empty;
			string ctrlPartElevFound=string.Empty;
			if (controllingPartAile != null) {
				ctrlPartAileFound = "Found:";
			} else { 
				ctrlPartAileFound = "Not Found:";
			}
			if (controllingPartElev != null) {
				ctrlPartElevFound = "Found:";
			} else { 
				ctrlPartElevFound = "Not Found:";
			}
			Debug.Log ("MainRotor "+name+" ailControl="+ailControl+
				" elevControl="+elevControl+
				" Aileron: "+ctrlPartAileFound+" "+inputAileName+" "+inputAileType+
				" Elevator: "+ctrlPartElevFound+" "+inputElevName+" "+inputElevType);
		}
	
		// Visual tilt is computed before the forces, using this step's fdt.
		mainRotorTilt=calcMainRotorTilt();
		

		if (controlSound == 1) {
		}		

		const float convToRadians=Mathf.PI/180f;

		// Body angular velocity in the rotor's local axes; scaling by fdt below turns radians per
		// second into radians per step for the flybar.
		Vector3 avLocal = transform.InverseTransformDirection(mctx.body.angularVelocity);
		
		// adjust for acceleration and higher frequency of application

		avLocal*=fdt;

		// Paddle gain is 10 degrees in radians per unit of control times flybarPaddleCoef, e.g.
		// coef 1 and control 0.5 give 0.1745*0.5, about 0.087 rad.
		float flybarPaddleAdj=flybarPaddleCoef*10.0f*convToRadians;

		pFlyBar.updateV3(fdt,avLocal,ailControl*flybarPaddleAdj,elevControl*flybarPaddleAdj,flybarWeightCoef*0.15f);
		// Hiller mixing: the flybar Z angle corrects elevator and the X angle corrects aileron,
		// each doubled and scaled by flybarHillerCoef, then subtracted from the control so the
		// flybar lag damps the cyclic.
		float elevRotAdj=pFlyBar.getZAngle()*flybarHillerCoef*2.0f;
		float ailRotAdj=pFlyBar.getXAngle()*flybarHillerCoef*2.0f;
		if (debug == 2) {
			Debug.Log (" ailControl="+(ailControl*1000f)+" elevControl="+(elevControl*1000f));
		}
		// adjust responsiveness of cyclic application based on main rotor RPM
		float rpmRatio=Mathf.Abs(propRPM)/propMaxRPM;
		// rpmRatio scales cyclic authority, e.g. at half of max RPM, elevControl 0.5 with zero
		// flybar angle and coef 1 gives 0.3*0.5*0.5 = 0.075.
		float elevForce=cyclicForceCoef*.3f*(elevControl-elevRotAdj)*rpmRatio;
		float aelForce=cyclicForceCoef*.3f*(ailControl-ailRotAdj)*rpmRatio;
		// Drag factor is the sum of absolute scaled inputs, capped at 1, then halved and scaled,
		// e.g. ail 0.8 and elev 0.6 at full RPM sum to 1.4, cap to 1, and give 0.5*cyclicDragCoef.
		cyclicDragForce = Math.Abs(elevControl*rpmRatio)+Math.Abs(ailControl*rpmRatio);
		if (cyclicDragForce > 1) { 
			cyclicDragForce=1;
		}
		cyclicDragForce=0.5f*cyclicDragForce*cyclicDragCoef;
		if (debug == 2) {
			Debug.Log ("aelForce="+(aelForce*1000f)+" elevForce="+(elevForce*1000f));
		}
		applyCyclicForces(elevForce,aelForce);


	}

	/// <summary>
	/// With no cyclic input this returns t unchanged; at most it returns t*(1+0.5*cyclicDragCoef).
	/// </summary>
	public override float adjustPropTorque(float t) {
		return t*(1.0f+cyclicDragForce);
	}

	/**
	 * Adjust mainrotor 'tilt' to highlight the rotor's 
	 * actions based on controls. Create a tilt angle based on the
	 * spin of the rotor and the angular velocity of the helicopter body
	 */
	Vector3 calcMainRotorTilt() { 

		rotFlexCoef = (relativePropPitchDegree/130)*visualRotorConningCoef;
	
		// Per-step body rotation about world X and Z, unlike the local frame that FixedUpdate uses
		// for the flybar.
		rotXOld = mctx.body.angularVelocity.x*fdt;
		rotZOld = mctx.body.angularVelocity.z*fdt;

		// Rotor phase advances by RPM/60 revolutions per second times 2π times fdt, then wraps
		// once back into 0 to 2π in either direction.
		mainRotorStep=mainRotorStep+(propRPM/60)*fdt*Mathf.PI*2f;
		if (mainRotorStep > 2*Math.PI) { 
			mainRotorStep=(mainRotorStep-(2f*Mathf.PI));
		}
		if (mainRotorStep < 0) { 
			mainRotorStep=mainRotorStep+(2f*Mathf.PI);
		}

		float outY=0;
		float outZ=0;
		float outRS=mainRotorStep;

		// this uses the rotor position to adjust roll and pitch (with flexCoef...)
		outRS = getPropPosition();


		// The 0.8 factor damps the body rates before they become a tilt direction and magnitude.
		outY=rotXOld*0.8f;
		outZ=rotZOld*0.8f;

		// turn out's stable position to a plane refom instead of an XZ reform to an XY
		float normAng=0;
		// len is the tilt magnitude; normAng recovers its direction with asin, which alone only
		// covers half the circle.
		float len = (float)Math.Sqrt(outY*outY+outZ*outZ);
		normAng=0;
		if (len > 0.0001f) {
			normAng = (float)Math.Asin(outY/len);
		}
		// Negative outZ mirrors the angle into the other half-plane, e.g. outY 0 and outZ -1 give
		// asin 0, then -π/2-π/2 = -π; the result is then shifted by π plus the rotor position so
		// the tilt turns with blade phase.
		if (outZ < 0) {
			normAng = Mathf.PI*-0.5f-(normAng+0.5f*Mathf.PI);
		}
		// get the transform into the new rotated system 
		normAng = normAng + Mathf.PI + outRS;

		// The initial x and z here are overwritten below; the shifted direction decides how the
		// magnitude splits between them.
		Vector3 v = new Vector3(outY,outRS,outZ);

		// make the proper values for X and Z based on the normal and the magnitude 
		v.x = len*5f*(float)System.Math.Sin(normAng)*visualRotorDiskTiltCoef;
		v.y = outRS;
		// Magnitude is len*5*visualRotorDiskTiltCoef, so with coef 1 the disk tilt amplitude is 4
		// times the per-step body rotation.
		v.z = len*5f*(float)System.Math.Cos(normAng)*visualRotorDiskTiltCoef;
		// The result is also stored here, so the caller's assignment writes the same value a
		// second time.
		mainRotorTilt = v;
		return v;
	}

	/** 
	 * Apply cyclic forces to the mainRotor (e.g. 'tilting' the mainRotor plane)
	 * Forces are different for +/- X and Z coords due to main rotor flexibility
	 * Achieved by adding +/- forces on opposite ends 
	 */
	public void applyCyclicForces(float elevForce,float aelForce) { 
		Vector3 vec = new Vector3();
		Vector3 newVec = new Vector3();
		Vector3 newPos = new Vector3();
		Vector3 ofsVec = new Vector3();
		Vector3 ofsPos = new Vector3();
		Vector3 posCentered = new Vector3();

		// major axis (tilt left->right by pushing up/down)
		// reform pos and force vector based on tilt angle
		posCentered = new Vector3(1,0,0);
		// Elevator makes equal and opposite vertical forces at local X +1 and -1, a couple about
		// local Z that tilts the body with no net lift.
		vec = new Vector3(0,elevForce,0);
		mctx.body.AddForceAtPosition(transform.TransformDirection(vec),transform.TransformPoint(posCentered));


		posCentered = new Vector3(-1,0,0);
		newVec = new Vector3(0,-elevForce,0);
		mctx.body.AddForceAtPosition(transform.TransformDirection(newVec),transform.TransformPoint(posCentered));

		// push offset for modelling flex of main rotor blades ....
		ofsPos = new Vector3(0,0,0);
		// Flex term is a sideways push at the hub, against +X for positive elevForce; it vanishes
		// when rotorFlexCoef is zero.
		ofsVec = new Vector3(-elevForce*rotorFlexCoef,0,0);
		mctx.body.AddForceAtPosition(transform.TransformDirection(ofsVec),transform.TransformPoint(ofsPos));


		// minor axis (tilt forwards/backwards)
		posCentered = new Vector3(0,0,1);
		// Aileron makes the same kind of couple along local Z, about local X, with downward force
		// at +Z for positive aelForce.
		vec = new Vector3(0,-aelForce,0);
	   	mctx.body.AddForceAtPosition(transform.TransformDirection(vec),transform.TransformPoint(posCentered));

		posCentered = new Vector3(0,0,-1);
		newVec = new Vector3(0,aelForce,0);
		mctx.body.AddForceAtPosition(transform.TransformDirection(newVec),transform.TransformPoint(posCentered));

		// push offset for modelling flex of main rotor blades ....
		ofsPos = new Vector3(0,0,0);
		// Aileron flex push at the hub, along +Z for positive aelForce.
		ofsVec = new Vector3(0,0,aelForce*rotorFlexCoef);
		mctx.body.AddForceAtPosition(transform.TransformDirection(ofsVec),transform.TransformPoint(ofsPos));

		
		if (debug == 1)  { 
			
		}


	}

}
