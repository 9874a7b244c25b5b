/*
 * Sets up a model's rigidbody from loaded parameters and runs its per-frame logic, including a car
 * mode that drives four wheels. Awake takes the current item from the shared Context, can reload
 * its parameter lines, and applies mass, centre of mass and inertia before hiding the renderers
 * under "fmodel". Update and FixedUpdate run every frame. For cars, the first physics step builds
 * the wheels from the same item's parameters, and later steps steer, drive and stabilise them.
 * Propeller and renderer scripts on child objects read and write the shared fields rpm, body,
 * waterLevel and propLevel.
 */
using UnityEngine;
using System;
using System.Collections;

public class ModelContext : MonoBehaviour {
    
    Context ctx;
    public float crashFlag = 0;
    Transform transform;
    public Rigidbody body;
    public Hashtable wheels = new Hashtable();
    public Vector3 CG = new Vector3(-0.1f, 0, 0);
    public Vector3 inertiaTensor = new Vector3(0.1f, 0.1f, 0.1f);
    public float mass = 1f; // kg
    public float liftCoef = 1;
    public float dragCoef = 1;
    public float inducedDragCoef = 1;

    /// <summary>
    /// setParams can override this from the "waterCoef" parameter, which it always reads at index 0
    /// whatever the skill.
    /// </summary>
    float waterCoef = 20f; // force on 100 % submerged prop
    /// <summary>
    /// Starts at -100; Propeller1 writes the surface height here while in water and -1000 after
    /// leaving all fluid volumes.
    /// </summary>
    float waterLevel = -100; // level in m where can move
    /// <summary>
    /// Throttle from 0 to 1, written by Propeller1 each physics step; PropRender spins and fades
    /// its blades from it.
    /// </summary>
    public float rpm = 0;
    Wind wind;
    GameItem myGA;
    /// <summary>
    /// Compared with Context.M_CAR here to choose car handling, and with Context.M_BOAT in
    /// Propeller1 for water-dependent thrust.
    /// </summary>
    float mType = 0;
    float propLevel = 0;
    /// <summary>
    /// Counts Update calls so the "fmodel" renderers are hidden again on the first frame only.
    /// </summary>
    int updateCount;
    /// <summary>
    /// Incremented once per OnCollisionStay call that arrives before a crash has been flagged.
    /// </summary>
    int crashCount;

    public GameItem getMyGameItem() {
        return myGA;
    }

    public void setMyGameItem(GameItem ga) {
        myGA = ga;
    }

    public float getMType() {
        return mType;
    }

    public void setMType(float f) {
        mType = f;
    }

    public float getWaterLevel() {
        return waterLevel;
    }

    public void setWaterLevel(float f) {
        waterLevel = f;
    }
    
    public float getPropLevel() {
        return propLevel;
    }

    public void setPropLevel(float f) {
        propLevel = f;
    }

    public Wind getWind() {
        return wind;
    }

    public void setWind(Wind w) {
        wind = w;
    }
    
    void Awake() {
        ctx = Context.getContext();
        transform = this.gameObject.transform;
        ctx.crashFlag = 0;
        ctx.modelObject = this.gameObject;
        // Field initialisers run before Awake, so the default of 120 gives a fixed step of 1/120
        // s, about 8.3 ms; carInit scales torque and roll forces by the same rate.
        Time.fixedDeltaTime = 1.0f/physicsFPS;
        ctx.curItem = ctx.getModelGameItem(ctx.curModel);
        // A resource-table entry for the product wins; otherwise "params.txt" is fetched through
        // getFile. In both cases loadParams parses the lines before setParams reads them.
        if(ctx.forceLoadParams) {  // force read params Okay
            if(ctx.resourceTable[ctx.curItem.productIdentifier]!=null) {
                ctx.curItem.paramLines = ctx.readResourceText((string)ctx.resourceTable[ctx.curItem.productIdentifier]+"params");
            } else {
                ctx.curItem.paramLines = ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, ctx.curItem.productIdentifier,
                    ctx.curItem.productLocation, "params.txt");
            }
            ctx.curItem.loadParams();
        }

