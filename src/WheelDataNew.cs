/*
 * Sets up and drives one simulated wheel. It binds a visual object, a companion object with a -col
 * suffix that carries the UniversalWheel physics component, and an optional -sph object that moves
 * with the suspension. One constructor works from a ModelControl and a ParamsRecord. The other
 * works from a GameItem, in which case mctx is null and lookups fall back to Context and a
 * scene-wide search. init must run first to bind the objects and apply tuning params over
 * defaults; afterwards, setSteerAngle, setMotorTorque, setTargetSpeed and UpdateWheel adjust the
 * UniversalWheel.
 */
using UnityEngine;
public class WheelDataNew
{
    ModelControl mctx;
    ParamsRecord pr;
    GameObject wheel;
    GameObject arm;
    bool leftSide;
    GameObject springGO;
    ConfigurableJoint springJT;
    JointSpring js;
    /// <summary>
    /// Base suspension travel fixed in init; UpdateWheel scales from this base each frame, so the
    /// scaling never compounds.
    /// </summary>
    float suspensionDistance = 0.01f;
    float wheelTravelCoef = 1.0f;
    float wheelRotationCoef = 1.0f;
    float armLength = 0.15f;
    float adjArmTravel = -0.05f;
    float adjArmRot = -10.0f;
    float scaleArmRot = 1 / 1.0f;
    float adjArmVert = -0.05f;
    float restCoef = 0.1f;
    float wheelRadius = 0.1f;
    float wheelRPM;
    UniversalWheel uw;
    float modelMass = 1.0f;
    float wheelSpring;
    float wheelDamp;
    /// <summary>
    /// Base forward and sideways friction and slip values from init; setTargetSpeed multiplies them
    /// by restCoef or 1 on each call.
    /// </summary>
    float ffc, fsc, sfc, ssc;
    GameObject uwObject;
    GameObject spObject;
    float steer;
    string name = "name";
    string pname = "pname";
    RaycastHit hit;
    float wrot;
    float travel;
    float tork;
    GameItem gi;


    public WheelDataNew(bool leftSide, string nm, string pn, ModelControl mctx, ParamsRecord pr, float mass)
    {
        this.name = nm;
        this.pname = pn;
        this.mctx = mctx;
        this.pr = pr;
        this.leftSide = leftSide;
        modelMass = mass;
    }

    // ModelContext's wheel: a model run from its prefab, with its params in a GameItem
    public WheelDataNew(string nm, string pn, GameItem gi)
    {
        this.name = nm;
        this.pname = pn;
        this.gi = gi;
        // A parameter counts as present only when its value exceeds GameItem.P_ERR; otherwise the
        // default stays.
        float par = gi.getParamNum("mass", 0);
        if (par > GameItem.P_ERR)
        {
            modelMass = par;
        }
    }

    Transform getBody()
    {
        if (mctx == null)
        {
            return Context.getContext().modelObject.transform;
        }
        return mctx.model.transform.Find("body");
    }

    Transform findTransform(string n, Transform t)
    {
        // Without a ModelControl, the parent transform t is ignored and the name is searched
        // across the whole scene.
        if (mctx == null)
        {
            GameObject go = GameObject.Find(n);
            return go == null ? null : go.transform;
        }
        return mctx.findTransform(n, t);
    }

    float getParamNum(string key, int ind)
    {
        if (pr == null)
        {
            return gi.getParamNum(key, ind);
        }
        return pr.getParamNum(key, ind);
    }

    public GameObject getWheel()
    {
        return wheel;
    }

    public UniversalWheel getCol()
    {
        return uw;
    }

