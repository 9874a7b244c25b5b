/*
 * Models a single part of a vehicle. The part works as an aerodynamic or hydrodynamic lift
 * surface, and it can also act as a wheel, a buoyant float or a set of particle water jets,
 * depending on its parameters. Init reads the settings from pr and binds mctx, the root
 * ModelControl, which every later step reads. Start picks one mode: a float with BuoyancyForce, a
 * joint axis that can carry a UniversalWheel, or a lift surface sized from its mesh bounds. Update
 * drives the jets, switches colliders and sets the wheel visuals. FixedUpdate then applies wheel
 * forces, or computes lift and drag and adds them to mctx.body.
 */
using UnityEngine;

public class PhysicsWing : PhysicsPart
{
  public string propObjectName = "propeller1";
  GameObject propObject = null;
  Propeller1 prop = null;
  public float washCoef = 0f;

  /// <summary>
  /// Planform area of the surface. getMeshInfo sets it to the x extent times the z extent times the
  /// fmodel x and z scales, and Start then multiplies it by wingSizeCoef.
  /// </summary>
  float wingSize;
  /// <summary>
  /// World position of the mesh center (centerMove), refreshed on every physics step. Velocity,
  /// wind and ground distance are all sampled here.
  /// </summary>
  Vector3 pt;
  float debug = 0f;
  /// <summary>
  /// Values 0 to 2 select a built-in profile. Value 3 means the data was read from a file, and this
  /// also switches updateForces to the V4 lookups keyed by attackAngle.
  /// </summary>
  float airfoilIndex;
  float controlSound;
  float[] customLiftIndex180Pos = {0, 5, 10, 16, 20, 25, 30, 45, 50, 60, 80, 90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180};
  float[] customLiftData180Pos = {0, 0.49f, 0.8f, 0.7f, 0.75f, 0.85f, 1.0f, 1.1f, 1.05f, 0.9f, 0.35f, 0, 0.35f, 0.9f, 1.05f, 1.1f, 1.0f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0};
  float[] customDragIndex180Pos = {0, 10, 11, 20, 25, 30, 50, 60, 70, 80, 90, 100, 110, 120, 130, 150, 155, 160, 169, 170, 180};
  float[] customDragData180Pos = {0, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.80f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f, .02f, 0};
  float[] customLiftIndex180Neg = {0, 5, 10, 16, 20, 25, 30, 45, 50, 60, 80, 90, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180};
  float[] customLiftData180Neg = {0, 0.49f, 0.8f, 0.7f, 0.75f, 0.85f, 1.0f, 1.1f, 1.05f, 0.9f, 0.35f, 0, 0.35f, 0.9f, 1.05f, 1.1f, 1.0f, 0.85f, 0.75f, 0.7f, 0.8f, 0.49f, 0};
  float[] customDragIndex180Neg = {0, 10, 11, 20, 25, 30, 50, 60, 70, 80, 90, 100, 110, 120, 130, 150, 155, 160, 169, 170, 180};
  float[] customDragData180Neg = {0, 0.02f, 0.11f, 0.3f, 0.4f, 0.6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.80f, 1.7f, 1.5f, 1.3f, 0.6f, 0.4f, 0.3f, 0.11f, .02f, 0};

  public float wingSizeCoef = 1f;
  float liftCoef = 1f;
  float dragCoef = 1f;
  float inducedDragCoef = 1f;
  string airfoilDataName = "NACA-0009";
  /// <summary>
  /// Only the exact value 1 turns ground effect on.
  /// </summary>
  public float groundEffectEnabled = 0;
  public float groundEffectExtraLiftCoef = 0.5f;
  public float groundEffectMaxHeight = 1.0f;
  /// <summary>
  /// Fraction of the half-span (x) and half-chord (z) by which the lift application point is
  /// shifted toward the side the airflow comes from.
  /// </summary>
  float liftPosXCoef = 0.5f;
  float liftPosZCoef = 0f;
  /// <summary>
  /// When 1, the lift-point shift is not reduced as the angle approaches 90 degrees.
  /// </summary>
  float liftPosXLocked = 1f;
  float liftPosZLocked = 1f;

  float maxSpeed = 100f;
  /// <summary>
  /// Sentinel starting values so the first mesh vertex replaces them. After getMeshInfo, the l and
  /// h fields hold negative and positive half-extents measured from centerMove.
  /// </summary>
  float lX = 9999f;
  float hX = -9999f;
  float lZ = 9999f;
  float hZ = -9999f;
  float lY = 9999f;
  float hY = -9999f;
  Vector3 centerMove = new Vector3();
  /// <summary>
  /// An x of 999 marks that no previous position has been sampled yet, so no velocity is derived
  /// from this placeholder.
  /// </summary>
  Vector3 ptOld = new Vector3(999, 0, 0);

  // wind/rotor:
  string thrustWashName = "";
  float propWashCoef = 0;

  string renderGroupName = "";
  string breakPartName = "";
  /// <summary>
  /// 1 and 2 fade the forces for flow from one z side; any other positive value boosts them (see
  /// updateForces).
  /// </summary>
  public float sideBlocked = 0;

  // wheel
  float advanced = 0f;
  float jointCreate = 1;
  float jointCreateAxis = 0;
  float jointAxisType = 0;
  float wheelRadiusCoef = 1;
  float wheelSuspCoef = 1;
  float wheelVisualPos = 0;
  float wheelVisualRotationCoef = 1;
  float wheelVisualSuspCoef = 1;
  float wheelSuspParent = 0;
  float wheelSpring;
  float wheelDamping;
  float wheelBraking = 0.1f;
  float wheelSpringCompressCoef;
  string jointAttachToName = "LArm";
  float jointInitPos = 0;
  float jointAxis1Acc;
  float jointAxis1Velocity;
  /// <summary>
  /// The axis limits default to the static v999 value.
  /// </summary>
  float jointAxis1MinPos = v999;
  float jointAxis1MaxPos = v999;
  float jointAxis2Acc;
  float jointAxis2Velocity;
  float jointSpringConst = 10;
  float jointDampCoef = 1;
  float jointBreakLinearForce = 1000000;
  float jointBreatRotationalForce = 1000000;
  float jointPartMass = 0.1f;
  float jointPartMaterial = 1;
  float jointColisionEnabled = 0;
  float jointPartRetractable = 0;

  public float objectDamping = 0;
  public float objectBounce = 0;
  public float objectBSpeed = 1000f;
  public float objectFSpeed = 1000f;
  public float objectFriction = 2.0f;
  public float objectFrictionOrt = 2.0f;
  public float objectSpring = 100f;
  bool retracted = false;

  // wheel simulation:
  GameObject wheel;
  /// <summary>
  /// Largest half-extent of the wheel mesh, with 0.1 kept if no mesh is found. The wheel radius,
  /// collider radius and suspension travel all scale from it.
  /// </summary>
  float wcr;
  GameObject wgo;
  GameObject wgoS;
  WheelCollider wc;
  JointSpring wcJS;
  UniversalWheel uw;
  /// <summary>
  /// Accumulated visual wheel spin in degrees, applied about local z.
  /// </summary>
  float wrot;
  float propWashDistanceCoef = 0.4f;
  /// <summary>
  /// Base relative speed at which prop wash fades to zero. It is multiplied by
  /// propWashDistanceCoef.
  /// </summary>
  float rotSpeedLimit = 10f;

