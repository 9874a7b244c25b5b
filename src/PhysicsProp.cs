/*
 * Simulates one propeller or rotor on a shared rigid body and draws its spinning parts. Init reads
 * the settings from pr, finds the render transforms under the root's "body" child and loads
 * airfoil data. findControllingPart and findGearBoxPart then link the control and gearbox parts.
 * Each physics step FixedUpdate runs computeSpeeds, computePropRPM, applyThrustForce,
 * applyTorqForce, applyStabForces and an optional gyro pass. Each step adds forces to mctx.body,
 * and the torque from one step feeds the gearbox RPM of the next. Update spins and fades the
 * visual transforms and shares rpm, rpmSec, throttle and pitch through mctx; dummy props skip
 * physics and copy those shared values.
 */
using UnityEngine;

using System;

/// <summary>
/// Fields split into settings read once in Init and per-step results written by FixedUpdate, which
/// Update and other parts then read.
/// </summary>
public class PhysicsProp : PhysicsPart{

	/// <summary>
	/// Active gearbox, chosen anew in each Update between gearbox 0 and gearbox 1; computePropRPM
	/// reads it.
	/// </summary>
	internal GearBoxInterface controllingPartGearBox;
	internal GearBoxInterface controllingPartGearBox0;
	internal GearBoxInterface controllingPartGearBox1;
	/// <summary>
	/// When non-null, computePropRPM maps its control value straight to RPM and never calls the
	/// gearbox.
	/// </summary>
	internal ControlDataInterface controllingPartThrot;
	private float controlData1 = 0f;
	private float controlData2 = 0f;
	internal float driveshaftNumber = 1f;

	/// <summary>
	/// Aileron and elevator sources matched by name and type in findControllingPart; with no match
	/// their control values stay zero.
	/// </summary>
	private ControlDataInterface controllingPartAile;
    private float elevControl = 0f;
    private ControlDataInterface controllingPartElev;
	private float ailControl = 0f;
	/// <summary>
	/// Channel number passed to getControlData for the aileron source.
	/// </summary>
	private float inputAileChanel = 1f;
	private string inputAileName = "none";
	private string inputAileType = "none";

	private float inputElevChanel = 1f;
	private string inputElevName = "none";
	private string inputElevType = "none";

	/// <summary>
	/// Passed to Airfoil.readAirfoils in Init; the loaded data feeds the PropCalc thrust and torque
	/// calls.
	/// </summary>
	internal string airfoilDataName = "NACA-0009";
	internal string breakPartName=string.Empty;
	internal float controlSound = 1f;

    /// <summary>
    /// Ground effect settings: a distance coefficient of 0 turns ground effect off, and
    /// groundLiftCoef is raised to 1 wherever it is used.
    /// </summary>
    internal float groundDisturbanceCoef = 0f;
    internal float groundDistanceCoef = 1f;
	internal float groundLiftCoef = 1.3f;
	internal float inputMotorDriveshaftNumber = 1f;
	internal string inputMotorName = "none";
	internal string inputMotorName1 = "none";
	internal string inputMotorType = "none";
	/// <summary>
	/// Acceleration torque applies only above this RPM; the rate cap and coefficient below size the
	/// extra torque.
	/// </summary>
	internal float propAccelerationRPMStart = 500f;
	internal float propAccelerationRotSec = 500f;

	internal float propAccelerationTorqCoef = 0.5f;
	/// <summary>
	/// Offsets the thrust point against the prop's tilt; 0 disables both the offset and the side
	/// drag scaled by the next field.
	/// </summary>
	internal float propConningCoef = 0.5f;
	internal float propConningDragCoef = 0.5f;
	/// <summary>
	/// 0 and 1 give opposite signs for the drawn spin, the integrated propPosition and the reaction
	/// torque couple.
	/// </summary>
	internal float propDirection = 0f;
	/// <summary>
	/// Value 1 makes applyTorqForce use a torque derived from thrust instead of the gearbox mount
	/// torque.
	/// </summary>
	internal float propVer = 0f;
	/// <summary>
	/// When positive, reaction torque fades linearly to zero as frontal speed reaches this value.
	/// </summary>
	private float propTorqMaxSpeed = 0f;
	private float renderStyle = 0f;

	internal float propDiamInch = 12f;
	internal float propDragAdjustment = 1f;
	internal float propInducedDragAdjustment = 1f;
	internal float propLiftAdjustment = 1f;
	internal float propMass = 0.01f;
	internal float propMaxRPM = 6000f;
	internal float propPitchDegree = 6f;
	internal float propPitchDegreeMax = 16f;
	internal float propPitchDegreeMin = -16f;
    internal float propPitchInch = 6f;
	/// <summary>
	/// A positive value fixes the pitch in inches each step; otherwise the pitch is recomputed from
	/// propPitchDegree and the diameter.
	/// </summary>
	internal float propStepInch = -1f;
    /// <summary>
    /// The sign chooses the gyro pass: positive runs applyGyroPrecForces, negative runs
    /// applyGyroStabForces with the magnitude, and zero runs neither.
    /// </summary>
    internal float propPrecessionForce = 0.2f;
    internal float propTorqCoef=1f;
	/// <summary>
	/// Scales the torque fed to the gearbox only when that torque is negative.
	/// </summary>
	internal float propWindmillAdjustment = 1f;
	internal string renderGroupName = "none";
	/// <summary>
	/// Sideways speed up to this limit raises thrust by up to translationalThrustCoef as a
	/// fraction.
	/// </summary>
	internal float translationalMaxSpeedMs = 10f;
	internal float translationalThrustCoef = 0f;
    /// <summary>
    /// Boat props: waterDist is the depth for full effect and waterCoef the value reached at that
    /// depth.
    /// </summary>
    public float waterCoef=100f;
    public float waterDist=0f;

	/// <summary>
	/// Fade thresholds for applyStabForces: a negative value gives a factor of 1, zero gives 0, and
	/// a positive value fades linearly.
	/// </summary>
	private float dampRotDegSec = -1f;
    public float propDampCoef=1f;
    public float zRotDampCoef = 1f;
    public float yRotDampCoef = 1f;
    public float xRotDampCoef = 1f;
    private float dampSpeedMS = -1f;
    private float dampRotRS = -1f;
    private float dampVertDeg = -1f;

    internal float throtControl = 0f;

	internal float propRPM = 0f;
	/// <summary>
	/// Unscaled RPM kept for drone-engine props; Update draws from it in plane-engine mode.
	/// </summary>
	internal float propRPM1 = 0f;
	/// <summary>
	/// Shaft angle in radians, advanced each step by propVelocity and wrapped toward 0 to 2π.
	/// </summary>
	internal float propPosition = 0f;
	internal float propEnergy = 0f;
	internal float propVelocity = 0f;
	internal float propMI = 0f;
	internal float airfoilIndex = 3f;
	internal float engineTorque = 0f;
	internal float propHP = 0f;
	internal float propTorque = 0f;
	internal float propTorqueV1 = 0f;
	internal float propMountTorque = 0f;
	internal float propThrust = 0f;
	internal float propWashSpeedMs = 0f;
	internal float frontalSpeedMs = 0f;
    internal float relativePropPitch = 0f;
    internal float relativePropPitchDegree = 0f;
    internal float renderDiam = 0f;
	internal float zeroPropPitch = 0f;
	internal float zeroPropPitchDeg = 0f;

	/// <summary>
	/// World thrust direction scaled by the prop wash speed; rewritten in every applyThrustForce.
	/// </summary>
	private Vector3 propWashVect_ = new Vector3(0f,0f,0f);
    public Vector3 propWashVect{get{ return propWashVect_;}
        set{propWashVect_ = value;}}

	private bool isDummy = false;

	private Airfoil af = new Airfoil();
	private Transform propTg;
    private Transform propBladesTg;
    private Transform propDiskTg;
    private Transform propHeadTg;
	/// <summary>
	/// Code 1 to 8 taken from a fixed set of render group names; codes 2, 3, 4, 6 and 8 split off
	/// the trailing character, and 5 and 6 spin about z.
	/// </summary>
	private float legacyPropName = 0f;