    /// <summary>
    /// Returns 0 on success or a negative code: -14 for a missing body or wheel transform, -21 for
    /// no -col object, -2 for no wheel object, -20 for no UniversalWheel on the -col object. A
    /// missing -sph object is only logged.
    /// </summary>
    public float init()
    {
        Transform t = getBody();
        if (t == null)
        {
            Debug.Log("============= transform t is null for " + mctx.model.transform.name + " Colliders");
            return -14;
        }
        Transform t1 = findTransform(name, t);
        if (t1 == null)
        {
            Debug.Log("============= transform t1 is null " + t.name + " " + name);
            return -14;
        }
        Transform t2t;
        string tn2 = name + "-col";
        t = getBody();
        t2t = findTransform(tn2, t);
        if (t2t == null)
        {
            Debug.Log("============= transform t1 is null " + t.name + " name=" + tn2);
            return -21;
        }
        
        wheel = t1.gameObject;
        if (wheel == null)
        {
            Debug.Log("NOT found: game object " + name);
            return -2;
        }

        uwObject = t2t.gameObject;

        Transform t3t;
        string tn3 = name + "-sph";
        t = getBody();
        t3t = findTransform(tn3, t);
        if (t3t == null)
        {
            Debug.Log("============= transform t1 is null " + t.name + " name=" + tn3);
        }
        wheel = t1.gameObject;
        if (wheel == null)
        {
            Debug.Log("NOT found: game object " + name);
            return -2;
        }

        uwObject = t2t.gameObject;
        if (t3t != null)
        {
            spObject = t3t.gameObject;
        }
        // The -col object faces -90 degrees about y, and setSteerAngle adds the steer angle to
        // this base.
        uwObject.transform.localEulerAngles = new Vector3(0, -90, 0);


        uw = uwObject.GetComponent<UniversalWheel>();
        if (uw == null)
        {
            Debug.Log("UniversalWheel scripts NOT found: " + tn3);
            return -20;
        }
        wheelRadius = uw.radius;
        uw.visualWheel = wheel.transform;
        float par;
        uw.mass = 0.01f;
        par = getParamNum(pname + ".wc.mass", 0);
        if (par > GameItem.P_ERR)
        {
            uw.mass = par;
        }
        //
        uw.radius = wheelRadius;

        uw.suspensionTravel = 0.2f * wheelRadius;

        par = getParamNum(pname + ".wc.suspensionDistance", 0);
        if (par > GameItem.P_ERR)
        {
            uw.suspensionTravel = par;
        }
        // Travel defaults to 0.2 times the radius and never goes below it: radius 0.1 sets a floor
        // of 0.02, so a param of 0.01 is raised to 0.02.
        if (uw.suspensionTravel < 0.2f * wheelRadius)
        {
            uw.suspensionTravel = 0.2f * wheelRadius;
        }
        suspensionDistance = uw.suspensionTravel;

        //
        uw.springRate = modelMass * 10 * 4;
        // Spring rate defaults to mass times 40 and damping to mass times 4, so mass 1.5 gives 60
        // and 6.
        par = getParamNum(pname + ".wc.spring", 0);
        if (par > GameItem.P_ERR)
        {
            uw.springRate = par;
        }
        wheelSpring = uw.springRate;
        //
        uw.springPreload = 0;
        par = getParamNum(pname + ".wc.targetPosition", 0);
        if (par > GameItem.P_ERR)
        {
            uw.springPreload = par;
        }
        uw.damping = modelMass * 4;
        par = getParamNum(pname + ".wc.damper", 0);
        if (par > GameItem.P_ERR)
        {
            uw.damping = par;
        }
        wheelDamp = uw.damping;

        // The rigidbody is taken from the root of the hierarchy, not from the body transform.
        uw.rigidBody = uwObject.transform.root.gameObject.GetComponent<Rigidbody>();


        uw.forwardFrictionCoef = 1.0f;
        uw.forwardSlipCoef = 1.0f;
        // For each friction key, index 0 holds the friction coefficient and index 1 the slip
        // coefficient.
        par = getParamNum(pname + ".wc.ffc", 0);
        if (par > GameItem.P_ERR)
        {
            uw.forwardFrictionCoef = par;
        }
        par = getParamNum(pname + ".wc.ffc", 1);
        if (par > GameItem.P_ERR)
        {
            uw.forwardSlipCoef = par;
        }
        ffc = uw.forwardFrictionCoef;
        fsc = uw.forwardSlipCoef;
        uw.sidewayFrictionCoef = 1.0f;
        uw.sidewaySlipCoef = 1.0f;
        par = getParamNum(pname + ".wc.sfc", 0);
        if (par > GameItem.P_ERR)
        {
            uw.sidewayFrictionCoef = par;
        }
        par = getParamNum(pname + ".wc.sfc", 1);
        if (par > GameItem.P_ERR)
        {
            uw.sidewaySlipCoef = par;
        }
        sfc = uw.sidewayFrictionCoef;
        ssc = uw.sidewaySlipCoef;
        par = getParamNum(pname + ".wc.restCoef", 0);
        if (par > GameItem.P_ERR)
        {
            restCoef = par;
        }

        if (wheel != null)
        {
            par = getParamNum("wheelTravelCoef", 4);
            if (par > GameItem.P_ERR)
            {
                wheelTravelCoef = par;
            }
            par = getParamNum("wheelRotationCoef", 4);
            if (par > GameItem.P_ERR)
            {
                wheelRotationCoef = par;
            }
        }
        return 0;
    }