  Vector3 worldSpeedVect;
  Vector3 windVect = new Vector3();
  /// <summary>
  /// Sum of the surface's own world velocity and the wind and wash vector. This is what the
  /// aerodynamic angles are derived from.
  /// </summary>
  Vector3 worldSpeedVectRel = new Vector3();
  Vector3 localSpeedVect;
  Vector3 localSpeedVectNorml;
  Vector3 localLiftVect = new Vector3(0, 1, 0);
  Vector3 worldLiftVect;
  Vector3 localDragVect;
  Vector3 worldDragVect;
  Vector3 vect1;
  Vector3 localLiftPos;
  Vector3 worldLiftPos;
  float mySpeedMs;
  public float lift;
  public float drag;
  /// <summary>
  /// alfaDeg spans -180..180 and covers flow from behind. alfa90 is the same angle folded into
  /// -90..90.
  /// </summary>
  float alfaDeg = 0;
  float alfa90 = 0;
  float s1, attackAngle;
  Airfoil af = new Airfoil();
  int k;
  int stepCount;
  /// <summary>
  /// Radians per degree. Dividing an Asin result by it gives degrees.
  /// </summary>
  float oneDeg = 0.017453292f;
  float variableLiftCoef1 = 1;
  float variableDragCoef1 = 1;
  /// <summary>
  /// Runtime lift multiplier, kept non-negative by setVarLiftCoef and applied after all other lift
  /// scaling.
  /// </summary>
  public float variableLiftCoef = 1;
  float variableDragCoef = 1;
  Vector3 thrustVect;
  bool isWheel = false;
  bool isAxis = false;
  public bool isDummy = false;
  bool attached = true;
  /// <summary>
  /// Buoyancy settings for float parts. They are read in Start and pushed to BuoyancyForce on every
  /// physics step.
  /// </summary>
  float wFloatDragCoef;
  float wFloatAngularDragCoef;
  float wFloatLiftCoef = 1;
  Vector3 wFloatPos = new Vector3(0, 0, 0);
  Vector3 wFloatScale = new Vector3(1, 1, 1);
  Vector3 wFloatRot = new Vector3(0, 0, 0);
  SphereCollider wheelSphereCollider;
  /// <summary>
  /// Per-step force multiplier. It is 1 except for boat wings, where it follows immersion depth.
  /// </summary>
  float waterCoef1 = 1;
  /// <summary>
  /// Number of water jet particle emitters. All jet arrays below are sized to it.
  /// </summary>
  int waterJet = 0;
  string[] wName;
  Vector3[] waterLoc;
  Vector3[] waterRot;
  float ySave;
  float[] wOption;
  float[] wGravity;
  Vector3[] wControlMode;
  Vector3[] wStartColor;
  Vector3[] wEndColor;
  float[] wStartAlpha, wEndAlpha, wConeAngle, wEmitRadius, wMaxPart, wPartRate;
  float[] wStartSize, wExpandRate, wStartSpeed, wLifetime;
  GameObject[] waterJetObj;
  ParticleSystem[] psysArr;
  ParticleSystem psys;

