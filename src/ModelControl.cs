/*
 * The component on a model's root that builds a model from its params and runs it. The params are
 * blocks of "key value..." lines parted by empty lines: a block that starts with "part <type>
 * <name>" is one part, any other block holds the model's own values (GameItem reads the first).
 * A template (paramLines1) is read first and the model's own lines override it, part by part.
 * Virtual parts (transmitter, receiver, mixer, motor, gyro) are plain objects that this component
 * starts and steps every fixed step; physics parts are components put on the model's object of
 * their name (under "fmodel"), which the engine runs. The model's root holds "body" (what is
 * seen and collides) and "fmodel" (the objects of the flight model).
 */
using UnityEngine;
using System.Collections.Generic;
using com.evnero.loaders.ac3d;

public class ModelControl : MonoBehaviour
{
	public const float MODELTYPE_HELI = 0;
	public const float MODELTYPE_PLANE = 1;
	public const float MODELTYPE_BOAT = 2;
	public const float MODELTYPE_CAR = 3;
	public const float TRANSFORM_HELI_WING = 1;
	public const float TRANSFORM_PLANE_WING = 2;
	public const float TRANSFORM_BOAT_WING = 3;
	public const float TRANSFORM_CAR_WING = 4;
	public const float TRANSFORM_DRONE_WING = 5;
	public const float TRANSFORM_HELI_ENG = 11;
	public const float TRANSFORM_PLANE_ENG = 12;
	public const float TRANSFORM_BOAT_ENG = 13;
	public const float TRANSFORM_CAR_ENG = 14;
	public const float TRANSFORM_DRONE_ENG = 15;

	public GameObject model;
	public Rigidbody body;
	public ParamsRecord pr;
	public Context ctx;
	public string appDataPath = string.Empty;
	public string modelDirName = string.Empty;
	public GameObject fmodelObj;

	public float modelType, modelSubType, planeType;
	// modes: 1 heli, 2 plane, 4 boat, 8 car, 16 drone; the capabilities of a transformer are their sum
	public int modelTransCapab;
	public float modelTransState;
	// 0 off, 2 switching on, 1 on
	public float transHeliSwitch, transPlaneSwitch, transBoatSwitch, transCarSwitch, transDroneSwitch;
	public float transHeliEngine, transPlaneEngine, transBoatEngine, transCarEngine, transDroneEngine;
	// 0..1 as a mode's surfaces come out; the hull follows the boat, the gear the car
	public float transHeliConv, transPlaneConv, transBoatConv, transCarConv, transDroneConv, transHullConv, transGearConv;

	public float s_shift, rpm, rpmSec, curThrot, propWaterCoef = 1, scaleWaterCoef = 1, liftCoef = 1, dragCoef = 1, inducedDragCoef = 1;
	public float parkProp, parkDegree, verNumber, relativePropPitchDegree;
	public Vector3 localAngularVelocity;
	// the transmitter's channels (SimControl), 12 the elevator stick as the plane autopilot's climb
	// command, 13 the throttle stick as the heli's, cbaseCar+2 how far a car's wheels are out
	public float[] sChan = new float[16];
	public int cbaseCar = 8;
	public float modelCrash, mainRotorCrash, propCrash, tailRotorCrash;
	public float crashSpeed = 5;
	public float transTime = 2;
	public int smokeFlag;
	public ParticleSystem smoke1System;

	private SimPart[] simParts = new SimPart[0];
	private PhysicsPart[] physicsParts = new PhysicsPart[0];
	private PhysicsProp[] props = new PhysicsProp[0];
	private SimReceiver[] receivers = new SimReceiver[0];
	private List<SimMixer> servoMixers = new List<SimMixer>();
	private List<CVServo> servos = new List<CVServo>();
	private List<Quaternion> servoRest = new List<Quaternion>();
	private List<Vector3> servoRot = new List<Vector3>();
	private SoundControl sc;

	// the model folder's AC3D file as objects: its top objects are the model's "body" and "fmodel"
	public static GameObject createInstanceFromFiles(string appDataPath, string modelDirName) {
		string dir = appDataPath + modelDirName;
		if (!System.IO.Directory.Exists(dir)) {
			return null;
		}
		string[] files = System.IO.Directory.GetFiles(dir, "*.ac");
		if (files.Length == 0) {
			Debug.Log("ModelControl: no AC3D file in " + dir);
			return null;
		}
		AC3DModel m = new com.evnero.loaders.ac3d.AC3DLoader().load(files[0]);
		if (m == null) {
			return null;
		}
		return m.createGameObject();
	}