	private Vector3 pt;
	/// <summary>
	/// An x of 999 marks that no earlier position exists, so computeSpeeds skips the first velocity
	/// estimate.
	/// </summary>
	private Vector3 ptOld = new Vector3(999f, 0f, 0f);
	private Vector3 windVect = new Vector3(0f, 0f, 0f);
	private Vector3 worldSpeedVect = new Vector3(0f, 0f, 0f);
	private Vector3 localSpeedVect = new Vector3(0f, 0f, 0f);
	private Vector3 localSpeedVectNorm = new Vector3(0f, 0f, 0f);

	public PhysicsProp(){
		type = "propeller";
		name = "noname";
	}

	public PhysicsProp(string t, string n){
		type = t;
		name = n;
	}

	/// <summary>
	/// The dummy flag is set here and set again in Init, so it holds whichever of the two runs
	/// first.
	/// </summary>
	public virtual void Start() {
		if (pr.pType == pr.T_DUMMYPROP) {
			isDummy = true;
		} else {
			isDummy = false;
		}
	}

    public virtual void Init() {
		if (pr.pType == pr.T_DUMMYPROP) {
			isDummy = true;
		} else {
			isDummy = false;
		}
		// Uses the default mass and diameter because settings are read afterwards; computePropRPM
		// replaces this with computeMI whenever a gearbox drives the prop.
		propMI = propMass * propDiamInch * propDiamInch * 0.125f;

        waterDist = pr.getParamNum(waterDist, "waterDist");
		waterCoef = pr.getParamNum(waterCoef, "waterCoef");
        transformType = pr.getParamNum(transformType, "transformType");
		inputAileChanel = pr.getParamNum(inputAileChanel, "inputAileChanel");
		inputAileName = pr.getParamVal(inputAileName, "inputAileName");
		inputAileType = pr.getParamVal(inputAileType, "inputAileType");
		inputElevChanel = pr.getParamNum(inputElevChanel, "inputElevChanel");
		inputElevName = pr.getParamVal(inputElevName, "inputElevName");
		inputElevType = pr.getParamVal(inputElevType, "inputElevType");
		airfoilDataName = pr.getParamVal(airfoilDataName, "airfoilDataName");
		breakPartName = pr.getParamVal(breakPartName, "breakPartName");
		controlSound = pr.getParamNum(controlSound, "controlSound");
		debug = pr.getParamNum(debug,"debug");
        groundDistanceCoef = pr.getParamNum(groundDistanceCoef, "groundDistanceCoef");
        groundLiftCoef = pr.getParamNum(groundLiftCoef, "groundLiftCoef");
        groundDisturbanceCoef = pr.getParamNum(groundDisturbanceCoef, "groundDisturbanceCoef");
		inputMotorDriveshaftNumber = pr.getParamNum(inputMotorDriveshaftNumber, "inputMotorDriveshaftNumber");
		// Values 0 and 1 of the same "inputMotorName" key; the second defaults to null, which
		// makes findGearBoxPart skip gearbox 1.
		inputMotorName = pr.getParamVal(inputMotorName, "inputMotorName",0);
		inputMotorName1 = pr.getParamVal((string)null, "inputMotorName",1);
		inputMotorType = pr.getParamVal(inputMotorType, "inputMotorType");
		propAccelerationRPMStart = pr.getParamNum(propAccelerationRPMStart, "propAccelerationRPMStart");
		propAccelerationRotSec = pr.getParamNum(propAccelerationRotSec, "propAccelerationRotSec");
		propAccelerationTorqCoef = pr.getParamNum(propAccelerationTorqCoef, "propAccelerationTorqCoef");
		propConningCoef = pr.getParamNum(propConningCoef, "propConningCoef");
		propConningDragCoef = pr.getParamNum(propConningDragCoef, "propConningDragCoef");
		propDiamInch = pr.getParamNum(propDiamInch, "propDiamInch");
		propDirection = pr.getParamNum(propDirection, "propDirection");
		propDragAdjustment = pr.getParamNum(propDragAdjustment, "propDragAdjustment");
		propInducedDragAdjustment = pr.getParamNum(propInducedDragAdjustment, "propInducedDragAdjustment");
		propLiftAdjustment = pr.getParamNum(propLiftAdjustment, "propLiftAdjustment");
		propMass = pr.getParamNum(propMass, "propMass");
		propMaxRPM = pr.getParamNum(propMaxRPM, "propMaxRPM");

		propPitchDegree = pr.getParamNum(propPitchDegree, "propPitchDegree");
		propPitchDegreeMax = pr.getParamNum(propPitchDegreeMax, "propPitchDegreeMax");
		propPitchDegreeMin = pr.getParamNum(propPitchDegreeMin, "propPitchDegreeMin");
		propPitchInch = pr.getParamNum(propPitchInch, "propPitchInch");
        propStepInch = pr.getParamNum(propStepInch, "propStepInch");
        propPrecessionForce = pr.getParamNum(propPrecessionForce, "propPrecessionForce");
		propTorqCoef = pr.getParamNum(propTorqCoef, "propTorqCoef");

		propVer = pr.getParamNum(propVer, "propVer");
		propTorqMaxSpeed = pr.getParamNum(propTorqMaxSpeed, "propTorqMaxSpeed");
		propWindmillAdjustment = pr.getParamNum(propWindmillAdjustment, "propWindmillAdjustment");
		renderGroupName = pr.getParamVal(renderGroupName, "renderGroupName");
		renderStyle = pr.getParamNum(renderStyle, "renderStyle");
		translationalMaxSpeedMs = pr.getParamNum(translationalMaxSpeedMs, "translationalMaxSpeedMs");
		translationalThrustCoef = pr.getParamNum(translationalThrustCoef, "translationalThrustCoef");

		// A dummy looks for transforms named after itself rather than the configured group.
		if (isDummy) {
			renderGroupName = name;
		}

		// Only propeller and mainrotor types read damping settings; other types get zero
		// coefficients, so cdamp stays 0 and applyStabForces adds nothing.
		if (type == "propeller" || type == "mainrotor") {
			propDampCoef = pr.getParamNum(propDampCoef, "propDampCoef");
			propDampCoef1 = pr.getParamNum(propDampCoef1, "propDampCoef1");
			// Keeps the floor coefficient between 0 and propDampCoef; for example with
			// propDampCoef 1, a floor of 1.5 becomes 1 and -0.2 becomes 0.
			if (propDampCoef1 > propDampCoef) {
				propDampCoef1 = propDampCoef;
			}
			if (propDampCoef1 < 0) {
				propDampCoef1 = 0;
			}
			xRotDampCoef = pr.getParamNum(xRotDampCoef, "xRotDampCoef");
			yRotDampCoef = pr.getParamNum(xRotDampCoef, "yRotDampCoef");
			zRotDampCoef = pr.getParamNum(xRotDampCoef, "zRotDampCoef");

			dampSpeedMS = pr.getParamNum(dampSpeedMS , "dampSpeedMS");
			dampRotDegSec = pr.getParamNum(dampRotRS , "dampRotDegSec");
			// Positive degrees per second become radians per second (90 gives about 1.571);
			// anything else stores -1, which means no fade by angular speed.
			if (dampRotDegSec > 0) {
				dampRotRS = Mathf.PI * dampRotDegSec / 180;
			} else {
				dampRotRS = -1;
			}
			dampVertDeg = pr.getParamNum(dampVertDeg, "dampVertDeg");
		} else {
			propDampCoef = 0f;
			propDampCoef1 = 0f;
		}

		// Later checks cannot overwrite earlier ones because the names differ, so exactly one code
		// or 0 results.
		legacyPropName = 0f;
		if (renderGroupName == "Prop") {
			legacyPropName = 1f;
		}
		if (renderGroupName == "Prop1") {
			legacyPropName = 2f;
		}
		if (renderGroupName == "Prop2") {
			legacyPropName = 3f;
		}
		if (renderGroupName == "Prop3") {
			legacyPropName = 4f;
		}
		if (renderGroupName == "tail") {
			legacyPropName = 5f;
		}
		if (renderGroupName == "tail1") {
			legacyPropName = 6f;
		}
		if (renderGroupName == "rotor") {
			legacyPropName = 7f;
		}
		if (renderGroupName == "rotor1") {
			legacyPropName = 8f;
		}

		// Searches the whole subtree under the root's "body" child; without that child no visual
		// transform is found and Update only updates state.
		initPropRenderer(this.transform.root.Find("body"));

		// Dummies stop here because FixedUpdate returns early for them and never needs airfoil
		// data.
		if(isDummy){
			return;
		}

		af = new Airfoil();
		af.readAirfoils(mctx.appDataPath,mctx.modelDirName,airfoilDataName);
		if (debug == 1f) {
			Debug.Log("PhysicsProp: Init " + name);
		}
	}