  RaycastHit hit;
  /// <summary>
  /// Set to 1 while the car engine handles the wheel. Clearing it triggers setWheelParams to
  /// restore the base wheel settings.
  /// </summary>
  float carFlag = 0;
  public Vector3 wColCenter = new Vector3();
  public float waterDist = 0;
  public float oneSided = 0; // when set to 1, lift is not generated when moving lower than pi/2 degree (can move only upwards)
  public float waterCoef = 0;
  public float floater = 0;
  public float wColRadius = 0;
  SphereCollider waterSpereCol;
  PhysicsProp thrustWash;
  /// <summary>
  /// Negative inputs are clamped to zero, so this multiplier can weaken or cancel lift but never
  /// reverse it.
  /// </summary>
  public void setVarLiftCoef(float f)
  {
    if (f < 0) f = 0;
    variableLiftCoef = f;
  }
  /// <summary>
  /// Same non-negative clamp as for lift.
  /// </summary>
  public void setVarDragCoef(float f)
  {
    if (f < 0) f = 0;
    variableDragCoef = f;
  }
  /// <summary>
  /// Chooses the part's mode. Float dummies set up buoyancy and return early. Joint axes (advanced
  /// 2, jointCreate 1, jointCreateAxis &gt; 0) reparent the body copy, may build a wheel, and then
  /// return before airfoil setup. Every other part becomes a lift surface.
  /// </summary>
  private void Start()
  {
    if (pr.pType == pr.T_DUMMYSURFACE) isDummy = true;
    else isDummy = false;
    // The jet count is read here rather than in Init, so the particle objects are built before the
    // first Update calls setJetSystem.
    waterJet = (int)pr.getParamNum(waterJet, "waterJet");
    if (waterJet > 0)
    {
      initJetSystem();
      setJetSystem(0);
    }
    // Extra sphere collider whose enabled state Update toggles with transHullConv, opposite to the
    // wheel sphere collider.
    if (wColRadius > 0)
    {
      waterSpereCol = gameObject.AddComponent<SphereCollider>() as SphereCollider;
      waterSpereCol.radius = wColRadius;
      waterSpereCol.center = wColCenter;
    }
    if (floater == 1 && isDummy)
    {
      wFloatDragCoef = pr.getParamNum(0, "wFloatDragCoef");
      wFloatAngularDragCoef = pr.getParamNum(1, "wFloatAngularDragCoef");
      wFloatLiftCoef = pr.getParamNum(0, "wFloatLiftCoef");
      wFloatPos = pr.getParamVect(wFloatPos, "wFloatPos");
      wFloatPos = pr.getParamVect(wFloatPos, "wFloatPos");
      wFloatRot = pr.getParamVect(wFloatRot, "wFloatRot");
      wFloatScale = pr.getParamVect(wFloatScale, "wFloatScale");
      gameObject.transform.localRotation = Quaternion.Euler(wFloatRot);
      // The BoxCollider on the first child defines the buoyant volume.
      Transform tr = gameObject.transform.GetChild(0);
      BoxCollider c = null;
      if (tr != null)
      {
        c = tr.gameObject.GetComponent<BoxCollider>();
      }
      if (c != null)
      {
        // As a trigger, the box stops producing physical contacts.
        c.isTrigger = true;
        BuoyancyForce b = gameObject.AddComponent<BuoyancyForce>() as BuoyancyForce;
        b.setRigidbody(mctx.body);
        b.BuoyancyCollider = c;
        b.WeightFactor = wFloatLiftCoef;
        b.DragScalar = wFloatDragCoef;
        b.AngularDragScalar = wFloatAngularDragCoef;
        // Size is scaled per axis by wFloatScale, and the center is replaced outright by
        // wFloatPos.
        c.size = Vector3.Scale(c.size, wFloatScale);
        c.center = wFloatPos;
      }
      // Float parts skip the mesh and airfoil setup and never compute lift.
      return;
    }
    else
      if (advanced == 2 && jointCreate == 1 && jointCreateAxis > 0)
    {
      isAxis = true;
      // Joint roots are located by name (attach name plus "_rot"), searched recursively under
      // "body" and, for non-dummies, "fmodel".
      string jointSearchName = jointAttachToName + "_rot";

      Transform body;
      Transform fmodel;
      Transform wrootJointR = null;
      Transform wrootJointRF = null;
      body = transform.root.gameObject.transform.Find("body");
      fmodel = transform.root.gameObject.transform.Find("fmodel");
      if (body != null)
      {
        wrootJointR = findChild(body, jointSearchName);
      }
      if (!isDummy && fmodel != null)
      {
        wrootJointRF = findChild(fmodel, jointSearchName);
      }

      // If no named joint exists, a dummy falls back to its great-grandparent and a main part
      // falls back to body itself.
      if (wrootJointR == null)
      {
        if (isDummy) wrootJointR = gameObject.transform.parent.parent.parent;
        if (!isDummy) wrootJointR = body;
      }
      // The matching visual object under body is found by the grandparent's name. Without it the
      // part keeps no wheel and stays an axis.
      string objName = transform.parent.parent.name;
      Transform tr0 = findChild(body, objName);

      if (tr0 == null)
      {
        Debug.Log("Liftsurface start: Corresponding body object not found for " + objName);
        return;
      }
      if (tr0 != null && wrootJointR != null)
      {
        // Reparenting makes the body copy follow the joint root.
        tr0.parent = wrootJointR;
      }
      if (!isDummy && wrootJointRF != null)
      {
        transform.parent.parent.parent = wrootJointRF;
      }
      // Expects the wheel mesh to be the first child of the first child of tr0.
      Transform tr1 = tr0.GetChild(0).GetChild(0); // wheel
      wheel = tr1.gameObject;

      wcr = 0.1f;
      MeshFilter mf = wheel.GetComponent<MeshFilter>();
      if (mf != null)
      {
        Mesh m = mf.sharedMesh;
        if (m != null)
        {
          // Radius is the largest mesh half-extent. For example, extents (0.05, 0.3, 0.3) give wcr
          // = 0.3.
          wcr = m.bounds.extents.x;
          if (wcr < m.bounds.extents.y)
            wcr = m.bounds.extents.y;
          if (wcr < m.bounds.extents.z)
            wcr = m.bounds.extents.z;
        }
      }
      // wheel mesh collider is often causing plane to flip.
      // so disable it:
      Collider[] a = wheel.GetComponents<Collider>();
      for (int i = 0; i < a.Length; i++) Destroy(a[i]);

      isWheel = false;
      // Wheel behaviour is enabled only when the object's name contains "Wheel" or "wheel".
      if (objName.IndexOf("Wheel") >= 0) isWheel = true;
      if (objName.IndexOf("wheel") >= 0) isWheel = true;
      if (isWheel)
      {
        // The collider object sits at the wheel position under a helper parent attached to the
        // joint root. ySave records its starting local height so updateWheelPos can offset it
        // later.
        wgo = new GameObject();
        wgo.name = transform.name + "-col";
        wgo.transform.position = tr1.position + new Vector3(0, 0, 0);
        wgo.transform.rotation = tr1.rotation;
        GameObject parentObj = new GameObject();
        parentObj.transform.position = wgo.transform.position;
        parentObj.transform.rotation = wgo.transform.rotation;
        parentObj.transform.parent = wrootJointR;
        parentObj.transform.name = wgo.transform.name + "1";
        wgo.transform.parent = parentObj.transform;
        ySave = wgo.transform.localPosition.y;
        wgo.transform.localEulerAngles = new Vector3(0, 90, 0);

        uw = wgo.AddComponent<UniversalWheel>();
        wheelSphereCollider = wgo.AddComponent<SphereCollider>();
        // The sphere is 10% larger than the UniversalWheel radius (wheelRadiusCoef * wcr).
        wheelSphereCollider.radius = wheelRadiusCoef * wcr * 1.1f;

        // If the material fails to load, the collider keeps the default material.
        PhysicMaterial m1 = Resources.Load<PhysicMaterial>("Common/Materials/WheelColMat");
        if (m1 == null)
          Debug.Log("falied to load wheel colider material Common/Materials/WheelColMat");
        if (m1 != null) wheelSphereCollider.material = m1;
        setWheelParams();
      }
    }

    // Axis parts have no lift surface, so mesh sizing and airfoil loading are skipped.
    if (isAxis) return;

    // getMeshInfo must run before wingSize is scaled below, because it overwrites wingSize.
    getMeshInfo();

    af = new Airfoil();
    airfoilIndex = 3;

    // Three profile names map to built-in indices. Any other name keeps index 3 and is read from
    // the model directory.
    if (airfoilDataName == "NACA-0009") airfoilIndex = 0;
    if (airfoilDataName == "NACA-0012") airfoilIndex = 1;
    if (airfoilDataName == "NACA-0015") airfoilIndex = 2;
    if (airfoilIndex == 3)
    {
      af.readAirfoils(mctx.appDataPath, mctx.modelDirName, airfoilDataName);
    }

    wingSize = wingSize * wingSizeCoef;
    // The propeller is looked up by name, and FixedUpdate repeats this lookup on every step.
    propObject = GameObject.Find(propObjectName);
    if (propObject != null)
    {
      prop = propObject.GetComponent<Propeller1>();
    }
  }
  /// <summary>
  /// Allocates parallel per-jet arrays and fills them from indexed parameters. It then creates one
  /// child object per jet with a ParticleSystem and sets the static emitter settings.
  /// </summary>
  void initJetSystem()
  {
    if (waterJet == 0) return;
    wOption = new float[waterJet];
    waterLoc = new Vector3[waterJet];
    waterRot = new Vector3[waterJet];
    psysArr = new ParticleSystem[waterJet];
    wName = new string[waterJet];
    wStartColor = new Vector3[waterJet];
    wEndColor = new Vector3[waterJet];
    wStartAlpha = new float[waterJet];
    wEndAlpha = new float[waterJet];
    wControlMode = new Vector3[waterJet];
    wGravity = new float[waterJet];
    wConeAngle = new float[waterJet];
    wEmitRadius = new float[waterJet];
    wMaxPart = new float[waterJet];
    wPartRate = new float[waterJet];
    wStartSize = new float[waterJet];
    wExpandRate = new float[waterJet];
    wStartSpeed = new float[waterJet];
    wLifetime = new float[waterJet];
    waterJetObj = new GameObject[waterJet];
    for (int i = 0; i < waterJet; i++)
    {
      waterLoc[i] = pr.getParamVect(waterLoc[i], "waterLoc", i);
      waterRot[i] = pr.getParamVect(waterRot[i], "waterRot", i);
      wControlMode[i] = pr.getParamVect(wControlMode[i], "wControlMode", i);
      wStartColor[i] = pr.getParamVect(new Vector3(1, 1, 1), "wStartColor", i);
      wEndColor[i] = pr.getParamVect(new Vector3(1, 1, 1), "wEndColor", i);
      wStartAlpha[i] = pr.getParamNum(1, "wStartAlpha", i);
      wEndAlpha[i] = pr.getParamNum(0.1f, "wEndAlpha", i);
      wOption[i] = pr.getParamNum(0, "wOption", i);
      wName[i] = pr.getParamVal("Splash", "wName", i);

      wGravity[i] = pr.getParamNum(-9, "wGravity", i);
      wConeAngle[i] = pr.getParamNum(10, "wConeAngle", i);
      wEmitRadius[i] = pr.getParamNum(0.1f, "wEmitRadius", i);
      wMaxPart[i] = pr.getParamNum(1000, "wMaxPart", i);
      wPartRate[i] = pr.getParamNum(100, "wPartRate", i);
      wStartSize[i] = pr.getParamNum(0.1f, "wStartSize", i);
      wExpandRate[i] = pr.getParamNum(1f, "wExpandRate", i);
      wStartSpeed[i] = pr.getParamNum(6f, "wStartSpeed", i);
      wLifetime[i] = pr.getParamNum(5, "wLifetime", i);

    }
    for (int i = 0; i < waterJet; i++)
    {
      waterJetObj[i] = new GameObject();
      waterJetObj[i].transform.parent = gameObject.transform;
      waterJetObj[i].name = "WaterJet" + (i + 1);
      waterJetObj[i].transform.localPosition = waterLoc[i];
      // Base orientation is 90 degrees about y. The configured rotation is then applied with its
      // axes remapped: x takes -z, and z takes x. setJetSystem repeats this with z scaled by
      // intensity.
      Vector3 va = new Vector3(0, 90, 0);
      waterJetObj[i].transform.localRotation = Quaternion.Euler(va);
      va.x = -waterRot[i].z;
      va.y = waterRot[i].y;
      va.z = waterRot[i].x;

      waterJetObj[i].transform.Rotate(va);
      psysArr[i] = waterJetObj[i].AddComponent<ParticleSystem>();
      psys = psysArr[i];
      string particlesName = "Common/Particles/" + wName[i];
      Debug.Log("Try loading material  material " + particlesName);
      Material mat = null;
      // A failed or empty load is only logged, and the renderer receives a null material.
      try
      {
        mat = Resources.Load<Material>(particlesName);
      } catch(System.Exception e)
      {
        Debug.Log("Load material error:  " + e.Message);
      }

      if (mat == null)
      {
        Debug.Log(" load null material " + particlesName);
      }
      ParticleSystemRenderer prs = waterJetObj[i].GetComponent<ParticleSystemRenderer>();
      if (prs != null)
      {
        prs.material = mat;
        prs.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        prs.receiveShadows = false;
        prs.maxParticleSize = 10;
        prs.minParticleSize = 0.01f;
      }
      if (prs==null)
      {
        Debug.Log(" particle system renderer is null");
      }
      psys.loop = true;
      psys.startLifetime = wLifetime[i];
      psys.startSize = wStartSize[i];
      psys.startSpeed = wStartSpeed[i];
      psys.simulationSpace = ParticleSystemSimulationSpace.World;
    }
  }
  /// <summary>
  /// Recomputes each jet's emitter settings from an intensity value (rpm from Update, 0 from
  /// Start). wControlMode.x picks the source: 0 is full, 1 and 3 ramp the input through y..z and
  /// multiply by propWaterCoef, 2 and 4 ramp speed, and 5 takes the larger of a throttle ramp and a
  /// speed ramp. Modes 1 and 2 also set c1 to the intensity; other modes leave c1 at 1.
  /// </summary>
  void setJetSystem(float trot)
  {
    float c = 1;
    float c1 = 1;
    if (waterJet == 0) return;
    float trot0 = trot;
    for (int i = 0; i < waterJet; i++)
    {
      trot = trot0;
      psys = psysArr[i];
      c = 1;
      c1 = 1;
      // Body speed is scaled by 2.23694 before ramping, so wControlMode y and z for the speed
      // modes are in those units.
      float spd = mctx.ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude * 2.23694f;
      if (wControlMode[i].x == 0) trot = 1;
      else if (wControlMode[i].x == 1)
      {
        trot = getVal(trot, wControlMode[i].y, wControlMode[i].z, 0, 1);
        trot = trot * mctx.propWaterCoef;
        c1 = trot;
      }
      else if (wControlMode[i].x == 2)
      {
        trot = getVal(spd, wControlMode[i].y, wControlMode[i].z, 0, 1);
        c1 = trot;
      }
      else if (wControlMode[i].x == 3)
      {
        trot = getVal(trot, wControlMode[i].y, wControlMode[i].z, 0, 1);
        trot = trot * mctx.propWaterCoef;
      }
      else if (wControlMode[i].x == 4)
      {
        trot = getVal(spd, wControlMode[i].y, wControlMode[i].z, 0, 1);
      }
      else if (wControlMode[i].x == 5)
      {
        // Ramps the input over 0.02..1 and takes the larger of this and the speed ramp. With an
        // input of 0.5 and a speed ramp of 0.8, the intensity is 0.8 before propWaterCoef.
        trot = getVal(trot, 0.02f, 1, 0, 1);

        float trot1 = getVal(spd, wControlMode[i].y, wControlMode[i].z, 0, 1);
        if (trot < trot1) trot = trot1;
        trot = trot * mctx.propWaterCoef;
      }
      // Option 1, once hull transition has begun, silences the throttle-driven modes (1, 3 and 5)
      // when the model is not over water.
      if (wOption[i] == 1)
      {
        // -wo 1 means that land and water
        if (mctx.transHullConv > 0)
        {
          if (wControlMode[i].x == 1 || wControlMode[i].x == 3 || wControlMode[i].x == 5)
          {
            if (!mctx.ctx.overWater)
            {
              trot = 0;
              c1 = 0;
            }
          }
        }
      }
      // With no hull transition at all, every jet with a positive option is off.
      if (wOption[i] > 0 && mctx.transHullConv == 0)
      {
        trot = 0;
        c1 = 0;
      }

      Vector3 va = new Vector3(0, 90, 0);
      waterJetObj[i].transform.localRotation = Quaternion.Euler(va);
      // Sign convention used for each parameter below: a negative configured value is multiplied
      // by -trot, so its magnitude scales with intensity; a positive one is multiplied by c1. In
      // mode 3 with trot 0.5, a rate of -100 gives 50, while 100 stays 100.
      if (waterRot[i].z < 0) c = -trot;
      else c = c1;
      va.x = -waterRot[i].z * c;
      va.y = waterRot[i].y;
      va.z = waterRot[i].x;
      waterJetObj[i].transform.Rotate(va);

      ParticleSystem.ForceOverLifetimeModule fol = psys.forceOverLifetime;
      fol.space = ParticleSystemSimulationSpace.World;
      fol.y = wGravity[i];
      fol.enabled = true;

      ParticleSystem.ShapeModule em = psys.shape;

      if (wConeAngle[i] < 0) c = -trot;
      else c = c1;
      em.angle = wConeAngle[i] * c;

      if (wEmitRadius[i] < 0) c = -trot;
      else c = c1;
      em.radius = wEmitRadius[i] * c;

      psys.maxParticles = (int)wMaxPart[i];
      psys.startSize = wStartSize[i];
      ParticleSystem.EmissionModule eml = psys.emission;
      if (wPartRate[i] < 0) c = -trot;
      else c = c1;
      eml.rate = wPartRate[i] * c;

      if (wStartSpeed[i] < 0) c = -trot;
      else c = c1;
      // Starting speed keeps a 20% floor of the configured value, so at zero intensity it is 0.2 *
      // wStartSpeed.
      psys.startSpeed = wStartSpeed[i] * 0.2f + wStartSpeed[i] * c;

      ParticleSystem.SizeOverLifetimeModule s = psys.sizeOverLifetime;

      s.enabled = true;
      AnimationCurve curveSzN = new AnimationCurve();
      curveSzN.AddKey(0f, 1f);


      if (wExpandRate[i] < 0) c = -trot;
      else c = c1;
      // Particle size ramps from 1 at birth to wExpandRate times the scale at end of life.
      curveSzN.AddKey(1f, wExpandRate[i] * c);
      s.size = new ParticleSystem.MinMaxCurve(1, curveSzN);

      if (wLifetime[i] < 0) c = -trot;
      else c = c1;
      psys.startLifetime = wLifetime[i] * c;

      psys.simulationSpace = ParticleSystemSimulationSpace.World;
      ParticleSystem.RotationOverLifetimeModule rs = psys.rotationOverLifetime;
      rs.separateAxes = true;

      rs.z = new ParticleSystem.MinMaxCurve(0.5f, 0.9f);

      rs.enabled = true;
      ParticleSystem.ColorOverLifetimeModule cols = psys.colorOverLifetime;
      float alphaC = 1;

      // Color and alpha blend linearly from the start values to the end values over each
      // particle's life.
      Gradient grad = new Gradient();
      grad.SetKeys(
                       new GradientColorKey[] { new GradientColorKey(new Color(wStartColor[i].x, wStartColor[i].y, wStartColor[i].z), 0.0f),
                                      new GradientColorKey(new Color(wEndColor[i].x, wEndColor[i].y, wEndColor[i].z), 1.0f)},
                 new GradientAlphaKey[] { new GradientAlphaKey(wStartAlpha[i], 0.0f), new GradientAlphaKey(wEndAlpha[i], 1.0f) }
                       );
      cols.color = grad;
      cols.enabled = true;
    }
  }

