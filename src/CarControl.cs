/*
 * Drives a four-wheeled vehicle from control axes. The first FixedUpdate calls carInit, which
 * reads tuning values from pr, builds the four WheelDataNew wheels against mctx and records the
 * outcome in carComplete, so pr and mctx must be assigned before that step. Each later physics
 * step steers the front wheels from axis 4, sends throttle and a steering-based torque split from
 * axis 3 to every wheel, and applies anti-roll forces per axle. Update refreshes the wheels and
 * engine sound only after setup succeeded.
 */
using UnityEngine;

public class CarControl : MonoBehaviour
{
    private ParamsRecord pr_;
    public ParamsRecord pr { get { return pr_;} set {pr_=value; } }

    private ModelControl mctx_;
    public ModelControl mctx{ get { return mctx_;} set {mctx_=value; } }

    int mode=0;
    /// <summary>
    /// 0 until carInit completes, 1 when all four wheels initialised, -1 to -4 when a wheel's init
    /// returned below 0; with several failures the last one checked, in LF, LB, RF, RB order, wins.
    /// </summary>
    float carComplete=0;

    WheelDataNew LFWheel;
    WheelDataNew LBWheel;
    WheelDataNew RFWheel;
    WheelDataNew RBWheel;
    GameObject cgo;

    int CAR_MODE=1;
    Vector3 CG=new Vector3(0.0f,-0.3f,0.0f);
    float mass=1.0f;
    Vector3 inertiaTensor=new Vector3(0.5f, 0.5f,0.5f);
    float steer=0;
    float steerAngle=45;
    float extraSteerAngle=10;
    float pedal=0;
    float maxTork=100;
    float maxSpeed=20;
    float deltaSpeed=5;
    float groundSpeed;
    float steerDiff=0.9f;
    float fRollBarForce=15;
    float bRollBarForce=15;
    float fDrive=1.0f;
    float bDrive=1.0f;
    /// <summary>
    /// carInit scales maxTork and both roll bar forces by 100/physicsFPS, so at 120 a maxTork of
    /// 100 becomes about 83.3.
    /// </summary>
    float physicsFPS=120;
    float pitchCoefMax=0.6f;
    float pitchCoefMin=0.2f;
    float flipTime=1;
    /// <summary>
    /// -2 means no pedal value is recorded yet; setTorque stores the first reading here and
    /// afterwards treats any reading equal to it as pedal -1.
    /// </summary>
    float pedal1=-2;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
      carUpdate();
    }

    void FixedUpdate()
    {
      carFixedUpdate();
    }

    public float getPhysicsFPS(){
      return physicsFPS;
    }

    public void carInit(){
        try{
            string wheelName="Wheel";


            mass=pr.getParamNum(mass,"mass");

            CG = pr.getParamVect(CG,"CG",0);

            inertiaTensor = pr.getParamVect(inertiaTensor,"inertiaTensor",0);


            // Index 0 of each entry is the wheel's object name and index 1 its display name; a
            // missing object name falls back to Wheel.
            string LFWheelName = pr.getParamVal(null,"LFname",0);
            string RFWheelName = pr.getParamVal(null,"RFname",0);
            string LBWheelName = pr.getParamVal(null,"LBname",0);
            string RBWheelName = pr.getParamVal(null,"RBname",0);

            string LFWheelDisplayName = pr.getParamVal(null,"LFname",1);
            string RFWheelDisplayName = pr.getParamVal(null,"RFname",1);
            string LBWheelDisplayName = pr.getParamVal(null,"LBname",1);
            string RBWheelDisplayName = pr.getParamVal(null,"RBname",1);
            if(LFWheelName==null){
              LFWheelName=wheelName;
            }
            if(RFWheelName==null){
              RFWheelName=wheelName;
            }
            if(LBWheelName==null){
              LBWheelName=wheelName;
            }
            if(RBWheelName==null){
              RBWheelName=wheelName;
            }
            LFWheel=new WheelDataNew(true,LFWheelName,LFWheelDisplayName,mctx,pr,mass);
            LBWheel=new WheelDataNew(true,LBWheelName,LBWheelDisplayName,mctx,pr,mass);
            RFWheel=new WheelDataNew(false,RFWheelName,RFWheelDisplayName,mctx,pr,mass);
            RBWheel=new WheelDataNew(false,RBWheelName,RBWheelDisplayName,mctx,pr,mass);

            carComplete=1;
            if(LFWheel.init()<0)  carComplete=-1;
            if(LBWheel.init()<0)  carComplete=-2;
            if(RFWheel.init()<0)  carComplete=-3;
            if(RBWheel.init()<0)  carComplete=-4;


            float fv=0;
            fv=pr.getParamNum("steerAngle",0);
            if(fv>GameItem.P_ERR) steerAngle=fv;
            fv=pr.getParamNum("extraSteerAngle",0);
            if(fv>GameItem.P_ERR) extraSteerAngle=fv;
            fv=pr.getParamNum("maxTork",0);
            if(fv>GameItem.P_ERR) maxTork=fv;
            fv=pr.getParamNum("maxSpeed",0);
            if(fv>GameItem.P_ERR) maxSpeed=fv;
            fv=pr.getParamNum("deltaSpeed",0);
            if(fv>GameItem.P_ERR) deltaSpeed=fv;
            fv=pr.getParamNum("steerDiff",0);
            if(fv>GameItem.P_ERR) steerDiff=fv;
            fv=pr.getParamNum("fRollBarForce",0);
            if(fv>GameItem.P_ERR) fRollBarForce=fv;
            fv=pr.getParamNum("bRollBarForce",0);
            if(fv>GameItem.P_ERR) bRollBarForce=fv;
            fv=pr.getParamNum("fDrive",0);
            if(fv>GameItem.P_ERR) fDrive=fv;
            fv=pr.getParamNum("bDrive",0);
            if(fv>GameItem.P_ERR) bDrive=fv;
            maxTork=maxTork*100/physicsFPS;
            fRollBarForce=fRollBarForce*100/physicsFPS;
            bRollBarForce=bRollBarForce*100/physicsFPS;

            // Skill 1 scales the steering angle to 40% and skill 2 to 70%; other skill values keep
            // the angle as read.
            if(mctx.ctx.curSkill==1) steerAngle = steerAngle*0.4f;
            if(mctx.ctx.curSkill==2) steerAngle = steerAngle*0.7f;
            if(mctx.ctx.curSkill==1) steerAngle = steerAngle*1.0f;
        }catch(UnityException e){
            Debug.Log("car init exception="+e.Message);
        }
    }
    void carUpdate()
    {
      if(carComplete<1) return;
      LFWheel.UpdateWheel();
      LBWheel.UpdateWheel();
      RFWheel.UpdateWheel();
      RBWheel.UpdateWheel();

      //don't forget to add an audio source to the car
      if(gameObject.GetComponent<AudioSource>()!=null){
        pitchCoefMax = 0.6f;
        pitchCoefMin = 0.2f;
        // Pedal -1 to 1 maps to throttle 0 to 1, giving pitch 0.2 at rest and 0.8 at full; the
        // sound is muted while throttle is at or below 0.05, that is pedal at or below -0.9.
        gameObject.GetComponent<AudioSource>().pitch=pitchCoefMin+(pedal+1)*0.5f*pitchCoefMax;
        if((pedal+1)*0.5f>0.05f){
          gameObject.GetComponent<AudioSource>().mute=false;
        }else{
          gameObject.GetComponent<AudioSource>().mute=true;
        }
      }
    }
    void carFixedUpdate()
    {
      if(carComplete==0) carInit();
      if(carComplete<0) return;
      if(mctx.ctx==null) return;
      if(mctx.ctx.ctl==null) return;
      if(mctx.transCarEngine>0 && mctx.body!=null){
        mctx.body.centerOfMass=CG;
        mctx.body.mass=mass;
        mctx.body.inertiaTensor=inertiaTensor;
        mctx.body.drag=0.0f;
        mctx.body.angularDrag=0.0f;
      }
      float LFShocksCoef=0;

        steer = mctx.ctx.ctl.getAxis(4);
      if(mctx.transGearConv==0) steer=0;
      // Positive steer gives the right front wheel the extra angle, negative steer the left: steer
      // 0.5 with angles 45 and 10 sets RF to 27.5 and LF to 22.5.
      if(steer>=0){
        RFWheel.setSteerAngle(steer*(steerAngle+extraSteerAngle));
        LFWheel.setSteerAngle(steer*(steerAngle));
      }else{
        LFWheel.setSteerAngle(steer*(steerAngle+extraSteerAngle));
        RFWheel.setSteerAngle(steer*(steerAngle));
      }

      groundSpeed=gameObject.GetComponent<Rigidbody>().velocity.magnitude;
      setTorque(fDrive,bDrive);
      antiRollBar(LFWheel,RFWheel,fRollBarForce);
      antiRollBar(LBWheel,RBWheel,bRollBarForce);
      RaycastHit hitWAT;
      // Only in car mode: a ray is cast straight down from the model object, and the object it
      // hits is passed to setWatObject when getGX returns one.
      if(mctx.ctx.mType==Context.M_CAR && Physics.Raycast(mctx.ctx.mobj.transform.position,new Vector3(0,-1,0),out hitWAT)){
        if(mctx.ctx.getGX()!=null) mctx.ctx.getGX().setWatObject(hitWAT.collider.gameObject);
      }

    }
    void setTorque(float frontCoef, float backCoef){
        pedal = mctx.ctx.ctl.getAxis(3);
      if(pedal1==-2){ //=2020.06.24
        pedal1 = pedal;
      }else if(pedal==pedal1){
        pedal=-1;
      }
      float t=1;
      if(mctx.ctx.crashFlag>0) pedal=-1;

      float deltaSpeedLeft=1;
      float deltaSpeedRight=1;
      // Steer clamped to -1..1 and scaled by steerDiff is added on the left side and subtracted on
      // the right, each floored at 0; steer 0.5 with steerDiff 0.9 gives 1.45 left and 0.55 right.
      float steerFact=steer;
      if(steerFact>1) steerFact=1;
      else if(steerFact<-1) steerFact=-1;
      steerFact*=steerDiff;
      deltaSpeedLeft=1+steerFact;
      deltaSpeedRight=1-steerFact;
      if(deltaSpeedLeft<0) deltaSpeedLeft = 0;
      if(deltaSpeedRight<0) deltaSpeedRight = 0;

      float setPedal=(pedal+1)*0.5f;

      if(mctx.transCarEngine==1) mctx.rpm=setPedal; //=2020.06.27
      // Each wheel's torque limit is maxTork times its axle factor (fDrive or bDrive) times its
      // side factor; t stays 1.
      LFWheel.setTargetSpeed(setPedal,maxSpeed, deltaSpeed, maxTork*frontCoef*deltaSpeedLeft*t, groundSpeed);
      RFWheel.setTargetSpeed(setPedal,maxSpeed, deltaSpeed, maxTork*frontCoef*deltaSpeedRight*t, groundSpeed);
      LBWheel.setTargetSpeed(setPedal,maxSpeed, deltaSpeed, maxTork*backCoef*deltaSpeedLeft*t, groundSpeed);
      RBWheel.setTargetSpeed(setPedal,maxSpeed, deltaSpeed, maxTork*backCoef*deltaSpeedRight*t, groundSpeed);
    }

    /// <summary>
    /// Each grounded wheel's travel is the hit point's depth below the wheel minus its radius, as a
    /// fraction of SuspensionTravel, and an airborne wheel counts as 1; the difference times
    /// AntiRoll pushes the left wheel along -up and the right along up, so travel 0.6 and 0.4 with
    /// AntiRoll 12.5 give a force of 2.5.
    /// </summary>
    void antiRollBar(WheelDataNew WheelL,WheelDataNew WheelR, float AntiRoll)
    {
      float travelL = 1.0f;
      float travelR = 1.0f;
      RaycastHit hit;
      bool groundedL = WheelL.getCol().GetGroundHit(out hit);
      if (groundedL) travelL = (-WheelL.getCol().transform.InverseTransformPoint(hit.point).y - WheelL.getCol().radius) / WheelL.getCol().SuspensionTravel;
      bool groundedR = WheelR.getCol().GetGroundHit(out hit);
      if (groundedR) travelR = (-WheelR.getCol().transform.InverseTransformPoint(hit.point).y - WheelR.getCol().radius) / WheelR.getCol().SuspensionTravel;

      float AntiRollForce = (travelL - travelR) * AntiRoll;
      // A zero SuspensionTravel makes the division non-finite; such a result is replaced by no
      // force.
      if(float.IsNaN(AntiRollForce)) AntiRollForce=0;
      if(float.IsInfinity(AntiRollForce)) AntiRollForce=0;
      if (groundedL) mctx.body.AddForceAtPosition(WheelL.getCol().transform.up * -AntiRollForce,
                                               WheelL.getCol().transform.position);
      if (groundedR) mctx.body.AddForceAtPosition(WheelR.getCol().transform.up * AntiRollForce,
                                               WheelR.getCol().transform.position);
    }
}