	public string getBreakPartName(){
		return breakPartName;
	}


	/// <summary>
	/// A part must match both name and type; a later match overwrites an earlier one, and a null
	/// array leaves existing links unchanged.
	/// </summary>
	public virtual void findControllingPart( ControlDataInterface[] parts){
		if (debug == 1f) {
			Debug.Log ("PhysicsProp: findControllingPart: " + name);
		}
		if (parts == null) {
			return;
		}
		for (int i = 0; i < parts.Length; i++) {
			if (parts [i].name == inputAileName && parts [i].type == inputAileType) {
				controllingPartAile = parts [i];
				if (debug == 1f) {
					Debug.Log ("main rotor aile control found: tr name=" + name + " inputAileName=" + inputAileName + " inputAileType=" + inputAileType);
				}
			}
			if (parts [i].name == inputElevName && parts [i].type == inputElevType) {
				controllingPartElev = parts [i];
				if (debug == 1f) {
					Debug.Log ("main rotor elev control found: tr name=" + name + " inputElevName=" + inputElevName + " inputElevType=" + inputElevType);
				}
			}
		}
	}

	/// <summary>
	/// A matched part is cast to GearBoxInterface, which throws if it does not implement it;
	/// gearbox 1 must share inputMotorType with gearbox 0.
	/// </summary>
	public virtual void findGearBoxPart(SimPart[] parts){
		if (debug == 1f) {
			Debug.Log ("PhysicsProp: findGearBoxPart: ");
		}
		if (parts == null) {
			return;
		}
		for (int i = 0; i < parts.Length; i++) {
            if (parts [i].name == inputMotorName && parts [i].type == inputMotorType) {
				if (debug == 1f) {
					Debug.Log ("PhysicsProp: findGearBoxPart: FOUND! name=" + name + " " + type +
				" cpart name,type=" + parts [i].name + " " + parts [i].type);
				}
                controllingPartGearBox0 = (GearBoxInterface)parts [i];
            } else {
				if (debug == 1f) {
					Debug.Log ("PhysicsProp: findGearBoxPart: look at  name=" + name + " " + type + 
						" cpart name,type=" + parts [i].name + " " + parts [i].type);
				}
			}

            if (inputMotorName1 != null &&  parts[i].name == inputMotorName1 && parts[i].type == inputMotorType)
            {
                controllingPartGearBox1 = (GearBoxInterface)parts[i];
            }
		}
	}

    /// <summary>
    /// For the codes that split off a trailing character, "Prop1" searches "Prop1_rot",
    /// "PropBlades1_rot", "PropHead1_rot" and "PropDisk1_rot"; other names append "Blades", "Head"
    /// or "Disk" directly. Each child is checked before its own subtree, so the last match in that
    /// order wins.
    /// </summary>
    private void initPropRenderer(Transform tr)
    {
		string s = renderGroupName;
		string s1 = string.Empty;

		if (renderGroupName.Length > 2) {
			s = renderGroupName.Substring (0, renderGroupName.Length - 1);
			s1 = renderGroupName.Substring (renderGroupName.Length - 1);
		}

		if (legacyPropName == 2f || legacyPropName == 3f || 
			legacyPropName == 4f || legacyPropName == 6f || legacyPropName == 8f) {
			// leave s,s1 as is 
		} else {
			s = renderGroupName;
			s1 = string.Empty;
		}

		if (tr == null) {
			return;
		}

		// Recurses into every child, so the cost grows with the size of the whole body hierarchy.
		for (int i = 0; i < tr.childCount; i++) {
			if (tr.GetChild (i).name == renderGroupName + "_rot") {
				propTg = tr.GetChild (i);
			}
			if (tr.GetChild (i).name == s + "Blades" + s1 + "_rot") {
				propBladesTg = tr.GetChild (i);
			}
			if (tr.GetChild (i).name == s + "Head" + s1 + "_rot") {
				propHeadTg = tr.GetChild (i);
			}
			if (tr.GetChild (i).name == s + "Disk" + s1 + "_rot") {
				propDiskTg = tr.GetChild (i);
			}
			initPropRenderer (tr.GetChild (i));
		}
	}

	/// <summary>
	/// Drawn angle in degrees, kept between frames and wrapped once per frame toward 0 to 360.
	/// </summary>
	float rotDeg = 0f;
	float rpm;