  /// <summary>
  /// Base UniversalWheel settings derived from wcr and the mass-based spring values. Start calls
  /// it, and so does the car-engine handback in updateWheelForces.
  /// </summary>
  void setWheelParams()
  {
    uw.mass = 0.01f;
    uw.radius = wheelRadiusCoef * wcr;
    uw.suspensionTravel = wheelSuspCoef * wcr;
    uw.springRate = wheelSpring;
    uw.springPreload = wheelSpringCompressCoef;
    uw.damping = wheelDamping;
    uw.rigidBody = gameObject.transform.root.gameObject.GetComponent<Rigidbody>();
    uw.forwardFrictionCoef = 0.3f;
    uw.forwardSlipCoef = 0.3f;
    uw.sidewayFrictionCoef = 1;
    uw.sidewaySlipCoef = 1;

  }
  public string getBreakPartName()
  {
    return breakPartName;
  }
  /// <summary>
  /// Joins the transform's name with each ancestor's name, child first, for example
  /// "wheel-body-root".
  /// </summary>
  string getFullName(Transform tr)
  {
    string s = tr.name;
    for (Transform itr = tr.parent; itr != null; itr = itr.parent)
    {
      s = s + "-" + itr.name;
    }
    return s;
  }
  /// <summary>
  /// Moves the visual wheel to follow suspension travel and spins it from RPM. The height is
  /// wheelVisualPos minus SuspensionTravel times wheelVisualSuspCoef. With wheelSuspParent 1 the
  /// great-grandparent moves instead, and the collider object is shifted the opposite way from
  /// ySave.
  /// </summary>
  void updateWheelPos()
  {
    if (mctx.modelTransCapab > 0) return;
    WheelCollider wc = this.wc;
    if (wheel == null) return;
    GameObject visualWheel;
    if (wheelSuspParent == 1) visualWheel = this.wheel.transform.parent.parent.parent.gameObject;
    else visualWheel = this.wheel;
    if (uw == null) return;
    float maxTravel = 0;
    maxTravel = -uw.SuspensionTravel;

    Vector3 v = visualWheel.transform.localPosition;
    v.y = wheelVisualPos + maxTravel * wheelVisualSuspCoef;
    visualWheel.transform.localPosition = v;
    if (wheelSuspParent == 1)
    {
      v = this.uw.gameObject.transform.localPosition;
      v.y = ySave - (wheelVisualPos + maxTravel * wheelVisualSuspCoef);
      this.uw.gameObject.transform.localPosition = v;
    }
    float deg = uw.radius * 3.1415927f * 2 * (uw.RPM / 60f);
    if (deg < 0)
      deg = -deg;

    // Spin is RPM * 360 / 60 degrees per second. At 120 RPM and a 0.02 s frame this adds 14.4
    // degrees.
    wrot = wrot + Time.deltaTime * uw.RPM * wheelVisualRotationCoef * 360 / 60;

    wheel.transform.localRotation = Quaternion.Euler(0, 0, -wrot);
  }
  /// <summary>
  /// Retunes the UniversalWheel on each physics step from horizontal speed and throttle.
  /// </summary>
  void updateWheelForces()
  {
    if (mctx.body == null) return;
    if (mctx.modelTransCapab > 0) return;
    if ((mctx.modelTransCapab & 8) > 0)
    {
      if (mctx.transCarEngine > 0)
      {
        carFlag = 1;
        return;
      }
      else
      {
        if (carFlag == 1)
        {
          carFlag = 0;
          setWheelParams();
        }
      }
    }
    if (uw == null) return;
    // Vertical velocity is dropped, so only ground-plane speed drives friction, braking and spring
    // tuning.
    Vector3 vel = mctx.body.velocity;
    float vy = vel.y;
    vel.y = 0;
    float mag = vel.magnitude;
    float dir = 0;
    float q = mctx.curThrot;
    float q1 = 0.3f;
    if (q > q1) q = q1;
    uw.suspensionTravel = wheelSuspCoef * wcr;

    uw.springRate = wheelSpring;
    uw.springPreload = wheelSpringCompressCoef;
    uw.damping = wheelDamping;
    // Forward friction falls from 0.4 at rest to 0.2 at speed 5, then blends toward 0.2 as
    // throttle rises to 0.4. Speed 2.5 gives 0.3, and throttle 0.2 then gives 0.25.
    uw.forwardFrictionCoef = getVal(mag, 0, 5, 0.4f, 0.2f);
    uw.forwardFrictionCoef = getVal(mctx.curThrot, 0, 0.4f, uw.forwardFrictionCoef, 0.2f);

    uw.forwardSlipCoef = 1f;
    uw.sidewayFrictionCoef = 1;
    uw.sidewaySlipCoef = 1;

    uw.axisBrake = 0;
    // Holding brake is applied only when nearly stopped (below 0.3) with throttle under 0.1.
    if (mag < 0.3f)
    {
      if (mctx.curThrot < 0.1f)
      {
        uw.axisBrake = 100 * wheelBraking;
      }
    }
    // These assignments supersede the ones above. The spring stiffens from 1x at rest to 5x at
    // speed 5, while damping falls to zero.
    uw.springRate = getVal(mag, 0, 5, wheelSpring * 1, wheelSpring * 5);
    uw.damping = getVal(mag, 0, 5, wheelDamping * 1, wheelDamping * 0);
  }
  /// <summary>
  /// Clamps f to [x1, x2] and maps it linearly onto [fx1, fx2]. Decreasing outputs work too:
  /// getVal(2.5, 0, 5, 0.4, 0.2) = 0.3.
  /// </summary>
  float getVal(float f, float x1, float x2, float fx1, float fx2)
  {
    if (f > x2) f = x2;
    if (f < x1) f = x1;
    f = (f - x1) / (x2 - x1);
    float rez = fx1 + (fx2 - fx1) * f;
    return rez;
  }