    public void setSteerAngle(float f)
    {
        steer = f;
        if (uwObject != null)
        {
            uwObject.transform.localEulerAngles = new Vector3(0, -90 + f, 0);
        }
    }

    public void setMotorTorque(float f)
    {
        if (uw != null)
        {
            uw.axisTorque = f;
        }
    }

    public void UpdateWheel()
    {
        if (wheel == null)
        {
            return;
        }
        // Without a ModelControl (the GameItem constructor) there are no channels, so the
        // suspension stays as init set it.
        if (uw == null || mctx == null)
        {
            return;
        }
        // Channel cbaseCar+2 scales travel from the base each frame: base 0.02 and channel 0.5
        // give 0.01.
        uw.suspensionTravel = suspensionDistance * mctx.sChan[mctx.cbaseCar + 2];
        // param1 is set only when channel cbaseCar+1 is exactly 1; param2 is set while travel
        // exceeds a tenth of the base.
        if (mctx.sChan[mctx.cbaseCar + 1] == 1)
        {
            uw.param1 = true;
        }
        else
        {
            uw.param1 = false;
        }
        if (uw.suspensionTravel > suspensionDistance * 0.1f)
        {
            uw.param2 = true;
        }
        else
        {
            uw.param2 = false;
        }
        if (spObject != null)
        {
            // The -sph object drops by half the current travel.
            spObject.transform.localPosition = new Vector3(0, -uw.suspensionTravel * 0.5f, 0);
        }
    }

    public void setTargetSpeed(float pedal, float maxSpeed, float deltaSpd, float maxTork, float groundSpeed)
    {
        if (uw == null) return;
        float idlea = 0.25f;
        // Engine off: no drive torque, only a light brake that grows as the pedal falls below
        // 0.25. Pedal 0 gives 0.1 times maxTork, and pedal 0.125 gives 0.05 times maxTork. This
        // branch is skipped when mctx is null.
        if (mctx != null && mctx.transCarEngine == 0)
        {
            idlea = 0.25f;
            uw.axisTorque = 0;
            if (pedal < idlea)
            {
                uw.axisBrake = 0.1f * maxTork * ((idlea - pedal) / idlea);
            }
            else
            {
                uw.axisBrake = 0;
            }
            return;
        }

        float targSpeed = pedal * maxSpeed;
        // Wheel surface speed from RPM, 2πr times RPM/60, clamped to within deltaSpd of the target
        // so the torque stays within ±maxTork.
        float curSpeed = uw.radius * 2 * Mathf.PI * (uw.RPM / 60);
        if (curSpeed < targSpeed - deltaSpd)
        {
            curSpeed = targSpeed - deltaSpd;
        }
        if (curSpeed > targSpeed + deltaSpd)
        {
            curSpeed = targSpeed + deltaSpd;
        }
        // Example: maxSpeed 10, pedal 0.5, radius 0.1, RPM 300 and deltaSpd 2 give a target of 5,
        // a current speed of 3.14, and torque 0.93 times maxTork. Negative torque is halved.
        tork = maxTork * (targSpeed - curSpeed) / deltaSpd;
        float t1 = 1;
        if (tork < 0)
        {
            t1 = 0.5f;
        }
        uw.axisTorque = t1 * tork;
        // Below pedal 0.25, a brake of up to maxTork applies alongside the torque.
        if (pedal < idlea)
        {
            uw.axisBrake = maxTork * ((idlea - pedal) / idlea);
        }
        else
        {
            uw.axisBrake = 0;
        }
        float rest = 1;
        // When both the clamped wheel speed and groundSpeed are below 1, grip scales by restCoef,
        // so with the default 0.1 friction drops to a tenth near standstill.
        if (curSpeed < 1 && groundSpeed < 1)
        {
            rest = restCoef;
        }
        uw.forwardFrictionCoef = ffc * rest;
        uw.forwardSlipCoef = fsc * rest;
        uw.sidewayFrictionCoef = sfc * rest;
        uw.sidewaySlipCoef = ssc * rest;
        return;
    }
}