        // Must run before the rigidbody setup below, because it replaces the default mass, CG and
        // inertiaTensor that are then copied onto the body.
        setParams(ctx.curItem);
        body = this.gameObject.GetComponent<Rigidbody>();
        ctx.mobj = GameObject.Find("fmodel");    
        this.gameObject.GetComponent<Rigidbody>().centerOfMass = CG;
        this.gameObject.GetComponent<Rigidbody>().mass = mass;
        this.gameObject.GetComponent<Rigidbody>().inertiaTensor = inertiaTensor;
        // An identity rotation keeps the tensor's principal axes aligned with the model's local
        // axes.
        this.gameObject.GetComponent<Rigidbody>().inertiaTensorRotation = Quaternion.identity;
        // Passing false writes false into Renderer.enabled, so this hides every renderer under
        // "fmodel"; Update repeats the call on its first frame.
        hideGO(false, GameObject.Find("fmodel"));
        recalcBounds(this.gameObject);
        renderFix();
    }

    // recalculate bounds
    public void recalcBounds(GameObject go) {
        // Walks the hierarchy depth first. sharedMesh is the mesh asset itself, so every object
        // using that mesh sees the recalculated bounds.
        if(go==null)
            return;
        MeshFilter mf = go.GetComponent<MeshFilter>();
        if(mf!=null && mf.sharedMesh!=null) {
            mf.sharedMesh.RecalculateBounds();
        }
        Transform t = go.transform;
        int z = t.childCount;
        for(int i=0;i<z;i++) {
            recalcBounds(t.GetChild(i).gameObject);
        }
    }

    public void setParams(GameItem gi) {
        if(gi==null)
            return;
        float f=0;
        // Parameters are indexed by skill, so skill 1 reads index 0. A result not above
        // GameItem.P_ERR keeps the current default.
        f = gi.getParamNum("mass", (ctx.curSkill-1));
        if(f>GameItem.P_ERR) {
            mass =f;
        }
        CG = gi.getParamVect(CG, "CG", (ctx.curSkill-1));
        inertiaTensor = gi.getParamVect(inertiaTensor, "inertiaTensor", (ctx.curSkill-1));
        f = gi.getParamNum("waterCoef", 0);
        if(f>GameItem.P_ERR) {
            waterCoef =f;
        }
    }

    void Start() { 
        if (body.isKinematic) return;
        // Gives a non-kinematic model an upward start velocity of 1 m/s.
        body.velocity = new Vector3(0, 1f, 0);
        if(Context.debugFlag)
           Debug.Log("model context start");

    } 

    void renderFix()  {
        try {
           Renderer[] r = transform.GetComponentsInChildren<Renderer>();
           foreach(Renderer mr in r) {
              // Renderer.materials returns this renderer's own instances, so reassigning each
              // shader by looking up its own name changes only this model's copies; any exception
              // is logged, not rethrown.
              Material[] mats = mr.materials;
              if(mats!=null) {
                for(int i=0;i<mats.Length;i++){
                  if(mats[i].shader!=null) {
                     mats[i].shader = Shader.Find(mats[i].shader.name);
                  }
                }
              }
           }
        } catch (Exception ex) {
            Debug.Log(ex.Message);
        }
    }

    void Update() {
        ctx = Context.getContext();
        if(ctx==null)
            return;
        if(ctx.ctl==null)
            return;

        if (body.isKinematic) return; // controller use only

        setWind(ctx.wind); 
        updateCount++;
        if(updateCount==1) {
            hideGO(false, GameObject.Find("fmodel"));
        }
        if(mType==Context.M_CAR) {
          carUpdate();
        }
    }

    void FixedUpdate() {
        // Runs on every physics step; there is no kinematic check here as there is in Update, so
        // car physics also runs for kinematic bodies.
        ctx.updateModelUse(Time.fixedDeltaTime, body);
        if(mType==Context.M_CAR) {
          carFixedUpdate();
        }
    }

    public float getWaterCoef() {
        return waterCoef;
    } 

    public void hideFModel(bool hide) {
        // Only direct children named "fmodel" are visited; as in hideGO, true enables their
        // renderers and false disables them.
        int z =this.gameObject.transform.childCount;
        for(int i=0;i<z;i++) {
            if(this.gameObject.transform.GetChild(i).name=="fmodel") {
                hideGO(hide, transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// The hide argument is written straight into Renderer.enabled, recursively for every
    /// descendant.
    /// </summary>
    public void hideGO(bool hide, GameObject go) {
        if(go==null)
            return;
        if(go.GetComponent<Renderer>()!=null) {
             go.GetComponent<Renderer>().enabled = hide;
        }
        int z = go.transform.childCount;
        for(int i=0;i<z;i++) {
            hideGO(hide, go.transform.GetChild(i).gameObject);
        }
    }

    // crash detection (when off has no effect)
    void OnCollisionStay(Collision collision) {
      if(collision==null)
         return;
      if(collision.contacts==null)
         return;
      if(collision.contacts.Length==0)
         return;
      // Once ctx.crashFlag is set, later contacts are ignored; this script clears it only in
      // Awake.
      if(ctx.crashFlag!=0)
         return;
      crashCount++;
      for(int i = 0; i < collision.contacts.Length; i ++) {
         ContactPoint c = collision.contacts[i];
         // A crash is any contact where either collider is named "prop1". Setting ctx.crashFlag to
         // 1 makes setTorque hold the pedal at -1 and makes Propeller1 cut thrust to zero.
         if(c.thisCollider.name.Equals("prop1") || c.otherCollider.name.Equals("prop1")) {
             if(ctx.crashFlag==0)
                ctx.crashFlag = 1;
         }
      }
    }

    public float getPhysicsFPS(){
       return physicsFPS;
    }
    
// cars below

    WheelDataNew LFWheel, LBWheel, RFWheel, RBWheel;
    float steerAngle = 45;
    float extraSteerAngle = 10;
    float maxTork = 100;
    float maxSpeed = 20;
    float deltaSpeed = 5;
    float steerDiff = 0.9f;
    float fRollBarForce = 15;
    float bRollBarForce = 15;
    float fDrive = 1;
    float bDrive = 1;
    /// <summary>
    /// 0 means the wheels are not built yet and 1 means ready; -1 to -4 record a failed init (LF,
    /// LB, RF, RB).
    /// </summary>
    float carComplete = 0;
    GameObject cgo;
    float steer, pedal;
    float groundSpeed;
    float physicsFPS = 120;
    /// <summary>
    /// carUpdate resets both to these values before each pitch calculation.
    /// </summary>
    float pitchCoefMax = 0.6f;
    float pitchCoefMin = 0.2f;
    float flipTime = 1;

    /// <summary>
    /// Called from carFixedUpdate on the first physics step while carComplete is 0, so myGA must be
    /// set by then. A wheel with no LFname, RFname, LBname or RBname parameter uses the name
    /// "Wheel".
    /// </summary>
    void carInit() {
      string wheelName = "Wheel";
      string LFwheelName = myGA.getParamVal("LFname");
      string RFwheelName = myGA.getParamVal("RFname");
      string LBwheelName = myGA.getParamVal("LBname");
      string RBwheelName = myGA.getParamVal("RBname");
      if(LFwheelName==null)
          LFwheelName = wheelName;
      if(RFwheelName==null)
          RFwheelName = wheelName;
      if(LBwheelName==null)
          LBwheelName = wheelName;
      if(RBwheelName==null)
          RBwheelName = wheelName;
      LFWheel = new WheelDataNew("LFWheel", LFwheelName, myGA);
      RFWheel = new WheelDataNew("RFWheel", RFwheelName, myGA);
      LBWheel = new WheelDataNew("LBWheel", LBwheelName, myGA);
      RBWheel = new WheelDataNew("RBWheel", RBwheelName, myGA);
      // Each init is checked in turn, so the code of the last failing wheel is kept; any negative
      // value stops carFixedUpdate from then on.
      carComplete = 1;
      if(LFWheel.init()<0) 
          carComplete =-1;
      if(LBWheel.init()<0) 
          carComplete =-2;
      if(RFWheel.init()<0) 
          carComplete =-3;
      if(RBWheel.init()<0) 
          carComplete =-4;
      cgo = GameObject.Find("CG"); 	 
      if(cgo!=null) {
        // Takes the CG object's offset from the model origin in world axes and adds the CG
        // parameter, replacing the centre of mass set in Awake.
        this.gameObject.GetComponent<Rigidbody>().centerOfMass = 
           this.gameObject.transform.position*(-1) + cgo.transform.position + CG;
      }

      this.gameObject.GetComponent<Rigidbody>().inertiaTensor = inertiaTensor;
      float f = 0;
      f = myGA.getParamNum("steerAngle",0);
      if(f>GameItem.P_ERR) {
         steerAngle =f;
      }
      f = myGA.getParamNum("extraSteerAngle",0);
      if(f>GameItem.P_ERR) {
         extraSteerAngle =f;
      }
      f = myGA.getParamNum("maxTork",0);
      if(f>GameItem.P_ERR) {
         maxTork =f;
      }
      f = myGA.getParamNum("maxSpeed",0);
      if(f>GameItem.P_ERR) {
         maxSpeed =f;
      }
      f = myGA.getParamNum("deltaSpeed",0);
      if(f>GameItem.P_ERR) {
         deltaSpeed =f;
      }
      f = myGA.getParamNum("steerDiff",0);
      if(f>GameItem.P_ERR) {
         steerDiff =f;
      }
      f = myGA.getParamNum("fRollBarForce",0);
      if(f>GameItem.P_ERR) {
         fRollBarForce =f;
      }
      f = myGA.getParamNum("bRollBarForce",0);
      if(f>GameItem.P_ERR) {
         bRollBarForce =f;
      }
      f = myGA.getParamNum("fDrive",0);
      if(f>GameItem.P_ERR) {
         fDrive =f;
      }
      f = myGA.getParamNum("bDrive",0);
      if(f>GameItem.P_ERR) {
         bDrive =f;
      }
      // Scaled by 100/physicsFPS, so at 120 steps a maxTork of 100 becomes about 83.3 and a
      // roll-bar force of 15 becomes 12.5.
      maxTork = maxTork*100f/physicsFPS;
      fRollBarForce = fRollBarForce*100f/physicsFPS;
      bRollBarForce  = bRollBarForce*100f/physicsFPS;

      // Lower skills get less steering: from the default 45 degrees, skill 1 gives 18 and skill 2
      // gives 31.5. extraSteerAngle is not scaled.
      if(ctx.curSkill==1) {
         steerAngle = steerAngle*0.4f;
      }
      if(ctx.curSkill==2) {
         steerAngle = steerAngle*0.7f;
      }
      if(ctx.curSkill==3) {
         steerAngle = steerAngle*1f;
      }
    }
    
    void carUpdate() {
      // Does nothing until carInit has succeeded.
      if(carComplete<1f)
          return;
      LFWheel.UpdateWheel();
      LBWheel.UpdateWheel();
      RFWheel.UpdateWheel();
      RBWheel.UpdateWheel();
      // update sound car
      if(this.gameObject.GetComponent<AudioSource>()!=null) {
          pitchCoefMax = 0.6f;
          pitchCoefMin = 0.2f;
          // The pedal range -1 to 1 becomes 0 to 1, so pitch runs from 0.2 at rest to 0.8 at full
          // throttle. The engine is muted while that fraction is at or below 0.05, that is, with
          // the pedal at or below -0.9.
          this.gameObject.GetComponent<AudioSource>().pitch = pitchCoefMin + (pedal+1)*0.5f*pitchCoefMax;
              if((pedal+1)*0.5f>0.05f) {
                  this.gameObject.GetComponent<AudioSource>().mute = false;
              } else {
                  this.gameObject.GetComponent<AudioSource>().mute = true;
              }
      }
      return;

    }
    
    void carFixedUpdate() {
        if(carComplete==0) {
          carInit();
        }
        // A failed carInit leaves carComplete negative, so every later step returns here.
        if(carComplete<0)
          return;
        if(ctx==null)
           return;
        if(ctx.ctl==null)
           return; // model updater
        steer = ctx.ctl.getAxis(4);
        // One front wheel gets steerAngle plus extraSteerAngle. With 45 and 10 and full positive
        // steer, RF turns 55 degrees and LF 45.
        if(steer>=0) {
            RFWheel.setSteerAngle(steer*(steerAngle+extraSteerAngle));
            LFWheel.setSteerAngle(steer*steerAngle);
        } else {
            LFWheel.setSteerAngle(steer*(steerAngle+extraSteerAngle));
            RFWheel.setSteerAngle(steer*steerAngle);
        }
        // Uses the magnitude of the whole body velocity, including sideways and vertical motion.
        groundSpeed = this.gameObject.GetComponent<Rigidbody>().velocity.magnitude;
        setTorque(fDrive, bDrive);
        antiRollBar(LFWheel, RFWheel, fRollBarForce);
        antiRollBar(LBWheel, RBWheel, bRollBarForce);
        RaycastHit hit;
        // Casts straight down from the "fmodel" object found in Awake and passes whatever it hits
        // to setWatObject when getGX returns an object.
        if(ctx.mType==Context.M_CAR &&  Physics.Raycast(ctx.mobj.transform.position, new Vector3(0,-1f,0), out hit)){
           if(ctx.getGX()!=null) {
              ctx.getGX().setWatObject(hit.collider.gameObject); 
           }
        } else {
        }
    }

    // drive model is GameObject
    void setTorque(float frontCoef, float backCoef) {
      // Axis 3 runs from -1 to 1; a crash forces it to -1, which gives a zero wheel input below.
      pedal = ctx.ctl.getAxis(3);
      if(ctx.crashFlag>0) {
        pedal = -1f;
      }
      float factor = 1;
      float factor1 = 1;
      float st = steer;
      if(st>1)
         st = 1;
      else if(st<-1)
         st = -1;
      // Torque is split by steering. With steerDiff 0.9 and full positive steer, the left wheels
      // get factor 1.9 and the right wheels 0.1; the zero clamps only matter when steerDiff
      // exceeds 1.
      st*=steerDiff;
      factor = 1-(-st);
      factor1 = 1-st;
      if(factor<0)
         factor = 0;
      if(factor1<0)
         factor1 = 0;

      // Maps the pedal range -1 to 1 onto 0 to 1 before it reaches setTargetSpeed.
      float pedalPos = (pedal+1)*0.5f;
      LFWheel.setTargetSpeed(pedalPos, maxSpeed, deltaSpeed, maxTork*frontCoef*factor, groundSpeed);
      RFWheel.setTargetSpeed(pedalPos,  maxSpeed, deltaSpeed, maxTork*frontCoef*factor1, groundSpeed);
      LBWheel.setTargetSpeed(pedalPos, maxSpeed, deltaSpeed, maxTork*backCoef*factor, groundSpeed);
      RBWheel.setTargetSpeed(pedalPos, maxSpeed, deltaSpeed, maxTork*backCoef*factor1, groundSpeed);
    }


   /// <summary>
   /// A wheel with no ground hit counts as travel 1.0. Otherwise travel is the distance from the
   /// wheel centre down to the hit point, less the radius, divided by SuspensionTravel. The
   /// difference between the sides times AntiRoll is pushed down on the left and up on the right
   /// for a positive value. Example: travelL 0.6, travelR 0.2 and AntiRoll 12.5 give a force of 5.
   /// </summary>
   private void antiRollBar(WheelDataNew WheelL, WheelDataNew WheelR, float AntiRoll) {

      float travelL = 1.0f;
      float travelR = 1.0f;

      if(gameObject.GetComponent<Collider>()==null)
         return;
      
      RaycastHit L;
      bool groundedL = WheelL.getCol().GetGroundHit(out L);
      if (groundedL) {
          travelL = (-WheelL.getCol().transform.InverseTransformPoint(L.point).y - WheelL.getCol().radius) / WheelL.getCol().SuspensionTravel;
      }
      
      RaycastHit R;
      bool groundedR = WheelR.getCol().GetGroundHit(out R);
      if (groundedR) {
          travelR = (-WheelR.getCol().transform.InverseTransformPoint(R.point).y - WheelR.getCol().radius) / WheelR.getCol().SuspensionTravel;
      }
      
      float antiRollForce = (travelL - travelR) * AntiRoll;
      // A zero SuspensionTravel makes the division infinite or NaN; such a force is dropped
      // instead of reaching the rigidbody.
      if(float.IsNaN(antiRollForce)) {
          antiRollForce = 0;
      }
      if(float.IsInfinity(antiRollForce)) {
          antiRollForce = 0;
      }

      // Only a grounded wheel receives the force.
      if (groundedL){
            body.AddForceAtPosition(WheelL.getCol().transform.up * -antiRollForce, WheelL.getCol().transform.position);
      }
            
      if (groundedR){
            body.AddForceAtPosition(WheelR.getCol().transform.up * antiRollForce, WheelR.getCol().transform.position);
      }
   }


}