  /// <summary>
  /// Binds mctx and reads every parameter. Start and both update loops read the values set here.
  /// Wheel defaults scale with modelMass before parameter overrides: a mass of 2 gives spring 20,
  /// damping 2 and braking 0.2.
  /// </summary>
  public virtual void Init()
  {
    mctx = transform.root.gameObject.GetComponent<ModelControl>();
    float m = mctx.pr.getParamNum(1, "modelMass");
    wheelSpring = m * 10;
    wheelDamping = m * 1;
    wheelBraking = m * 0.1f;
    wheelSpringCompressCoef = 0.04f;
    debug = pr.getParamNum(debug, "debug");
    floater = pr.getParamNum(floater, "floater");
    wColRadius = pr.getParamNum(wColRadius, "wColRadius");
    wColCenter = pr.getParamVect(wColCenter, "wColCenter");
    waterDist = pr.getParamNum(waterDist, "waterDist");
    waterCoef = pr.getParamNum(waterCoef, "waterCoef");
    oneSided = pr.getParamNum(oneSided, "oneSided");
    advanced = pr.getParamNum(advanced, "advanced");
    jointCreate = pr.getParamNum(jointCreate, "jointCreate");
    jointCreateAxis = pr.getParamNum(jointCreateAxis, "jointCreateAxis");
    jointAxisType = pr.getParamNum(jointAxisType, "jointAxisType");
    jointAttachToName = pr.getParamVal(jointAttachToName, "jointAttachToName");
    jointSpringConst = pr.getParamNum(jointSpringConst, "jointSpringConst");
    jointDampCoef = pr.getParamNum(jointDampCoef, "jointDampCoef");
    liftCoef = 1 * pr.getParamNum(liftCoef, "liftCoef");
    dragCoef = 1 * pr.getParamNum(dragCoef, "dragCoef");
    inducedDragCoef = 1 * pr.getParamNum(inducedDragCoef, "inducedDragCoef");
    // Selects which ModelControl transition coefficient scales this part's forces in updateForces.
    transformType = pr.getParamNum(transformType, "transformType");
    propWashCoef = pr.getParamNum(propWashCoef, "propWashCoef");
    propWashDistanceCoef = pr.getParamNum(propWashDistanceCoef, "propWashDistanceCoef");
    thrustWashName = pr.getParamVal(thrustWashName, "thrustWashName");
    airfoilDataName = pr.getParamVal(airfoilDataName, "airfoilDataName");
    renderGroupName = pr.getParamVal(renderGroupName, "renderGroupName");
    breakPartName = pr.getParamVal(breakPartName, "breakPartName");

    groundEffectEnabled = pr.getParamNum(groundEffectEnabled, "groundEffectEnabled");
    groundEffectExtraLiftCoef = pr.getParamNum(groundEffectExtraLiftCoef, "groundEffectExtraLiftCoef");
    groundEffectMaxHeight = pr.getParamNum(groundEffectMaxHeight, "groundEffectMaxHeight");
    liftPosXCoef = pr.getParamNum(liftPosXCoef, "liftPosXCoef");
    liftPosZCoef = pr.getParamNum(liftPosZCoef, "liftPosZCoef");
    liftPosXLocked = pr.getParamNum(liftPosXLocked, "liftPosXLocked");
    liftPosZLocked = pr.getParamNum(liftPosZLocked, "liftPosZLocked");
    sideBlocked = pr.getParamNum(sideBlocked, "sideBlocked");
    wheelSpring = pr.getParamNum(wheelSpring, "wheelSpring");
    wheelSpringCompressCoef = pr.getParamNum(wheelSpringCompressCoef, "wheelSpringCompressCoef");
    wheelDamping = pr.getParamNum(wheelDamping, "wheelDamping");
    wheelBraking = pr.getParamNum(wheelBraking, "wheelBraking");

    wheelVisualPos = pr.getParamNum(wheelVisualPos, "wheelVisualPos");
    wheelRadiusCoef = pr.getParamNum(wheelRadiusCoef, "wheelRadiusCoef");
    wheelSuspCoef = pr.getParamNum(wheelSuspCoef, "wheelSuspCoef");
    wheelVisualRotationCoef = pr.getParamNum(wheelVisualRotationCoef, "wheelVisualRotationCoef");
    wheelVisualSuspCoef = pr.getParamNum(wheelVisualSuspCoef, "wheelVisualSuspCoef");
    wheelSuspParent = pr.getParamNum(wheelSuspParent, "wheelSuspParent");

    // A drag sphere produces no lift or wash, and its induced drag becomes 25 times the configured
    // dragCoef.
    if (type == "dragsphere")
    {
      inducedDragCoef = 25 * dragCoef;
      propWashCoef = 0;
      liftCoef = 0;
    }
  }
  /// <summary>
  /// If several props share the wash name, the last one in the array is kept.
  /// </summary>
  public void findPropWashProps(PhysicsProp[] props)
  {
    for (int i = 0; i < props.Length; i++)
    {
      if (props[i].name == thrustWashName)
      {
        thrustWash = props[i];
      }
    }
  }
  /// <summary>
  /// Checks direct children by name first, then searches depth-first. Returns null for a null root
  /// or when nothing matches.
  /// </summary>
  Transform findChild(Transform t, string s)
  {
    if (t == null) return null;
    Transform t1 = t.Find(s);
    if (t1 != null) return t1;
    for (int i = 0; i < t.childCount; i++)
    {
      t1 = findChild(t.GetChild(i), s);
      if (t1 != null) return t1;
    }
    return null;
  }
  /// <summary>
  /// Jet intensity follows rpm on every frame. A hull transition value of exactly 1 swaps the wheel
  /// sphere collider for the water sphere collider; any other value restores the wheel collider.
  /// </summary>
  void Update()
  {
    if (waterJet > 0)
    {
      setJetSystem(mctx.rpm);
    }
    if (mctx.transHullConv == 1)
    {
      if (waterSpereCol != null)
        waterSpereCol.enabled = true;
      if (wheelSphereCollider != null)
        wheelSphereCollider.enabled = false;
    }
    else
    {
      if (waterSpereCol != null)
        waterSpereCol.enabled = false;
      if (wheelSphereCollider != null)
        wheelSphereCollider.enabled = true;
    }

    if (!isWheel) return;
    updateWheelPos();
  }