	public void Update(){
		// Normalized RPM clamped to 0..1 below; for example 3000 of a 6000 maximum gives 0.5.
		rpm  = propRPM / propMaxRPM;

		float rpmSec =  propRPM / 60f;
		// A model that cannot transform always uses gearbox 0. Otherwise drone conversion picks
		// gearbox 0 and plane engine mode picks gearbox 1 with propRPM1; if both hold, the plane
		// branch wins because it runs later.
		if (mctx.modelTransCapab == 0) {
			controllingPartGearBox = controllingPartGearBox0;
		} else {
			if (mctx.transDroneConv > 0) {
				controllingPartGearBox = controllingPartGearBox0;
			}
			if (mctx.transPlaneEngine > 0) {
				controllingPartGearBox = controllingPartGearBox1;
				rpm = propRPM1 / propMaxRPM;
				rpmSec = propRPM1 / 60;
				if (transformType == ModelControl.TRANSFORM_DRONE_ENG && controlSound == 1) {
					mctx.rpm = rpm;
					mctx.rpmSec = rpmSec;
				}
			}
		}

		// Falls back to gearbox 0 when gearbox 1 was never found.
		if (controllingPartGearBox == null) {
			controllingPartGearBox = controllingPartGearBox0;
		}

        if (rpm > 1) {
            rpm = 1;
        }
		if (rpm < 0) {
			rpm = 0;
		}

		// Publishes the current water factor as a fraction of its configured maximum; waterCoef1
		// comes from the previous FixedUpdate.
		if (mctx.transBoatEngine == 1 && waterCoef != 0) {
			mctx.propWaterCoef = waterCoef1 / waterCoef;
		}

		// Above this cap each extra revolution per second adds only 1/propMaxRPM, so the drawn
		// spin barely grows.
		float maxRpmRenderSec = 1.11172e+06f;
		if (rpmSec > maxRpmRenderSec) {
			rpmSec = maxRpmRenderSec + (rpmSec - maxRpmRenderSec) / propMaxRPM;
		}

		// Disk and hub colliders follow the model's transform state each frame.
		if (propDiskTg != null) {
			updateTransColliders (propDiskTg.gameObject);
		}
		if (propTg != null) {
			updateTransColliders (propTg.gameObject);
		}

        // A prop with controlSound publishes its rpm and throttle for sound; a dummy instead reads
        // those values back, so it spins in step with the sounding prop.
        if (getTransEngineCoef () > 0) {
			if (controlSound == 1 && !isDummy) {
				mctx.rpm = rpm;
				mctx.rpmSec = rpmSec;
				if (controllingPartGearBox != null) {
					mctx.curThrot = controllingPartGearBox.getThrotPos ();
				}
			}
			if (isDummy) {
				rpm = mctx.rpm;
				rpmSec = mctx.rpmSec;
			}
		}

		// Direction 0 spins toward negative degrees; direction 1 flips that back.
		rpmSec = -rpmSec;

		if (propDirection == 1) {
			rpmSec = -rpmSec;
		}

		// Degrees advanced this frame; 2 rev/s over a 0.02 s frame gives 14.4 degrees.
		float delta = rpmSec * 360 * Time.deltaTime;

		if (getTransEngineCoef () > 0) {
			// Mode 1 turns slowly at 0.3 rev/s until the angle lies within one frame's step of
			// parkDegree and then snaps to it; mode 2 snaps at once. Both zero the shared rpm.
			if (mctx.parkProp == 1) {
				mctx.rpm = 0;
				rpmSec = 0.3f;
				delta = rpmSec * 360 * Time.deltaTime;
				if (rotDeg >= mctx.parkDegree - delta && rotDeg <= mctx.parkDegree + delta) {
					rpmSec = 0;
					rotDeg = mctx.parkDegree;
					delta = 0;
				}
			}

			if (mctx.parkProp == 2) {
				mctx.rpm = 0;
				rpmSec = 0;
				rotDeg = mctx.parkDegree;
				delta = 0;
			}
		}

		rotDeg = rotDeg + delta;

		if (rotDeg > 360) {
			rotDeg = rotDeg - 360;
		}
		if (rotDeg < 0) {
			rotDeg = rotDeg + 360;
		}

		// The main transform always turns about local y; blades, head and disk turn about z for
		// codes 5 and 6.
		if (propTg != null) {
            propTg.transform.localRotation = Quaternion.Euler(new Vector3(0, rotDeg, 0));
        }

        Vector3 rot = new Vector3(0, rotDeg, 0);

		if (legacyPropName >= 5 && legacyPropName <= 6) {
			rot = new Vector3(0, 0, rotDeg);
		}

        if (propBladesTg != null)
        {
            propBladesTg.transform.localRotation = Quaternion.Euler(rot);
        }
        if (propHeadTg != null)
        {
            propHeadTg.transform.localRotation = Quaternion.Euler(rot);
        }

		if (propDiskTg != null) {
			propDiskTg.transform.localRotation = Quaternion.Euler (rot);
		}

        float opacityTopTransp = 1f;
		float opacityBtm = 1f;

		// Values from 7 up use this prop's own rpm for the fade; lower values use the shared
		// mctx.rpm.
		float mctxRpm = mctx.rpm;
		if (mctx.verNumber > 6) {
			mctxRpm = rpm;
		}
		// Bands pick transparency for blades and disk; for example rpm 0.75 gives 0.94 and 0.8, so
		// blade alpha is 0.06 and disk alpha 0.2. At 0.2 or below the blades are opaque and the
		// disk is fully transparent.
		if (mctxRpm > 0.9) {
			opacityTopTransp = 0.98f;
			opacityBtm = 0.9f;
		} else if (mctxRpm > 0.8) {
			opacityTopTransp = 0.96f;
			opacityBtm = 0.85f;
		} else if (mctxRpm > 0.7) {
			opacityTopTransp = 0.94f;
			opacityBtm = 0.8f;
		} else if (mctxRpm > 0.6) {
			opacityTopTransp = 0.92f;
			opacityBtm = 0.77f;
		} else if (mctxRpm > 0.2) {
			if (opacityBtm == 0f) {
				opacityTopTransp = 0.85f;
				opacityBtm = 0.75f;
			} else {
				opacityTopTransp = 0.9f;
				opacityBtm = 0.73f;
			}
		} else 
        {
			opacityTopTransp = 0f;
			opacityBtm = 1f;
        }
        // Crash state 3 forces the low-speed look whatever the rpm.
        if (mctx.modelCrash == 3)
        {
            opacityTopTransp = 0f;
            opacityBtm = 1f;
        }

        setTransp(propTg,opacityTopTransp);
        setTransp(propBladesTg,opacityTopTransp);

		setTransp(propDiskTg,opacityBtm);
    }

    /// <summary>
    /// Applies only to the children of tr and their subtrees; tr's own renderer is left unchanged.
    /// </summary>
    private void setTransp(Transform tr, float v)
    {
        if (tr == null)
        {
            return;
        }
		for (int i = 0; i < tr.childCount; i++) {
            GameObject go = tr.GetChild(i).gameObject;
            setTranspGameObject(go, v);
        }
    }
    /// <summary>
    /// Children are handled first, then this object's renderer. Materials with alpha exactly 1 are
    /// never touched, and clamping t to 0.01 keeps alpha at 0.99 at most, so a faded material stays
    /// adjustable. Reading Renderer.material gives each renderer its own material instance.
    /// </summary>
    public void setTranspGameObject(GameObject go, float t)
    {
        try
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject go1 = go.transform.GetChild(i).gameObject;
                setTranspGameObject(go1, t);
            }

			if (go.GetComponent<Renderer> () == null) {
				return;
			}

			Color color = go.GetComponent<Renderer> ().material.GetColor ("_Color");
			if (color.a == 1) {
				return;
			}


			if (t < 0.01) {
				t = 0.01f;
			}
			color.a = 1 - t;

			// 2 sided shader cannot have alpha component!
			if (go.GetComponent<Renderer> ().material.shader.name.Contains("Custom/Standard2Sided")) {

				Texture texture = go.GetComponent<Renderer> ().material.GetTexture ("_MainTex");
				Color colorEmission = go.GetComponent<Renderer> ().material.GetColor ("_EmissionColor");
				float sm = go.GetComponent<Renderer> ().material.GetFloat ("_Glossiness");

				go.GetComponent<Renderer> ().material = new Material (Shader.Find ("Custom/TransparentVertexLit"));
				go.GetComponent<Renderer> ().material.SetColor ("_Ambient", new Color(0f,0f,0f));
				go.GetComponent<Renderer> ().material.SetColor ("_SpecColor", new Color(0f,0f,0f));
				go.GetComponent<Renderer> ().material.SetColor ("_Emission", new Color(0.4f,0.4f,0.4f));
				go.GetComponent<Renderer> ().material.SetFloat ("_Shininess", 0);
				go.GetComponent<Renderer> ().material.SetColor ("_ReflectColor", new Color(0f,0f,0f));
				go.GetComponent<Renderer> ().material.SetTexture ("_MainTex", texture);
			}

