/*
 * Turns a throttle channel into a thrust force on the root model's rigidbody and can add damping
 * forces against its rotation. Each physics step, the stick value becomes a throttle from 0 to 1.
 * For a boat whose propeller is out of water it is cut, and after a crash it is zeroed; the result
 * is published as ModelContext.rpm for sound and PropRender. Thrust follows a piecewise linear
 * curve over the speed along the propeller's local y axis and acts at the propeller's origin along
 * liftVect. Fluid volume callbacks track the water surface and share it with ModelContext.
 */
using UnityEngine;
using System;

// Using Fluid Controller.
public class Propeller1 : MonoBehaviour {

    int stepCount;
    public int channel = 3; // throttle
    public bool reverse;  // true if reverse
    public Vector3 liftVect = new Vector3(0f, 1.0f, 0f);
    /// <summary>
    /// Thrust rises from thrustZero at rest to thrustOpt at this speed and falls to zero at
    /// maxSpeed, at full throttle; both speeds scale with the throttle.
    /// </summary>
    public float optSpeed = 10; // opt speed in m/s
    public float maxSpeed = 25; // max speed in m/s
    float optSpeed1 = 10; // opt speed in m/s
    float maxSpeed1 = 20; // max speed in m/s
    public float thrustZero = 6f; // N
    public float thrustOpt = 9.8f; // N
    public float pitchCoefMax = 1.2f; //
    public float pitchCoefMin = 0.9f; //
    public string name = "prop";
    public float propWashCoef = 1;
    Context ctx;    
    ModelContext mctx; // main model
    public float angle;     // servo angle for deflector, rotor, reverse etc
    public float thrust;   
    float throttle;
    Vector3 localLiftVect;
    public Vector3 worldLiftVect;
    Vector3 localLiftPos;
    Vector3 worldLiftPos;
    Vector3 localLiftVect1;
    public Vector3 worldLiftVect1;
    Vector3 localLiftPos1;
    Vector3 worldLiftPos1;
    Vector3 vRot;
    public float propDampCoef;
    float waterFlag;
    /// <summary>
    /// Stays 0 until the first fluid volume is entered, and becomes -1000 after the last one is
    /// left.
    /// </summary>
    float waterLevel;
    int waterCount;
    Vector3 speedVect;
    Vector3 localSpeedVect;
    float speedMS;
    float speedY;
    public float zRotDampCoef;
    public float yRotDampCoef;
    public float xRotDampCoef;

    // Start is called before the first frame update
    void Start() {
        ctx = Context.getContext();
        // The ModelContext on the hierarchy root, whose body, rpm and water level this script
        // uses.
        mctx = transform.root.gameObject.GetComponent<ModelContext>();
        localLiftPos = new Vector3();
        // localLiftPos is zero, so thrust always acts at this object's origin.
        localLiftVect = liftVect; 
        localLiftVect.Normalize();
    }

    public void OnFluidVolumeEnter(FluidVolumeMessage message) {
        // when I enter water, my buoyancy is now uncancelled, and grows as I sink.
        waterFlag = 1;
        // Surface height below the propeller's last recorded world position.
        waterLevel = message.fluidVolume.ProjectPointOntoSurface(worldLiftPos).y;
        mctx.setWaterLevel(waterLevel);
        // waterCount counts overlapping volumes, so leaving one of two still counts as in water;
        // only at zero does the level drop to -1000.
        waterCount++;
    }

    public void OnFluidVolumeExit(FluidVolumeMessage message) {
        // once I'm no longer in water, set my buoyancy back to 0
        waterCount--; 
        if(waterCount==0) {
            waterFlag = 0;
            waterLevel = -1000;
            mctx.setWaterLevel(waterLevel);
        }
    }