  /// <summary>
  /// Wheels only receive wheel forces. Floats only refresh buoyancy, and dummies stop there. Main
  /// surfaces get lift and drag.
  /// </summary>
  public void FixedUpdate()
  {

    if (mctx == null) return;
    if (isWheel)
    {
      updateWheelForces();
      return;
    }

    if (floater == 1 && isDummy)
    {
      BuoyancyForce b = this.gameObject.GetComponent<BuoyancyForce>();
      if (b == null) return;
      b.WeightFactor = wFloatLiftCoef;
      b.DragScalar = wFloatDragCoef;
      b.AngularDragScalar = wFloatAngularDragCoef;
      if (mctx.transHullConv == 0)
      { // on ground raise the drag to prevent sliding. During start up as prople bodies are
        // raised, it is possisble that they are all stuck to the ground
        b.DragScalar = wFloatDragCoef * 10;
        b.AngularDragScalar = wFloatAngularDragCoef * 1;
      }
    }

    if (isDummy) return; // liftsurfaces are only for the main model!

    stepCount = stepCount + 1;
    propObject = GameObject.Find(propObjectName);
    if (propObject != null)
    {
      prop = propObject.GetComponent<Propeller1>();
    }

    updateForces();
  }
  /// <summary>
  /// Ring buffer of the last 100 vectors, allocated on first add. vind is the next write slot and
  /// wraps from 99 to 0; vcnt counts every add.
  /// </summary>
  Vector3[] vects = null;
  int vnum = 100;
  int vind = 0;
  int vcnt = 0;
  void addVect(Vector3 v)
  {
    if (vects == null) vects = new Vector3[vnum];
    vects[vind] = v;
    vind++;
    vcnt++;
    if (vind > vnum - 1) vind = 0;
  }
  /// <summary>
  /// Returns the j-th most recent entry, with j clamped to 1..100. A j beyond the entries added so
  /// far falls back to the newest. After 3 adds, vind is 3 and getVect(1) returns vects[2]; right
  /// after a wrap, vind is 0 and getVect(1) returns vects[99].
  /// </summary>
  Vector3 getVect(int j)
  {
    if (j < 1) j = 1;
    if (j > vnum) j = vnum;
    int i = 0;
    if (j > vcnt) j = 1;
    i = vind - j;
    if (i >= 0) return vects[i];
    return vects[vnum + i];
  }
  bool isAttached()
  {
    return attached;
  }
  /// <summary>
  /// Runs once per physics step. It finds the immersion factor and ground effect, adds wind and
  /// prop wash, derives velocity and angle of attack, looks up coefficients, and scales lift and
  /// drag by all multipliers. It then applies both forces at an offset point on mctx.body.
  /// </summary>
  void updateForces()
  {
    waterCoef1 = 1;
    // Boat wings produce force only when the downward ray from 100 units above hits layer 15 above
    // the part. The submerged depth, capped at waterDist, sets the factor. Depth 0.2 with
    // waterDist 0.5 and waterCoef 2 gives 0.8 before scaleWaterCoef.
    if (transformType == ModelControl.TRANSFORM_BOAT_WING)
    {
      waterCoef1 = 0;
      if (waterDist > 0)
      {
        bool tt = false;
        tt = Physics.Raycast(transform.position + Vector3.up * 100, -Vector3.up, out hit, 200, 1 << 15);
        if (debug == 5)
        {
          Debug.Log("2name=" + name + " hit=" + tt);
        }

        if (tt)
        {
          float d = hit.distance - 100;
          if (debug == 5)
          {
            Debug.Log("name=" + name + " hitInfo.distance=" + hit.distance + " dist=" + d + " collided with " + hit.collider.name + " layer=" + hit.collider.gameObject.layer);
          }
          if (d < 0)
          {
            d = -d;
            if (d > waterDist) d = waterDist;
            waterCoef1 = d / waterDist * waterCoef;
            waterCoef1 = waterCoef1 * mctx.scaleWaterCoef;
            if (debug == 5)
            {
              Debug.Log("name=" + name + " dist=" + d + " coef=" + d / waterDist + " waterCoef1=" + waterCoef1);
            }
          }
        }
      }

    }

    pt = centerMove;
    pt = transform.TransformPoint(pt);
    float effCoef = 0;
    // Extra lift fraction falls linearly from the full coefficient at ground level to zero at max
    // height. Height 0.25, max 1 and coefficient 0.5 give 0.375, so lift becomes 1.375 times
    // larger.
    if (groundEffectEnabled == 1)
    {
      float hh = 0;
      hh = mctx.getGroundDistance(pt);
      float dist = hh;
      if (dist > groundEffectMaxHeight) dist = groundEffectMaxHeight;
      if (dist < 0) dist = 0;
      dist = 1 - dist / groundEffectMaxHeight;
      effCoef = groundEffectExtraLiftCoef * dist;
    }

    if (mctx.getWind() != null)
    {
      windVect = mctx.getWind().getWindVect(pt);
    }

    // Wash strength is 0.4 * propWashCoef. It fades as this point's velocity from the previous
    // step departs from the body velocity, reaching zero at rotSpeedLimit * propWashDistanceCoef.
    // With a coefficient of 0.4 the limit is 4, so a difference of 1 keeps 75%.
    if (thrustWash != null && isAttached())
    {
      float propCoef = 0.4f * propWashCoef;
      if (propWashDistanceCoef != 0)
      {
        Vector3 worldDist = worldSpeedVect - mctx.body.velocity;
        // The clamp is written back to the field, so the configured value stays within [0.0001,
        // 20] from now on.
        if (propWashDistanceCoef < 0.0001f) propWashDistanceCoef = 0.0001f;
        if (propWashDistanceCoef > 20) propWashDistanceCoef = 20;
        float rotLimit = rotSpeedLimit * propWashDistanceCoef;
        float dWorldDist = worldDist.magnitude;
        if (dWorldDist > rotLimit) dWorldDist = rotLimit;
        propCoef = propCoef * (1 - dWorldDist / rotLimit);
      }
      windVect = windVect + thrustWash.getWorldPropWashVect() * propCoef;
    }

    // A 0.01 s floor keeps very short frames from inflating the finite-difference velocity.
    float dt = Time.deltaTime;
    if (dt < 0.01f) dt = 0.01f;
    // On the first step only the position is stored, so the speed vectors keep their previous
    // (initially zero) values.
    if (ptOld.x != 999)
    {
      worldSpeedVect = (pt - ptOld) / dt;
      worldSpeedVectRel = worldSpeedVect + windVect;
    }
    else
    {
      ptOld = pt;
    }
    ptOld = pt;
    localSpeedVect = transform.InverseTransformDirection(worldSpeedVectRel);
    localSpeedVectNorml = localSpeedVect;
    localSpeedVectNorml.Normalize();
    // Elevation of the flow in the local frame, in degrees (-90..90). If the larger horizontal
    // component (x or z) is negative, the flow comes from behind and the angle is mirrored past
    // 90: 30 becomes 150, and -30 becomes -150.
    alfaDeg = -(float)System.Math.Asin(localSpeedVectNorml.y) / oneDeg;
    float cc = localSpeedVect.z;
    if (System.Math.Abs(localSpeedVect.x) > System.Math.Abs(localSpeedVect.z))
      cc = localSpeedVect.x;
    if (System.Math.Sign(cc) < 0)
    {
      if (alfaDeg > 0)
      {
        alfaDeg = 90 + (90 - alfaDeg);
      }
      else
      {
        alfaDeg = -(180 + alfaDeg);
      }
    }
    // Folds the angle back into -90..90, so 150 becomes -30 and -150 becomes 30.
    alfa90 = alfaDeg;
    if (alfaDeg > 90)
    {
      alfa90 = -(180 - alfaDeg);
    }
    else if (alfaDeg < -90)
    {
      alfa90 = 180 + alfaDeg;
    }
    // Measures the angle from the opposite edge: 30 gives 150, -30 gives -150, and 0 gives -180.
    // The file-based airfoil lookups use this value.
    if (alfaDeg > 0)
      attackAngle = 180 - alfaDeg;
    else
      attackAngle = -180 - alfaDeg;

    if (debug == 2)
    {
      Debug.Log("attackAngle=" + attackAngle
                  + " alfa90=" + alfa90
                  + "     " + stepCount
                  );
    }

    // Lift-point shift factor, 1 at zero angle and 0 at 90 degrees.
    float alfaCoefX = 1 - System.Math.Abs(alfa90) / 90;
    float alfaCoefY = alfaCoefX;

    if (liftPosXLocked == 1)
    {
      alfaCoefX = 1;
    }
    if (liftPosZLocked == 1)
    {
      alfaCoefY = 1;
    }
    float cLift = liftPosXCoef;
    float cDrag = liftPosZCoef;
    // Shifts the lift point along the horizontal flow direction. lX and lZ are negative
    // half-extents, so with a half-span of 1, flow x of 1 and coefficient 0.5, the point moves 0.5
    // toward +x from centerMove.
    localLiftPos = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);
    localLiftPos.Normalize();
    Vector3 localLiftPosNorml = localLiftPos;
    localLiftPos.x = -localLiftPos.x * lX * alfaCoefX * cLift + centerMove.x; // take x
    localLiftPos.y = 0;
    localLiftPos.z = -localLiftPos.z * lZ * alfaCoefY * cDrag + centerMove.z; // take y of the xy; we are looking from top
    if (debug == 2)
    {
      Debug.Log("centerMove.x=" + centerMove.x + " centerMove.z=" + centerMove.z + " lX=" + lX + " lZ=" + lZ + " alfaCoefX=" + alfaCoefX);
    }
    float cLift1 = 0;
    float cDrag1 = 0;
    // Built-in profiles take the folded magnitude, with lift sign restored from alfaDeg. File
    // profiles take the signed attackAngle.
    if (airfoilIndex < 3)
    {
      cLift1 = af.getLiftCoefV3(System.Math.Abs(alfa90), (int)airfoilIndex) * System.Math.Sign(alfaDeg);
      cDrag1 = af.getDragCoefV3(System.Math.Abs(alfa90), (int)airfoilIndex);
      if (debug == 2)
      {
        Debug.Log("111 cLift=" + cLift1 + " cDrag=" + cDrag1 + " attackAngle=" + attackAngle + " airfoilIndex=" + airfoilIndex);
      }
    }
    else
    {

      cLift1 = af.getLiftCoefV4(attackAngle, (int)airfoilIndex);
      cDrag1 = af.getDragCoefV4(attackAngle, (int)airfoilIndex);
      if (debug == 2)
      {
        Debug.Log("111 cLift=" + cLift1 + " cDrag=" + cDrag1 + " attackAngle=" + attackAngle + " airfoilIndex=" + airfoilIndex);
      }
    }
    mySpeedMs = localSpeedVect.magnitude;