			go.GetComponent<Renderer>().material.SetColor("_Color", color);
        } catch (System.Exception e)
        {
        }
    }

	/// <summary>
	/// Changes alpha on this object only, with no recursion, and skips shaders whose name contains
	/// "Reflect"; unlike setTranspGameObject it also changes opaque materials.
	/// </summary>
	public void setTranspGameObject462(GameObject go, float t)
	{
		try
		{
						MeshFilter mf = go.GetComponent<MeshFilter> ();
					
						// ignore reflect component because it can't handle opacity/color
						if (mf.GetComponent<Renderer> ().material.shader.name.IndexOf ("Reflect") >= 0) {
								return;
						}

						Color color = mf.GetComponent<Renderer> ().material.color;
						color.a = 1 - t;
						mf.GetComponent<Renderer> ().material.SetColor ("_Color", color); 
		} catch (System.Exception e)
		{
		}
	}

	/// <summary>
	/// Step length captured at the start of each FixedUpdate and used for speed, RPM integration
	/// and acceleration torque.
	/// </summary>
	float fdt_ = 0f;
	public float fdt{
		get{
			return fdt_;}
		set{
			fdt_ = value;}
	}

	/// <summary>
	/// Multiplier on thrust and torque: 1 for non-boat props, and for boat props 0 unless the prop
	/// is below the water surface.
	/// </summary>
	float waterCoef1 = 1f;
	public void FixedUpdate()
	{
		if (isDummy) {  // PhysicsPropDummy will do it!
			return;
		}
        waterCoef1 = 1f;

        // A downward ray from 100 units up hits only layer 15. A hit distance under 100 means the
        // surface is above the prop: with waterDist 0.2 and waterCoef 100, a depth of 0.05 gives
        // 0.05/0.2*100 = 25. A missed ray or a waterDist of 0 or less leaves the factor at 0.
        if (transformType == ModelControl.TRANSFORM_BOAT_ENG)
        {
            waterCoef1 = 0f;
            if (waterDist > 0f)
            {
                RaycastHit hit;
                bool boolWtr = Physics.Raycast(transform.position + Vector3.up * 100f, -Vector3.up, out hit, 100f, 1 << 15);
                if (boolWtr)
                {
                    float waterDist1 = hit.distance - 100f;
                    if (waterDist1 < 0f)
                    {
                        waterDist1 = -waterDist1;
                        if (waterDist1 > waterDist)
                        {
                            waterDist1 = waterDist;
                        }
                        waterCoef1 = waterDist1 / waterDist * waterCoef;
                    }
                    else
                    {
                        waterCoef1 = 0;
                    }
                }
            }
        }

		fdt = Time.deltaTime;
		// PropCalc.debug is static, so the prop that steps last sets it for all of them.
		PropCalc.debug = debug;

		// Reset every step so a missing link gives zero stick deflection; the aileron value is
		// negated.
		ailControl = 0f;
		elevControl = 0f;
		if (controllingPartAile != null) {
			ailControl = -controllingPartAile.getControlData (inputAileChanel);
		}
		if (controllingPartElev != null) {
			elevControl = controllingPartElev.getControlData ( inputElevChanel);
		}

        if (propStepInch > 0)
        {

            propPitchInch = propStepInch;
        }
        else { 
			propPitchInch = PropCalc.getPitchInch (propDiamInch, propPitchDegree);
		}

		// Order matters: speeds feed pitch and RPM, RPM feeds thrust and torque, and the torque
		// computed here drives the gearbox in the next step.
		computeSpeeds ();
		computePropRPM ();
		applyThrustForce ();
        applyTorqForce();
		applyStabForces ();

        float degSecLimit = 10000f;
        if (propPrecessionForce > 0)
        {
            applyGyroPrecForces(degSecLimit, propPrecessionForce);
        }
        if (propPrecessionForce < 0)
        {
            applyGyroStabForces(degSecLimit, -propPrecessionForce);
        }
	}

	/// <summary>
	/// Velocity is the frame-to-frame change in position plus the wind vector, so still air and a
	/// still prop give zero. The time step has a floor of 1 ms, and the first call leaves velocity
	/// at zero. Frontal speed is the local y component, along the prop axis.
	/// </summary>
	internal virtual void computeSpeeds(){
		pt = this.transform.TransformPoint(new Vector3(0f,0f,0f));

		if(mctx.getWind() != null){
			windVect = mctx.getWind().getWindVect (pt);
		}

		float dt = fdt;
		if (dt < 0.001f) {
			dt = 0.001f;
		}
		if (ptOld.x != 999f) {
			worldSpeedVect = (pt - ptOld) / dt;
			worldSpeedVect = worldSpeedVect + windVect;
		} else {
			ptOld = pt;
		}
		ptOld = pt;

		localSpeedVect = this.transform.InverseTransformDirection (worldSpeedVect);
		localSpeedVectNorm = localSpeedVect;
		localSpeedVectNorm.Normalize();
		if (debug == 1) {
			Debug.Log ("1worldSpeedVect=" + worldSpeedVect+" localSpeedVect=" + localSpeedVect);
		}
		frontalSpeedMs = localSpeedVect.y;
		// Pitch at which the blades would just keep pace with the frontal speed at this RPM;
		// relative pitch is the configured pitch minus it.
		zeroPropPitch = PropCalc.getPropPitchInch (frontalSpeedMs, propRPM);

		if (debug == 2) {
			Debug.Log (" speed=" + worldSpeedVect.magnitude + " zeroPropPitch=" + zeroPropPitch + " propRPM=" + propRPM + 
				" frontalSpeedMs="+frontalSpeedMs);
		}

		zeroPropPitchDeg = PropCalc.getPitchDegree(propDiamInch, zeroPropPitch);
		relativePropPitch = propPitchInch - zeroPropPitch;
		relativePropPitchDegree = propPitchDegree - zeroPropPitchDeg;
		if (controlSound == 1) {
			mctx.relativePropPitchDegree = relativePropPitchDegree;
		}
	}

	public float getPropPosition(){
		return propPosition;
	}

    /// <summary>
    /// Models that cannot transform keep their colliders as they are. Otherwise colliders turn on
    /// only when the conversion state matches the engine type, and plane conversion also turns them
    /// on for drone-engine props.
    /// </summary>
    private void updateTransColliders(GameObject go)
    {
        if (go == null) {
            return;
        }
        if (mctx.modelTransCapab == 0) {
            return;
        }

        if (mctx.transHeliConv == 1 && transformType == ModelControl.TRANSFORM_HELI_ENG)
        {
            enableColliders(go, true);
        } else if (mctx.transPlaneConv == 1 && transformType == ModelControl.TRANSFORM_PLANE_ENG)
        {
            enableColliders(go, true);
        } else if (mctx.transPlaneConv == 1 && transformType == ModelControl.TRANSFORM_DRONE_ENG)
        {
            enableColliders(go, true);
        } else if (mctx.transDroneConv == 1 && transformType == ModelControl.TRANSFORM_DRONE_ENG)
        {
            enableColliders(go, true);
        } else 
        {
            enableColliders(go, false);
        }
    }

    /// <summary>
    /// Sets every collider in the subtree, not just the first one found.
    /// </summary>
    private void enableColliders(GameObject go, bool en)
    {
        if (go == null) {
            return;
        }
        Collider col = go.GetComponent<Collider>();
        if (col != null)
        {
            col.enabled = en;
        }
        for (int i = 0; i < go.transform.childCount; i++) {
            enableColliders(go.transform.GetChild(i).gameObject, en);
        }
    }

	/// <summary>
	/// Returns 1 for models that cannot transform; otherwise the engine state for this prop's type.
	/// A boat prop adds 0.3 of the car state, so car mode alone gives 0.3; unknown types give 0.
	/// </summary>
	float getTransEngineCoef(){
		if (mctx.modelTransCapab == 0) {
			return 1f;
		}
		if (transformType == ModelControl.TRANSFORM_HELI_ENG) {
			return mctx.transHeliEngine;
		}
		if (transformType == ModelControl.TRANSFORM_PLANE_ENG) {
			return mctx.transPlaneEngine;
		}
        if (transformType == ModelControl.TRANSFORM_BOAT_ENG)
        {
            return mctx.transBoatEngine + mctx.transCarEngine * 0.3f; // can use car mode
        }
        if (transformType == ModelControl.TRANSFORM_CAR_ENG) {
			return mctx.transCarEngine;
		}
		if (transformType == ModelControl.TRANSFORM_DRONE_ENG) {
			return mctx.transDroneEngine;
		}

		return 0f;
	}

	/// <summary>
	/// The throttle path maps control -1..1 to 0..1 of max RPM (0 gives 3000 of 6000) and skips
	/// gearbox, crash and position updates. The gearbox path integrates RPM from the prop's inertia
	/// and last-step torque.
	/// </summary>
	private void computePropRPM(){
		if (controllingPartThrot != null) {
			throtControl = controllingPartThrot.getControlData (inputMotorDriveshaftNumber);
			float contrl = (throtControl + 1)* 0.5f;

			propRPM = propMaxRPM*contrl;
			propRPM = getTransEngineCoef() * propRPM;
			return;
		}
		if (controllingPartGearBox == null) {
			return;
		}

		float propTorq = propTorque;

 		if (propTorque < 0) {
			propTorq = propTorque * propWindmillAdjustment;
		}

		propMI = computeMI (0.5f, propMass, propDiamInch);
		propRPM = controllingPartGearBox.getDrifeshaftRPM (inputMotorDriveshaftNumber, propMI, propTorq,fdt);
		propMountTorque = controllingPartGearBox.getTorque (inputMotorDriveshaftNumber);

		// An infinite result from the gearbox resets RPM to 0 before scaling.
		if (float.IsInfinity (propRPM)) {
			propRPM = 0;
		}

		// After a crash a main rotor idles at 30 RPM and a prop or tail rotor stops; mount torque
		// is zeroed so no reaction torque is applied.
		if (mctx.modelCrash > 0 && mctx.mainRotorCrash == 1) {
			propRPM = 30;
			propMountTorque = 0;
		}
		if (mctx.modelCrash > 0 && mctx.propCrash == 1) {
			propRPM = 0;
			propMountTorque = 0;
		}
		if (mctx.modelCrash > 0 && mctx.tailRotorCrash == 1) {
			propRPM = 0;
			propMountTorque = 0;
		}


		// Copied before the engine coefficient scales it, so Update can draw a drone engine's true
		// speed in plane mode.
		if (transformType == ModelControl.TRANSFORM_DRONE_ENG) {
			propRPM1 = propRPM;
		}

		propRPM = getTransEngineCoef() * propRPM;

		// RPM to rad/s: 6000 RPM gives about 628.3.
		propVelocity = propRPM * Mathf.PI / 30;
		if (propDirection == 0) {
			propPosition = propPosition - propVelocity * (fdt);
		} else {
			propPosition = propPosition + propVelocity * (fdt);
		}
		if (propPosition > 2 * Math.PI) {
			propPosition = propPosition - 2 * Mathf.PI;
		}
		if (propPosition < 0) {
			propPosition = propPosition + 2 * Mathf.PI;
		}
		propEnergy = 0.5f * propMI * propVelocity * propVelocity;

		if (debug == 2) {
			Debug.Log (name + " rpm=" + propRPM + " thrust gm=" + propThrust * 1000 / 9.8f + " deg=" + propPitchDegree+" rel deg="+relativePropPitchDegree);
			Debug.Log (name + " tq=" + propTorque + " eng tq=" + engineTorque + " pwr=" + propHP * 745 + " enrgy=" + propEnergy / 36000);
		}
	}

	/// <summary>
	/// The radius comes from the diameter in inches times 0.0254 m halved; k 0.5, mass 0.01 and
	/// diameter 12 give a radius of 0.1524 and a result of about 5.27e-5.
	/// </summary>
	internal static float computeMI(float k, float mass, float diam){
		float atrm = diam * 0.0254f / 2;
		float MI = k * mass * 0.45359f * atrm * atrm;
		return MI;
	}

	/// <summary>
	/// 6000 RPM gives about 628.3 rad/s; with the inertia from the computeMI example, 0.5*I*ω²
	/// comes to about 10.4.
	/// </summary>
	internal static float computeEnergyJ1(float k, float mass, float diam, float rpm){
		float propS = rpm / 60 * 2 * Mathf.PI;
		float MI = computeMI (k,mass,diam);
		float propEnergy = 0.5f * MI * propS * propS;
		return propEnergy;
	}



	/// <summary>
	/// Below propAccelerationRPMStart it returns t unchanged and raises negative RPM to 0. Above
	/// it, the RPM rise per step divided by fdt, capped at propAccelerationRotSec, gives extra
	/// torque propMI*accel²*0.005*coef, smoothed 0.8/0.2 into avgD. With accel 500 and coef 0.5 the
	/// target is propMI*625. The extra torque is added only while RPM rises.
	/// </summary>
	internal virtual float adjustAccelerationPropTorque(float t){
		if (propAccelerationTorqCoef == 0) {
			return t;
		}

        float d = 0f;
        if (propRPM < propAccelerationRPMStart)
        {
			if (propRPM < 0) {
				propRPM = 0f;
			}
			d = 0;
            return t;
        }

        // An old value of 0 means no prior sample, so the first step above the start RPM adds
        // nothing.
        if (oldPropRPM != 0f)
        {
            d = propRPM - oldPropRPM;
        }
        oldPropRPM = propRPM;

        if (d > 0)
        {
            float accel = d / fdt;
            if (accel > propAccelerationRotSec)
            {
                accel = propAccelerationRotSec;
			}

			float t1 = propMI * accel * accel * 0.005f * propAccelerationTorqCoef;
			avgD = 0.8f * avgD + 0.2f * t1;
			
			t = t +  avgD;
        }

        return t;
    }

    internal float qq = 0f;
    internal float avgD = 0f;
	internal float oldPropRPM = 0f;

	/// <summary>
	/// Identity hook; a subclass can override it to reshape the torque before power is computed.
	/// </summary>
	public virtual float adjustPropTorque(float t){
		return t;
	}

	/// <summary>
	/// Thrust and torque come from PropCalc with the loaded airfoil and are scaled by the water
	/// factor. Sideways speed then raises thrust, crashes zero it, ground effect and coning may
	/// move the force point, and the force goes on the shared body. The same thrust sets the
	/// direction of propWashVect.
	/// </summary>
	internal virtual void applyThrustForce(){
        if (debug == 2)
        {
			Debug.Log ("applyThrustForce "+name+" propPitchDegree=" + propPitchDegree+" propRPM="+propRPM
				+" frontalSpeedMs="+frontalSpeedMs);
        }
		propThrust = waterCoef1 * propLiftAdjustment * PropCalc.getPropThrustNt(propDiamInch, 
			propPitchDegree, propRPM, propLiftAdjustment, frontalSpeedMs,af);

		propWashSpeedMs = PropCalc.getPropSpeedMS (relativePropPitch, propRPM);

		propTorque =  waterCoef1 * PropCalc.getPropTorque (propDiamInch, propPitchDegree, propRPM, 
			propDragAdjustment,propInducedDragAdjustment,frontalSpeedMs,af);

		// Stored for applyTorqForce, which uses it only when propVer is 1.
		if (propVer == 1) {
			propTorqueV1 = 0.1f * propThrust;
		}
		propTorque = adjustPropTorque (propTorque);
		propHP = PropCalc.getHPFromTorque(propTorque, propRPM);

        if (debug == 2) {
            Debug.Log("applyThrustForce "+ name + " thrustNt="+ propThrust + " torque=" + propTorque);
        }

        float propSpeedAdjust = 1f;
        // Speed across the prop axis (local x and z); limit 10, coefficient 0.2 and 5 m/s sideways
        // give a factor of 1.1.
        propSpeedAdjust = (float)Math.Sqrt(localSpeedVect.x * localSpeedVect.x + localSpeedVect.z * localSpeedVect.z);
		  

        if (propSpeedAdjust > translationalMaxSpeedMs)
        {
            propSpeedAdjust = translationalMaxSpeedMs;
        }
        propSpeedAdjust = 1f + propSpeedAdjust / translationalMaxSpeedMs * translationalThrustCoef;
        propThrust = propThrust * propSpeedAdjust;

		if (mctx.mainRotorCrash == 1 || mctx.propCrash == 1) {
			propThrust = 0f;
			propTorque = 0f;
		}

		Vector3 tPos = new Vector3(0,0,0);
        // An exception here is logged and the unmodified thrust or point is kept, so the step
        // still applies a force.
        try{
			propThrust = computeGroundEffectAtPos(ref tPos, propThrust);
			tPos = computeConningAtPos(tPos);
		} catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        Vector3 propThrustLoc = new Vector3(0f, propThrust, 0f);
        // Side drag opposes the normalized local velocity at 3% of |thrust| times
        // propConningDragCoef, and is off below 0.1 m/s, where normalizing would be unreliable.
        if (propConningCoef != 0)
        {
            float cc = 1;
            if (localSpeedVect.magnitude < 0.1f)
            {
                cc = 0;
            }

            propThrustLoc.x = -localSpeedVectNorm.x * Math.Abs(propThrust) * propConningDragCoef * 0.03f*cc;
            propThrustLoc.z = -localSpeedVectNorm.z * Math.Abs(propThrust) * propConningDragCoef * 0.03f *cc;
        }

        propThrustLoc = checkNum(propThrustLoc);

        propThrustLoc = this.transform.TransformDirection(propThrustLoc);

        if (debug == 1)
        {
            Debug.Log("worldSpeed=" + worldSpeedVect.magnitude+" trot="+throtControl);
        }

        if (debug == 1) {
			Debug.Log(name+ " pitch=" + propPitchInch + " rpm=" + propRPM + " propThrust=" + propThrust + " thr.mag="+propThrustLoc.magnitude+" tork=" + propTorque+" relPropPitch="+relativePropPitch
			+" propWashSpeed="+propWashSpeedMs);
		}


		mctx.body.AddForceAtPosition(propThrustLoc, this.transform.TransformPoint(tPos));
		// Normalized, then rescaled, so only the thrust direction survives and its length becomes
		// the wash speed.
		propWashVect = propThrustLoc;
        this.propWashVect_.Normalize();
        this.propWashVect = this.propWashVect * propWashSpeedMs;

    }

    public Vector3 getPropSpeedVect(){
        return worldSpeedVect;
    }

    public Vector3 getWorldPropWashVect(){
        return propWashVect;
    }

    /// <summary>
    /// Replaces NaN parts with 0 so a bad PropCalc result cannot reach AddForceAtPosition;
    /// infinities pass through.
    /// </summary>
    private Vector3 checkNum(Vector3 v){
        if (float.IsNaN(v.x)) {
            v.x = 0f;
        }
        if (float.IsNaN(v.y)) {
            v.y = 0f;
        }
        if (float.IsNaN(v.z)) {
            v.z = 0f;
        }

        return v;         
    }

    /// <summary>
    /// The radius in meters times groundDistanceCoef gives dmin; ground distance is clamped to
    /// dmin..3*dmin and mapped from 1 down to 0. A 12 inch prop with coefficient 1 at 0.3 m gives
    /// 0.5, and groundLiftCoef 1.3 then scales thrust by 1.15. Props tilted 30 to 150 degrees from
    /// upright get no effect.
    /// </summary>
    internal virtual float computeGroundEffectAtPos(ref Vector3 tPos, float thrust)
    {
        if (groundDistanceCoef == 0)
        {
            return thrust;
        }

		float dGround = mctx.getGroundDistance(this.transform.TransformPoint(tPos));
		if (groundLiftCoef < 1f)
        {
            groundLiftCoef = 1f;
        }

        float kgnd = dGround;

        float atmr = propDiamInch * 0.025f * 0.5f;
        // dist in fract diameters
        float dmin = atmr * groundDistanceCoef;
        if (kgnd > 3f * dmin)
        {
            kgnd = 3f * dmin;
        }
        if (kgnd < dmin)
        {
            kgnd = dmin;
        }
        kgnd = 1f - (kgnd - dmin) / (2f * dmin);

        Vector3 xv2 = new Vector3(0f, 1f, 0f);
        xv2 = this.transform.InverseTransformDirection(xv2);
        Vector3 xv1 = new Vector3(0f, 1f, 0);
        float ang = Vector3.Angle(xv2, xv1);
        if (Math.Abs(ang) > 30 && Math.Abs(ang) < 150)
        {
            return thrust;
        }

        thrust = thrust + (groundLiftCoef - 1f) * thrust * kgnd;

        // Moves the force point along the horizontal part of the tilt, scaled by
        // groundDisturbanceCoef and closeness to the ground.
        tPos.x = tPos.x + xv2.x * atmr * 0.1f * groundDisturbanceCoef * kgnd;
        tPos.y = 0f;
        tPos.z = tPos.z + xv2.z * atmr * 0.1f * groundDisturbanceCoef * kgnd;

        return thrust;
    }

    /// <summary>
    /// Moves the force point against the horizontal part of world-up seen in the prop's frame, by
    /// radius times propConningCoef; for example 0.2 of tilt, radius 0.15 and coefficient 0.5 move
    /// it by 0.015. Tilts of 60 to 120 degrees are left unchanged.
    /// </summary>
    internal virtual Vector3 computeConningAtPos(Vector3 tPos){
		if (propConningCoef == 0) {
			return tPos;
		}

        if (groundLiftCoef < 1f)
        {
            groundLiftCoef = 1f;
        }

        float kgnd = 1f;

        float atmr = propDiamInch * 0.025f * 0.5f;
        
        Vector3 xv2 = new Vector3(0f, 1f, 0f);
        xv2 = this.transform.InverseTransformDirection(xv2);
        Vector3 xv1 = new Vector3(0f, 1f, 0);
        float ang = Vector3.Angle(xv2, xv1);
        if (Math.Abs(ang) > 60 && Math.Abs(ang) < 120)
        {
            return tPos;
        }

        tPos.x = 1f * tPos.x - xv2.x*atmr * propConningCoef;
        tPos.y = 0f;
        tPos.z = 1f * tPos.z - xv2.z*atmr* propConningCoef;

        return tPos;
    }

    /// <summary>
    /// Two opposite sideways forces at local z = ±0.3 form a couple about the prop axis, each of
    /// size torque*0.5*propTorqCoef; direction 0 gives propRev -1 and flips the sign.
    /// </summary>
    public virtual void applyTorqForce(){
		Vector3 tPos = new Vector3();
		Vector3 propTorqForce = new Vector3();
		Vector3 tPosOpposite = new Vector3();
		Vector3 propTorqForceOpposite = new Vector3();

		float propRev = -1f;
		if (propDirection == 1) {
			propRev = 1;
		}

		tPos = new Vector3(0f, 0f, 0.3f);

		// With propTorqMaxSpeed 20 and frontal speed 5 the torque factor is (20-5)/20 = 0.75; a
		// speed at or above the limit gives 0.
		float frSpeed = Math.Abs(frontalSpeedMs);
		if (propTorqMaxSpeed > 0) {
			
			if (frSpeed > propTorqMaxSpeed) {
				frSpeed = propTorqMaxSpeed;
			}

			frSpeed = (propTorqMaxSpeed - frSpeed)/propTorqMaxSpeed;
		} else {
			frSpeed = 1f;
		}

		if (propVer == 1 && propMountTorque != 0) {
			propMountTorque = propTorqueV1;
		}

		float torqLoc =frSpeed * adjustAccelerationPropTorque (propMountTorque);
		propTorqForce = new Vector3 (-propRev * torqLoc * 0.5f*propTorqCoef, 0f, 0f);
		mctx.body.AddForceAtPosition (this.transform.TransformDirection (propTorqForce), 
			this.transform.TransformPoint (tPos));

		tPosOpposite = new Vector3 (0f, 0f, -0.3f);
        propTorqForceOpposite =  new Vector3 (propRev * torqLoc * 0.5f * propTorqCoef, 0f, 0f);
        mctx.body.AddForceAtPosition (this.transform.TransformDirection (propTorqForceOpposite), 
			                this.transform.TransformPoint (tPosOpposite));
	}
    
    /// <summary>
    /// The peak force scales with RPM as a fraction of maximum. Each axis rate in deg/s is divided
    /// by degSecLimit and times that peak, so 500 deg/s with limit 10000, peak 0.2 and full RPM
    /// gives 0.01 per force. The first couple reads the body's world z rate and the second the
    /// shared local y rate.
    /// </summary>
    public virtual void applyGyroPrecForces(float degSecLimit, float gyroForceMax)
    {
        Vector3 gyroForce = new Vector3();
        Vector3 gyroForceOpposite = new Vector3();
        Vector3 gyroV = new Vector3();
        Vector3 gyroPosOpposite = new Vector3();
        float gyroForceFact = 0f;
        float gyroForceFactMax = gyroForceMax * (propRPM / propMaxRPM);
        gyroForceFact = mctx.body.angularVelocity.z;
        gyroForceFact = (gyroForceFact / 3.1415926f * 180f); 

        if (gyroForceFact > degSecLimit)
            gyroForceFact =  degSecLimit*0;
        if(gyroForceFact < -degSecLimit)
            gyroForceFact = -degSecLimit*0;
        gyroForceFact = gyroForceFact / degSecLimit * gyroForceFactMax;

        //z-forces
        float scale = propDiamInch / 2f;
        scale = 1;
        gyroV = new Vector3(0f, 0f, 0f + 1*scale);
        gyroForce = new Vector3(0f, -gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForce),
                            this.transform.TransformPoint(gyroV));

        gyroPosOpposite = new Vector3(0f, 0f, 0f -1*scale);
        gyroForceOpposite = new Vector3(0f, gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForceOpposite),
                                this.transform.TransformPoint(gyroPosOpposite));


        //y-forces
        gyroForceFact = mctx.localAngularVelocity.y;
        gyroForceFact = (gyroForceFact / 3.1415926f * 180f);

        if (gyroForceFact > degSecLimit)
            gyroForceFact = degSecLimit;
        if (gyroForceFact < -degSecLimit)
            gyroForceFact = -degSecLimit;
        gyroForceFact = gyroForceFact / degSecLimit * gyroForceFactMax;

        gyroV = new Vector3( 1 * scale, 0f, 0f );
        gyroForce = new Vector3(0f, -gyroForceFact, 0f );
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForce),
                            this.transform.TransformPoint(gyroV));

        gyroPosOpposite = new Vector3(-1 * scale, 0f, 0F);
        gyroForceOpposite = new Vector3(0f, gyroForceFact, 0f );
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForceOpposite),
                                this.transform.TransformPoint(gyroPosOpposite));
    }

    /// <summary>
    /// Multiplies both damping coefficients in applyStabForces.
    /// </summary>
    private float propDampAdjustmentCoef = 1f;
    // reduces the damping of rotor when auto hover is on
    public void setPropDampingAdjustment(float f) { 
        if (f < 0) {
            f = 0;
        }
        propDampAdjustmentCoef = f;
    }
    /// <summary>
    /// Floor damping used when the fade factor dampK is 0; Init clamps it to 0..propDampCoef.
    /// </summary>
    private float propDampCoef1=1f;

    /// <summary>
    /// Tilt, angular speed and linear speed each give a factor in 0..1, and the smallest becomes
    /// dampK. cdamp blends from the floor coefficient at 0 to propDampCoef at 1: with coefficients
    /// 1 and 0.2 and dampK 0.5 it is 0.6. Forces are opposing pairs at unit offsets in the body's
    /// frame that resist its rotation.
    /// </summary>
    public virtual void applyStabForces()
    {
        Vector3 gyroForce = new Vector3();
        Vector3 gyroF = new Vector3();
        Vector3 gyroV = new Vector3();
        Vector3 gyroForceF = new Vector3();
        Vector3 gyroRot = new Vector3();

        float dampHeli = Vector3.Angle(this.transform.InverseTransformDirection(Vector3.up), Vector3.up);

        float angMag = mctx.body.angularVelocity.magnitude;
        float speedmag = mctx.body.velocity.magnitude; 

        if (dampRotRS > 0)
        {
            if (angMag > dampRotRS)
            {
                angMag = dampRotRS;
            }
            angMag = 1 - angMag / dampRotRS;
        }
        else if (dampRotRS < 0)
        {
            angMag = 1;
        }
        else
        {
            angMag = 0;
        }

        if (dampSpeedMS > 0)
        {
            if (speedmag > dampSpeedMS)
            {
                speedmag = dampSpeedMS;
            }
            speedmag = 1 - speedmag / dampSpeedMS;
        }
        else if (dampSpeedMS < 0)
        {
            speedmag = 1;
        }
        else
        {
            speedmag = 0;
        }

        if (dampVertDeg > 0)
        {
            if (dampHeli > dampVertDeg)
            {
                dampHeli = dampVertDeg;
            }
            dampHeli = 1 - dampHeli / dampVertDeg;
        }
        else if (dampVertDeg < 0)
        {
            dampHeli = 1;
        }
        else
        {
            dampHeli = 0;
        }
        float dampK = Math.Min(dampHeli, Math.Min(angMag, speedmag));
        float cdamp = propDampCoef1*propDampAdjustmentCoef +
            (propDampCoef * propDampAdjustmentCoef - propDampCoef1 * propDampAdjustmentCoef) * dampK;

        if (cdamp > 0) {

			// Full stick deflection gives 0, removing damping on that axis while the pilot
			// commands it.
			float ailAdj = 1f - Math.Abs (ailControl);
			float elevAdj = 1f - Math.Abs (elevControl);

            
            gyroForceF = mctx.body.angularVelocity;

            gyroForceF = mctx.body.transform.InverseTransformDirection(gyroForceF);

            if (zRotDampCoef > 0)
            {
                gyroV.Set(1f, 0f, 0f);
                // Scaled by the shared mctx.rpm rather than this prop's own normalized rpm.
                gyroForce.Set(0f, -gyroForceF.z * zRotDampCoef*cdamp * mctx.rpm * elevAdj*0.5f, 0f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);

                gyroV.Set(-1f, 0f, 0f);
                gyroForce.Set(0f, gyroForceF.z*zRotDampCoef*cdamp * mctx.rpm * elevAdj*0.5f, 0f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);
            }

            if (yRotDampCoef> 0)
            {
                gyroV.Set(1f, 0f, 0f);
                gyroForce.Set(0f, 0, gyroForceF.y * yRotDampCoef*cdamp * mctx.rpm*0.5f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);

                gyroV.Set(-1f, 0f, 0f);
                gyroForce.Set(0f, 0, -gyroForceF.y * yRotDampCoef*cdamp * mctx.rpm*0.5f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);
            }

            // This axis runs for any nonzero coefficient, so a negative value reverses its force;
            // y and z require positive values.
            if (xRotDampCoef != 0)
            {
                gyroV.Set(0f, 0f, 1f);
                gyroForce.Set(0f, gyroForceF.x * xRotDampCoef * cdamp * 0.5f* mctx.rpm * ailAdj, 0f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);

                gyroV.Set(0f, 0f, -1f);
                gyroForce.Set(0f, -gyroForceF.x * xRotDampCoef * cdamp* 0.5f * mctx.rpm * ailAdj, 0f);
                gyroF = mctx.body.transform.TransformPoint(gyroV);
                gyroRot = mctx.body.transform.TransformDirection(gyroForce);
                mctx.body.AddForceAtPosition(gyroRot, gyroF);
            }
        }
    }

    /// <summary>
    /// Same scaling as applyGyroPrecForces, but both couples read the shared local angular velocity
    /// and sit at local x = ±1 and z = ±1, each force opposing the rotation that drives it.
    /// </summary>
    public virtual void applyGyroStabForces(float degSecLimit, float gyroForceMax)
    {
        Vector3 gyroForce = new Vector3();
        Vector3 gyroForceOpposite = new Vector3();
        Vector3 gyroV = new Vector3();
        Vector3 gyroPosOpposite = new Vector3();
        float gyroForceFact = 0f;
        float gyroForceFactMax = gyroForceMax * (propRPM / propMaxRPM);


        gyroForceFact = mctx.localAngularVelocity.z;
        gyroForceFact = (gyroForceFact / 3.1415926f * 180f);

        if (gyroForceFact > degSecLimit)
            gyroForceFact = degSecLimit*0;
        if (gyroForceFact < -degSecLimit)
            gyroForceFact = -degSecLimit*0;
        gyroForceFact = gyroForceFact / degSecLimit * gyroForceFactMax;
        gyroV = new Vector3(propDiamInch / 2, 0f, 0f);
        gyroV = new Vector3(1, 0f, 0f);
        gyroForce = new Vector3(0f, -gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForce),
                            this.transform.TransformPoint(gyroV));
        gyroPosOpposite = new Vector3(-propDiamInch / 2, 0f, 0f);
        gyroPosOpposite = new Vector3(-1, 0f, 0f);
        gyroForceOpposite = new Vector3(0f, gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForceOpposite),
                                this.transform.TransformPoint(gyroPosOpposite));

        gyroForceFact = mctx.localAngularVelocity.y;
        gyroForceFact = (gyroForceFact / 3.1415926f * 180f);
        if (gyroForceFact > degSecLimit)
            gyroForceFact = degSecLimit;
        if (gyroForceFact < -degSecLimit)
            gyroForceFact = -degSecLimit;
        gyroForceFact = gyroForceFact / degSecLimit * gyroForceFactMax;
        gyroV = new Vector3(0f, 0f, propDiamInch / 2);
        gyroV = new Vector3(0f, 0f, 1);
        gyroForce = new Vector3(0f, gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForce),
                            this.transform.TransformPoint(gyroV));
        gyroPosOpposite = new Vector3(0f, 0f, -propDiamInch / 2);
        gyroPosOpposite = new Vector3(0f, 0f, -1);
        gyroForceOpposite = new Vector3(0f, -gyroForceFact, 0f);
        mctx.body.AddForceAtPosition(this.transform.TransformDirection(gyroForceOpposite),
                                this.transform.TransformPoint(gyroPosOpposite));
    }
}