    // Update is called once per frame
    void FixedUpdate() {
       if(ctx==null)
           return;
       if(ctx.ctl==null)
           return;
       if(mctx==null)
           return;
       stepCount++;
       throttle = ctx.ctl.getAxis(channel);
       if(reverse) {
          throttle = throttle*(-1);
       }
       // The axis range -1 to 1 becomes 0 to 2 here and is halved below, so the throttle runs from
       // 0 to 1.
       throttle = 1f + throttle;
       worldLiftPos =  transform.TransformPoint(localLiftPos);
       mctx.setPropLevel(worldLiftPos.y);
       if(mctx.getMType()==Context.M_BOAT) {
         // A positive depth means the propeller is above the surface. At 0.05 m above, throttle is
         // halved; at 0.1 m or more it is zero; at or below the surface, it is unchanged.
         float depth = worldLiftPos.y-waterLevel; // m
         if(depth>0) { // has water
            float maxDepth = 0.1f; 
            if(depth>maxDepth)
               depth = maxDepth;
            depth = 1f - depth/maxDepth; 
            throttle = throttle*depth;
         }
       }
       if(ctx.crashFlag>0)
          throttle = 0;
       // rpm is the final throttle after the water and crash cuts; the sound pitch and PropRender
       // read it.
       mctx.rpm = throttle/2f;
       throttle = throttle/2f;
          speedVect = mctx.body.velocity;
          localSpeedVect = transform.InverseTransformDirection(speedVect); 
          speedMS = speedVect.magnitude;
          speedY = Math.Abs(localSpeedVect.y);
          optSpeed1 = optSpeed*throttle;
          maxSpeed1 = maxSpeed*throttle;
          // Both speed limits scale with throttle, so at throttle 0 they are zero and the multiply below
          // leaves zero thrust.
          if(speedY>2*maxSpeed1)
             speedY = 2*maxSpeed1;
          // Example with the defaults at full throttle: speedY 5 gives 6 + 3.8 × 0.5 = 7.9 N, and
          // speedY 15 gives 9.8 × 10/15 ≈ 6.5 N.
          if(speedY<=maxSpeed1) {
             if(speedY<=optSpeed1) {
                  thrust = linValue(0, optSpeed1, thrustZero, thrustOpt, speedY);
             } else {
                  thrust = linValue(optSpeed1, maxSpeed1, thrustOpt, 0, speedY);
             }
          } else {
             // Beyond maxSpeed1 the excess speed goes through the same curve and becomes a reverse
             // force of half the size. For example, 30 m/s at full throttle leaves an excess of 5
             // and gives -3.95 N.
             speedY = speedY - maxSpeed1;
             if(speedY<=optSpeed1) {
                  thrust = linValue(0, optSpeed1, thrustZero, thrustOpt, speedY);
             } else {
                  thrust = linValue(optSpeed1, maxSpeed1, thrustOpt, 0, speedY);
             }
             thrust = -thrust*0.5f;
          }
          thrust = thrust*throttle;
          localLiftVect = liftVect.normalized;
          localLiftVect = localLiftVect*thrust;
          worldLiftPos = transform.TransformPoint(localLiftPos);
          worldLiftVect = transform.TransformDirection(localLiftVect);
         mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);
      if(mctx.gameObject.GetComponent<AudioSource>()!=null) {
          // With the defaults the pitch runs from 0.9 at idle to 2.1 at full throttle; sound is
          // muted at rpm 0.05 or below.
          mctx.gameObject.GetComponent<AudioSource>().pitch = pitchCoefMin + mctx.rpm*pitchCoefMax;
          if(mctx.rpm>0.05f) {
              mctx.gameObject.GetComponent<AudioSource>().mute = false;
          } else {
              mctx.gameObject.GetComponent<AudioSource>().mute = true;
          } 
      }
      // Damping is off unless propDampCoef is positive, and every term scales with rpm, so it acts
      // only under throttle.
      if(propDampCoef>0) {
         vRot = mctx.body.angularVelocity;
         vRot = mctx.body.transform.InverseTransformDirection(vRot);
         if(zRotDampCoef>0) {
            localLiftPos1.Set(1f, 0, 0);
            // A force along local y at one metre out on local x gives a torque about z that
            // opposes vRot.z.
            localLiftVect1.Set(0, -vRot.z*zRotDampCoef*propDampCoef*mctx.rpm,0);
            worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
            worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
            mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
         }
         if(yRotDampCoef>0) {
            localLiftPos1.Set(1f, 0, 0);
            // A force along z at x = 1 gives a torque about y that opposes vRot.y.
            localLiftVect1.Set(0,0,vRot.y*yRotDampCoef*propDampCoef*mctx.rpm);
            worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
            worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
            mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
         }
         // This term runs for any non-zero coefficient, so a negative xRotDampCoef reverses it.
         // The two equal, opposite forces at z = ±1 cancel as a net push and leave only a torque
         // against the rotation about x.
         if(xRotDampCoef!=0) {
            localLiftPos1.Set(0,0, 1f);
            localLiftVect1.Set(0, vRot.x*xRotDampCoef*propDampCoef*0.5f*mctx.rpm,0);
            worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
            worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
            mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
            localLiftPos1.Set(0, 0, -1f);
            localLiftVect1.Set(0, -vRot.x*xRotDampCoef*propDampCoef*0.5f*mctx.rpm,0);
            worldLiftPos1 = mctx.body.transform.TransformPoint(localLiftPos1);
            worldLiftVect1 = mctx.body.transform.TransformDirection(localLiftVect1);
            mctx.body.AddForceAtPosition(worldLiftVect1, worldLiftPos1);
         }
      }

    }
    

    /// <summary>
    /// Clamps x into [x1, x2] first and returns 0 for a zero-width range; otherwise it interpolates
    /// linearly, e.g. linValue(0, 10, 6, 9.8, 5) = 7.9.
    /// </summary>
    float linValue(float x1, float x2, float fx1, float fx2, float x) {
        if(x>x2)
           x = x2;
        if(x<x1) 
           x=x1;
        if(x1>x2) {
           x1 = x2;
        }
        if(x2==x1)
           return 0;
        return fx1 + (fx2-fx1)*(x-x1)/(x2-x1);
    }
}