    // Part coefficients are combined with the model-wide ones and a fixed 0.8 factor.
    float myliftCoef = liftCoef * 0.8f * mctx.liftCoef;
    float mydragCoef = dragCoef * 0.8f * mctx.dragCoef;
    float myinducedDragCoef = inducedDragCoef * 0.8f * mctx.inducedDragCoef;
    // Both forces grow with area times speed squared. Drag always includes an induced term of 0.04
    // times its coefficient. For area 2, speed 10, unit coefficients and cLift1 0.5, lift is 2 *
    // 100 * 0.8 * 0.5 = 80.
    lift = waterCoef1 * wingSize * mySpeedMs * mySpeedMs * myliftCoef * cLift1;
    drag = waterCoef1 * wingSize * mySpeedMs * mySpeedMs * (mydragCoef * cDrag1 + myinducedDragCoef * 0.04f);
    if (oneSided == 1)
    {
      if (lift < 0) lift = 0;
    }
    // With -1, any positive lift cancels both lift and drag for this step.
    if (oneSided == -1)
    {
      if (lift > 0)
      {
        lift = 0;
        drag = 0;
      }
    }
    if (groundEffectEnabled == 1)
    {
      lift = lift + lift * effCoef;
    }
    // Uses the z component of the horizontal flow direction. Mode 1 scales both forces by (1 - z)
    // when z > 0, so z = 0.6 keeps 40%. Mode 2 mirrors this for z < 0. Any other positive value
    // multiplies both forces by (1 + |z|).
    if (sideBlocked > 0)
    {
      if (sideBlocked == 1)
      {
        if (localLiftPosNorml.z > 0)
        {
          lift = lift * (1 - localLiftPosNorml.z);
          drag = drag * (1 - localLiftPosNorml.z);
        }
      }
      else if (sideBlocked == 2)
      {
        if (localLiftPosNorml.z < 0)
        {
          lift = lift * (1 + localLiftPosNorml.z);
          drag = drag * (1 + localLiftPosNorml.z);
        }
      }
      else
      {
        lift = lift * (1 + Mathf.Abs(localLiftPosNorml.z));
        drag = drag * (1 + Mathf.Abs(localLiftPosNorml.z));
      }
    }