	public static ModelControl createModelFromInstanceNew(GameObject go, string[] paramLines, string[] paramLines1) {
		if (go == null) {
			return null;
		}
		ModelControl mc = go.AddComponent<ModelControl>();
		mc.model = go;
		if (Context.isCreated()) {
			mc.ctx = Context.getContext();
			if (mc.ctx.modelItems != null) {
				GameItem ga = mc.ctx.getModelGameItem(mc.ctx.curModel);
				mc.appDataPath = ga.appDataPath;
				mc.modelDirName = ga.modelDirName;
			}
		}
		Time.fixedDeltaTime = 1.0f / 120;
		mc.buildModel(paramLines, paramLines1);
		return mc;
	}

	private void buildModel(string[] paramLines, string[] paramLines1) {
		pr = new ParamsRecord();
		List<ParamsRecord> records = new List<ParamsRecord>();
		readRecords(paramLines1, records);
		readRecords(paramLines, records);

		modelType = pr.getParamNum(modelType, "modelType");
		modelSubType = pr.getParamNum(modelSubType, "modelSubType");
		planeType = pr.getParamNum(planeType, "planeType");
		verNumber = pr.getParamNum(verNumber, "verNumber");
		parkProp = pr.getParamNum(parkProp, "parkProp");
		parkDegree = pr.getParamNum(parkDegree, "parkDegree");
		liftCoef = pr.getParamNum(liftCoef, "liftCoef");
		dragCoef = pr.getParamNum(dragCoef, "dragCoef");
		inducedDragCoef = pr.getParamNum(inducedDragCoef, "inducedDragCoef");
		scaleWaterCoef = pr.getParamNum(scaleWaterCoef, "scaleWaterCoef");
		crashSpeed = pr.getParamNum(crashSpeed, "crashSpeed");
		modelTransCapab = (int)pr.getParamNum(modelTransCapab, "modelTransCapab");

		body = model.GetComponent<Rigidbody>();
		if (body == null) {
			body = model.AddComponent<Rigidbody>();
		}
		body.mass = pr.getParamNum(body.mass, "modelMass");
		body.centerOfMass = pr.getParamVect(Vector3.zero, "CG");
		body.inertiaTensor = pr.getParamVect(new Vector3(0.1f, 0.1f, 0.1f), "inertiaTensor");
		body.inertiaTensorRotation = Quaternion.identity;

		// a car (or a transformer that can be one) drives on the wheels of its body
		if (modelType == MODELTYPE_CAR || (modelTransCapab & 8) > 0) {
			CarControl cc = model.AddComponent<CarControl>();
			cc.pr = pr;
			cc.mctx = this;
		}

		Transform ft = model.transform.Find("fmodel");
		fmodelObj = ft != null ? ft.gameObject : model;

		// a transformer starts in the mode its params name, any other model is in its type's mode
		float bit = 2;
		if (modelType == MODELTYPE_HELI) bit = modelSubType == 2 ? 16 : 1;
		if (modelType == MODELTYPE_BOAT) bit = 4;
		if (modelType == MODELTYPE_CAR) bit = 8;
		if (modelTransCapab > 0) {
			bit = pr.getParamNum(modelTransCapab & -modelTransCapab, "modelTransState");
		}
		setTransState(bit);

		List<SimPart> sims = new List<SimPart>();
		List<PhysicsPart> phys = new List<PhysicsPart>();
		List<ParamsRecord> simRecords = new List<ParamsRecord>();
		foreach (ParamsRecord r in records) {
			string type = r.getParamVal(null, "part", 0);
			string nm = r.getParamVal(null, "part", 1);
			SimPart sp = null;
			if (type == "transmitter") sp = new SimTransmitter(type, nm);
			if (type == "receiver") sp = new SimReceiver(type, nm);
			if (type == "mixer") sp = new SimMixer(type, nm);
			if (type == "motor") sp = new SimMotor(type, nm);
			if (type == "gyro") sp = new SimGyro(type, nm);
			if (sp != null) {
				sp.pr = r;
				sp.mctx = this;
				sims.Add(sp);
				simRecords.Add(r);
				continue;
			}

			Transform t = findTransform(nm, fmodelObj.transform);
			if (t == null) t = findTransform(nm, model.transform);
			if (t == null) {
				Debug.Log("ModelControl: no object " + nm + " for the part " + type);
				continue;
			}
			PhysicsPart pp = null;
			if (type == "liftsurface" || type == "dummysurface") pp = t.gameObject.AddComponent<PhysicsWing>();
			if (type == "dragsphere") pp = t.gameObject.AddComponent<PhysicsSphere>();
			if (type == "propeller" || type == "dummyprop") pp = t.gameObject.AddComponent<PhysicsProp>();
			if (type == "tailrotor") pp = t.gameObject.AddComponent<PhysicsTailRotor>();
			if (type == "mainrotor") pp = t.gameObject.AddComponent<PhysicsMainRotor>();
			if (pp == null) {
				Debug.Log("ModelControl: unknown part type " + type);
				continue;
			}
			if (type == "dummysurface") r.pType = r.T_DUMMYSURFACE;
			if (type == "dummyprop") r.pType = r.T_DUMMYPROP;
			pp.pr = r;
			pp.mctx = this;
			pp.type = type;
			pp.name = nm;
			phys.Add(pp);
		}
		simParts = sims.ToArray();
		physicsParts = phys.ToArray();

		// the virtual parts read their inputs' names in Start, the physics parts in Init
		for (int i = 0; i < simParts.Length; i++) {
			startSim(simParts[i]);
		}
		List<PhysicsProp> propList = new List<PhysicsProp>();
		List<SimMotor> motors = new List<SimMotor>();
		List<SimReceiver> rcvs = new List<SimReceiver>();
		foreach (PhysicsPart p in physicsParts) {
			if (p is PhysicsProp) {
				((PhysicsProp)p).Init();
				propList.Add((PhysicsProp)p);
			}
			if (p is PhysicsWing) {
				((PhysicsWing)p).Init();
			}
		}
		foreach (SimPart s in simParts) {
			if (s is SimMotor) motors.Add((SimMotor)s);
			if (s is SimReceiver) rcvs.Add((SimReceiver)s);
		}
		props = propList.ToArray();
		receivers = rcvs.ToArray();

		// hand each part its inputs
		ControlDataInterface[] controls = simParts;
		for (int i = 0; i < simParts.Length; i++) {
			simParts[i].findControllingPart(controls);
			SimMixer mx = simParts[i] as SimMixer;
			if (mx != null) {
				mx.controlledPartName = simRecords[i].getParamVal(string.Empty, "controlledPartName");
				mx.controlledPartType = simRecords[i].getParamVal(string.Empty, "controlledPartType");
				mx.findControlledPart(physicsParts);
				if (mx.controlledPart != null) {
					servoMixers.Add(mx);
					servos.Add(new CVServo());
					servoRest.Add(mx.controlledPart.transform.localRotation);
					servoRot.Add(simRecords[i].getParamVect(Vector3.zero, "rotAxis") * simRecords[i].getParamNum(0, "angle"));
				}
			}
		}
		foreach (PhysicsProp p in props) {
			p.findControllingPart(controls);
			p.findGearBoxPart(motors.ToArray());
			// a propeller driven by a part that is no motor (a quad's mixer) takes its RPM from its channel
			foreach (SimPart s in simParts) {
				if (s.name == p.inputMotorName && s.type == p.inputMotorType && !(s is GearBoxInterface)) {
					p.controllingPartThrot = s;
				}
			}
		}
		foreach (PhysicsPart p in physicsParts) {
			if (p is PhysicsWing) {
				((PhysicsWing)p).findPropWashProps(props);
			}
		}
	}