    lift = lift * variableLiftCoef;
    drag = drag * variableDragCoef;

    // Each transform type scales its forces by the matching transition progress from ModelControl.
    // Types not listed keep a factor of 1.
    float transConvCoef = 1;
    float transConvCoefDrag = 1;
    if (transformType == ModelControl.TRANSFORM_HELI_WING)
    {
      transConvCoef = mctx.transHeliConv;
      transConvCoefDrag = mctx.transHeliConv;
    }
    else if (transformType == ModelControl.TRANSFORM_PLANE_WING)
    {
      transConvCoef = mctx.transPlaneConv;
      transConvCoefDrag = mctx.transPlaneConv;
    }
    else if (transformType == ModelControl.TRANSFORM_BOAT_WING)
    {
      transConvCoef = mctx.transHullConv;
      transConvCoefDrag = mctx.transHullConv;
    }
    else if (transformType == ModelControl.TRANSFORM_CAR_WING)
    {
      transConvCoef = mctx.transGearConv;
      transConvCoefDrag = mctx.transGearConv;
    }
    else if (transformType == ModelControl.TRANSFORM_DRONE_WING)
    {
      transConvCoef = mctx.transDroneConv;
      transConvCoefDrag = mctx.transDroneConv;
    }
    lift = lift * transConvCoef;
    drag = drag * transConvCoefDrag;
    if (debug == 2)
    {
      Debug.Log("name=" + name + " 3 lift=" + lift);
    }

    // Lift is perpendicular to the flow in the plane containing up, oriented upward. Outside this
    // angle band the direction from the previous step is reused, starting from local up.
    if (Mathf.Abs(alfa90) < 89.99f && Mathf.Abs(alfa90) > 0.01f)
    {
      vect1 = Vector3.Cross(localSpeedVectNorml, Vector3.up);
      localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
      if (localLiftVect.y < 0) localLiftVect = -localLiftVect;
    }

    // Drag opposes the local relative velocity.
    localDragVect = -localSpeedVect;
    localLiftVect.Normalize();
    localDragVect.Normalize();
    localLiftVect = localLiftVect * lift;
    localDragVect = localDragVect * drag;

    worldLiftPos = transform.TransformPoint(localLiftPos);
    worldLiftVect = transform.TransformDirection(localLiftVect);
    worldDragVect = transform.TransformDirection(localDragVect);
    // Lift and drag are applied at the same shifted point, so an offset point also creates torque.
    mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
    mctx.body.AddForceAtPosition(worldDragVect, worldLiftPos);
    // The vectors are shortened only for the debug lines below, after the forces have already been
    // applied.
    worldLiftVect = worldLiftVect * 0.1f;
    worldDragVect = worldDragVect * 0.1f;
    if (debug == 1)
    {
      Debug.DrawLine(worldLiftPos, worldLiftPos + worldLiftVect, Color.white);
    }
    if (debug == 1)
    {
      Debug.DrawLine(worldLiftPos, worldLiftPos + worldDragVect, Color.yellow);
    }
  }
  /// <summary>
  /// Computes the mesh's local bounding box. centerMove is its midpoint, the l and h fields become
  /// half-extents from it, and wingSize is the x width times the z depth times the fmodel scale.
  /// For x in -1..3 and z in 0..0.5, the center is (1, 0, 0.25) and the area is 2.
  /// </summary>
  void getMeshInfo()
  {
    MeshFilter mf = GetComponent<MeshFilter>();
    if (mf == null) return;
    Mesh m = mf.sharedMesh;
    if (m == null) return;
    Vector3[] v = m.vertices;
    int i = m.vertexCount; // v.Length;
    for (int k = 0; k < i; k++)
    {
      if (v[k].x < lX) lX = v[k].x;
      if (v[k].x > hX) hX = v[k].x;
      if (v[k].y < lY) lY = v[k].y;
      if (v[k].y > hY) hY = v[k].y;
      if (v[k].z < lZ) lZ = v[k].z;
      if (v[k].z > hZ) hZ = v[k].z;
    }
    lY = hY; // for ship propellers - depth does not make sense at all
    // Zeroing the y extent keeps the center, and therefore the lift point, in the mesh's xz plane.
    lY = 0; hY = 0;
    centerMove.x = (lX + hX) / 2;
    centerMove.y = (lY + hY) / 2;
    centerMove.z = (lZ + hZ) / 2;

    lX = lX - centerMove.x;
    hX = hX - centerMove.x;
    lY = lY - centerMove.y;
    hY = hY - centerMove.y;
    lZ = lZ - centerMove.z;
    hZ = hZ - centerMove.z;
    wingSize = (hX - lX) * (hZ - lZ);
    wingSize = wingSize * mctx.fmodelObj.transform.localScale.x * mctx.fmodelObj.transform.localScale.z;
  }
  /// <summary>
  /// Default for the joint axis position limits.
  /// </summary>
  static float v999 = 999;
}