	// Adds the blocks of lines (parted by empty lines) to the model's record or to the parts' records.
	private void readRecords(string[] lines, List<ParamsRecord> records) {
		if (lines == null) {
			return;
		}
		int start = 0;
		for (int i = 0; i <= lines.Length; i++) {
			if (i < lines.Length && lines[i] != null && lines[i].Trim().Length > 0) {
				continue;
			}
			if (i > start) {
				string[] block = new string[i - start];
				System.Array.Copy(lines, start, block, 0, block.Length);
				ParamsRecord r = new ParamsRecord(block);
				string type = r.getParamVal(null, "part", 0);
				ParamsRecord same = null;
				foreach (ParamsRecord p in records) {
					if (type != null && p.getParamVal(null, "part", 0) == type && p.getParamVal(null, "part", 1) == r.getParamVal(null, "part", 1)) {
						same = p;
					}
				}
				if (type == null) {
					pr.addRecord(r);
				} else if (same != null) {
					same.addRecord(r);
				} else {
					records.Add(r);
				}
			}
			start = i + 1;
		}
	}

	// the virtual parts' Start and FixedUpdate hide SimPart's, so each is called through its own type
	private void startSim(SimPart s) {
		if (s is SimReceiver) ((SimReceiver)s).Start();
		else if (s is SimMixer) ((SimMixer)s).Start();
		else if (s is SimMotor) ((SimMotor)s).Start();
		else if (s is SimGyro) ((SimGyro)s).Start();
		else s.Start();
	}

	private void fixedUpdateSim(SimPart s, float fdt) {
		if (s is SimReceiver) ((SimReceiver)s).FixedUpdate(fdt);
		else if (s is SimMixer) ((SimMixer)s).FixedUpdate(fdt);
		else if (s is SimMotor) ((SimMotor)s).FixedUpdate(fdt);
		else if (s is SimGyro) ((SimGyro)s).FixedUpdate(fdt);
		else s.FixedUpdate(fdt);
	}

	public static void organizeModel(ModelControl mc) {
		// the flight model's objects are not seen
		if (mc.fmodelObj != mc.model) {
			foreach (Renderer r in mc.fmodelObj.GetComponentsInChildren<Renderer>()) {
				r.enabled = false;
			}
		}
		// a body read from a file has meshes and no colliders: it gets them from its meshes
		Transform bt = mc.model.transform.Find("body");
		if (bt != null && bt.GetComponentsInChildren<Collider>().Length == 0) {
			new CreateCollider().addColliders(bt);
		}
		GameObject smoke = new GameObject("smoke");
		smoke.transform.parent = mc.model.transform;
		smoke.transform.localPosition = Vector3.zero;
		mc.smoke1System = smoke.AddComponent<ParticleSystem>();
		mc.smoke1System.Stop();
		if (mc.ctx != null) {
			mc.ctx.modelTransState = mc.modelTransCapab > 0 ? mc.modelTransState : 0;
		}
	}

	public static void organizeSound(int type, ModelControl mc, string appDataPath, string modelDirName) {
		// 1: a model from files, its sounds read from its folder; 2: from the resources
		float mt = mc.modelType == MODELTYPE_HELI ? 0 : 1;
		float mts = mc.modelType == MODELTYPE_CAR ? 1 : mc.modelSubType;
		mc.sc = new SoundControl();
		mc.sc.setParams(type == 1 ? 0 : 1, mc, appDataPath, modelDirName, mc.model, mt, mts);
		mc.sc.loadSound();
	}

	public void muteSound(bool f) {
		if (sc != null) {
			sc.muteSound(f);
		}
	}

	public Vector3 getModelBoundsMin() {
		bool any = false;
		Bounds b = new Bounds();
		foreach (Collider c in model.GetComponentsInChildren<Collider>()) {
			if (!c.enabled || c.isTrigger) continue;
			if (!any) b = c.bounds; else b.Encapsulate(c.bounds);
			any = true;
		}
		if (!any) {
			return Vector3.zero;
		}
		return b.min - model.transform.position;
	}

	public PhysicsProp[] getProps() {
		return props;
	}

	public SimReceiver[] getReceivers() {
		return receivers;
	}

	// the height of a point over what is below it, the model itself left out
	public float getGroundDistance(Vector3 p) {
		float d = 1000;
		foreach (RaycastHit h in Physics.RaycastAll(p, Vector3.down, 1000)) {
			if (h.collider.attachedRigidbody == body) continue;
			if (h.distance < d) d = h.distance;
		}
		return d;
	}

	public Wind getWind() {
		if (ctx == null) {
			return null;
		}
		return ctx.wind;
	}

	public Transform findTransform(string name, Transform t) {
		if (t == null) {
			return null;
		}
		if (t.name == name) {
			return t;
		}
		for (int i = 0; i < t.childCount; i++) {
			Transform t1 = findTransform(name, t.GetChild(i));
			if (t1 != null) {
				return t1;
			}
		}
		return null;
	}

	// A mode that is switched on (2) comes out over transTime and is on (1) when fully out; modes
	// switched off (0) go in. An engine's power follows its mode's way out or in.
	private void setTransState(float bit) {
		transHeliSwitch = bit == 1 ? 1 : 0;
		transPlaneSwitch = bit == 2 ? 1 : 0;
		transBoatSwitch = bit == 4 ? 1 : 0;
		transCarSwitch = bit == 8 ? 1 : 0;
		transDroneSwitch = bit == 16 ? 1 : 0;
		transHeliConv = transHeliSwitch;
		transPlaneConv = transPlaneSwitch;
		transBoatConv = transBoatSwitch;
		transCarConv = transCarSwitch;
		transDroneConv = transDroneSwitch;
		modelTransState = bit;
		updateTransform(0);
	}

	private void updateTransform(float fdt) {
		float step = fdt / transTime;
		switchMode(ref transHeliSwitch, ref transHeliConv, ref transHeliEngine, 1, step);
		switchMode(ref transPlaneSwitch, ref transPlaneConv, ref transPlaneEngine, 2, step);
		switchMode(ref transBoatSwitch, ref transBoatConv, ref transBoatEngine, 4, step);
		switchMode(ref transCarSwitch, ref transCarConv, ref transCarEngine, 8, step);
		switchMode(ref transDroneSwitch, ref transDroneConv, ref transDroneEngine, 16, step);
		transHullConv = transBoatConv;
		transGearConv = transCarConv;
	}

	private void switchMode(ref float sw, ref float conv, ref float engine, float bit, float step) {
		if (sw == 0) {
			conv = Mathf.Max(0, conv - step);
		} else {
			conv = Mathf.Min(1, conv + step);
		}
		if (sw == 2 && conv == 1) {
			sw = 1;
			modelTransState = bit;
			if (ctx != null) {
				ctx.modelTransState = bit;
			}
		}
		engine = conv;
	}

	// the pilot's sticks and switches as the transmitter's channels
	private void readSticks() {
		for (int i = 1; i <= 4; i++) {
			sChan[i] = 0;
			if (ctx != null && ctx.ctl != null) {
				sChan[i] = ctx.ctl.getAxis(i);
			} else if (i == SimControl.AXIS_THROTLE) {
				sChan[i] = -1;
			}
		}
		sChan[(int)SimControl.AXIS_PITCH] = sChan[(int)SimControl.AXIS_THROTLE];
		sChan[12] = sChan[(int)SimControl.AXIS_ELEVATOR];
		sChan[13] = sChan[(int)SimControl.AXIS_THROTLE];
		if (ctx != null) {
			sChan[(int)SimControl.AXIS_IDLEUP] = ctx.idleUp;
			sChan[(int)SimControl.AXIS_THROTLE_HOLD] = ctx.throttleHold;
		}
		// the throttle hold keeps a heli's motor at idle
		if (transHeliEngine == 1 && sChan[(int)SimControl.AXIS_THROTLE_HOLD] == 1) {
			sChan[(int)SimControl.AXIS_THROTLE] = -1;
		}
		sChan[cbaseCar + 2] = transGearConv;
	}

	void FixedUpdate() {
		if (body == null) {
			return;
		}
		float fdt = Time.fixedDeltaTime;
		localAngularVelocity = transform.InverseTransformDirection(body.angularVelocity);
		updateTransform(fdt);
		readSticks();
		for (int i = 0; i < simParts.Length; i++) {
			fixedUpdateSim(simParts[i], fdt);
		}
		// a mixer with a controlled surface turns it through a servo
		for (int i = 0; i < servoMixers.Count; i++) {
			float pos = servos[i].getPosition(servoMixers[i].getControlData(1), fdt);
			servoMixers[i].controlledPart.transform.localRotation = servoRest[i] * Quaternion.Euler(servoRot[i] * pos);
		}
		if (ctx != null) {
			ctx.updateModelUse(fdt, body);
			ctx.groundDistance = getGroundDistance(body.position);
		}
	}

	void Update() {
		if (sc != null) {
			sc.Update(Time.deltaTime);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (modelCrash > 0 || body.isKinematic) {
			return;
		}
		bool crash = collision.relativeVelocity.magnitude > crashSpeed;
		foreach (ContactPoint c in collision.contacts) {
			PhysicsProp p = c.thisCollider != null ? c.thisCollider.GetComponentInParent<PhysicsProp>() : null;
			if (p == null) continue;
			if (p is PhysicsMainRotor) mainRotorCrash = 1;
			else if (p is PhysicsTailRotor) tailRotorCrash = 1;
			else propCrash = 1;
			crash = true;
		}
		if (!crash) {
			return;
		}
		modelCrash = 2;
		if (ctx != null) {
			ctx.crashFlag = 1;
		}
	}
}

// The pilot's transmitter as a virtual part: channel n is the model's sChan[n].
public class SimTransmitter : SimPart
{
	public SimTransmitter(string t, string n) : base(t, n)
	{
	}

	public override float getControlData(float channel)
	{
		int i = (int)channel;
		if (mctx == null || i < 0 || i >= mctx.sChan.Length) return 0;
		return mctx.sChan[i];
	}
}
