/*
 * Chooses and drives a model's engine and crash sounds. setParams must run first, because it fixes
 * the sound set (heli, plane, car, or mixed for transformable models) and the file paths.
 * loadSound then builds one SoundResource per file. Update, called each frame with the frame time,
 * polls the resources until all report ready, then hands off to a per-vehicle routine that sets
 * pitch and gain from the shared ModelControl state. ModelControl.modelCrash drives the crash
 * sound: value 2 plays the one-shot crash track and advances to 3, which silences the engine
 * loops.
 */
using UnityEngine;

public class SoundControl
{
    string appDataPath = string.Empty;
    string modelDirName = string.Empty;
    ModelControl mctx;
    SoundResource[] sres;

    /// <summary>
    /// A subtype of 2 is folded into plane (type 1, subtype 0). Any transform capability then
    /// overrides both to mixed type 2, which picks sounds by ModelControl.modelTransState.
    /// </summary>
    public void setParams(float mode, ModelControl m, string p1, string p2, GameObject g, float mt, float mts)
    {
        this.mode = mode;
        this.mctx = m;
        this.appDataPath = p1;
        this.modelDirName = p2;
        this.mtype = mt;
        this.msubtype = mts;
        if (msubtype == 2)
        {
            mtype = 1;
            msubtype = 0;
        }
        if (this.mctx.modelTransCapab > 0)
            mtype = 2;
        go = g;
    }

    GameObject go;
    AudioSource[] asr;
    float mode;
    int[] playTypes;

    //======= sound load =============
    int NUM_BUFFERS = 6;
    /// <summary>
    /// Default file list; loadSound replaces it with the set for the chosen type, and each entry is
    /// appended to appDataPath plus modelDirName.
    /// </summary>
    string[] baseNames = {
        "/wavdata/blade.wav",
        "/wavdata/heli.wav",
        "/wavdata/idle.wav",
        "/wavdata/flap.wav",
        "/wavdata/crash1.wav",
        "/wavdata/crash2.wav",
    };
    /// <summary>
    /// Slot indices into sres for the heli sounds; they match the heli positions in both the heli
    /// list and the mixed list, so soundCalcHeli works for either.
    /// </summary>
    int heliHoverSound = 1;
    int heliIdleSound = 2;
    int heliFlapSound = 3;
    int heliCrash1Sound = 4;
    int heliCrash2Sound = 5;
    //=============== blade params ================
    float bladeStallDeg = 6;
    float bladeFlexCoef = 1.0f;
    int heliBladeSound = 0;

    bool ready;
    float oldModelTransState;

    public void loadSound()
    {

        // NUM_BUFFERS stays 0 when the type matches no set, which leaves sres null, so Update,
        // muteSound and setNoVolume return at once.
        NUM_BUFFERS = 0;
        if (mtype == 0)
        {
            //HELI
            NUM_BUFFERS = 5;
            asr = new AudioSource[NUM_BUFFERS];
            baseNames = new string[] {
                "/wavdata/blade.wav",
                "/wavdata/heli.wav",
                "/wavdata/idle.wav",
                "/wavdata/flap.wav",
                "/wavdata/crash1.wav" };
            // playTypes runs parallel to baseNames: 1 marks a looping track and 0 a one-shot. Only
            // the first NUM_BUFFERS entries are read.
            playTypes = new int[] { 1, 1, 1, 1, 0, 0 };
        }

        if (mtype == 1 && msubtype == 0)
        {
            //PLANE
            NUM_BUFFERS = 2;
            asr = new AudioSource[NUM_BUFFERS];
            baseNames = new string[] {
                "/wavdata/plane.wav",
                "/wavdata/crash1.wav" };
            playTypes = new int[] { 1, 0 };
        }

        if (mtype == 1 && msubtype == 1)
        {
            //CAR
            NUM_BUFFERS = 2;
            asr = new AudioSource[NUM_BUFFERS];
            baseNames = new string[] {
                "/wavdata/carengine.wav",
                "/wavdata/wheeltump.wav" };
            playTypes = new int[] { 1, 1, 0, 0, 1, 0 };
        }

        if (mtype == 2)
        {
            //MIXED
            NUM_BUFFERS = 13;
            // The mixed list keeps the heli tracks at 0 to 4 and follows each other vehicle's loop
            // with its one-shot: plane at 5, boat at 7, car at 9, drone at 11. These match the
            // start indices Update passes.
            asr = new AudioSource[NUM_BUFFERS];
            baseNames = new string[] {
                "/wavdata/blade.wav",
                "/wavdata/heli.wav",
                "/wavdata/idle.wav",
                "/wavdata/flap.wav",
                "/wavdata/crash1.wav",
                "/wavdata/plane.wav",
                "/wavdata/plane1.wav",
                "/wavdata/boat.wav",
                "/wavdata/boat1.wav",
                "/wavdata/car.wav",
                "/wavdata/car1.wav",
                "/wavdata/drone.wav",
                "/wavdata/drone1.wav"
            };
            playTypes = new int[] { 1, 1, 1, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0 };
        }
        ready = false;
        if (NUM_BUFFERS > 0)
        {
            sres = new SoundResource[NUM_BUFFERS];
            for (int i = 0; i < NUM_BUFFERS; i++)
            {
                sres[i] = new SoundResource();
                // init attaches or creates the AudioSource, and loadSound only starts a file
                // request in mode 0, so readiness is settled later by polling in Update.
                sres[i].init(mode, appDataPath + modelDirName + baseNames[i], playTypes[i], go, i);
                sres[i].loadSound();
            }
        }

    }


    public void muteSound(bool m)
    {
        if (sres == null) return;
        for (int i = 0; i < NUM_BUFFERS; i++)
        {
            sres[i].muteSound(m);
        }
    }

    /// <summary>
    /// Uses zero gain rather than mute, so the next sound routine can bring a slot back by setting
    /// its gain alone.
    /// </summary>
    public void setNoVolume()
    {
        if (sres == null) return;
        for (int i = 0; i < NUM_BUFFERS; i++)
        {
            sres[i].setPitchAndGain(1.0f, 0.0f);
        }
    }

    float mtype;
    float msubtype;
    int ready0 = 0;
    public void Update(float fdt)
    {
        if (sres == null) return;
        // isReady advances each resource's load state machine, so it must be polled every frame
        // until all resources report ready in the same pass; after that, polling stops.
        if (!ready) 
        {
            ready = true;
            for (int i = 0; i < NUM_BUFFERS; i++)
            {
                if (!sres[i].isReady()) ready = false;
            }
        }
        // A change of transform state silences every slot so the previous vehicle's loop does not
        // keep playing. This runs even before loading has finished.
        if (oldModelTransState != mctx.modelTransState)
        {
            oldModelTransState = mctx.modelTransState;
            setNoVolume();
        }
        if (!ready)
        {
            return;
        }

        if (mtype == 0)
        {
            soundCalcHeli(fdt);
        }

        if (mtype == 1 && msubtype == 0)
        {
            soundCalcPlane(0);
        }

        if (mtype == 1 && msubtype == 1)
        {
            soundCalcCar(0);
        }

        if (mtype == 2)
        {
            // Only these exact flag values pick a routine; any other modelTransState leaves every
            // slot at the gain it already had.
            if (mctx.modelTransState == 1)
            {
                soundCalcHeli(fdt);
            }
            if (mctx.modelTransState == 2)
            {
                soundCalcPlane(5);
            }
            if (mctx.modelTransState == 4)
            {
                soundCalcBoat(7);
            }
            if (mctx.modelTransState == 8)
            {
                soundCalcCar(9);
            }
            if (mctx.modelTransState == 16)
            {
                soundCalcDrone(11);
            }
        }
    }

    void soundCalcHeli(float fdt)
    {
        // avel becomes the rotation over this frame; angA below divides avel.y by fdt again, so it
        // recovers the yaw rate.
        Vector3 avel = mctx.body.angularVelocity;
        avel = avel * fdt;
        // Every loop is silenced first so that only the ones set further down are heard this
        // frame.
        sres[this.heliHoverSound].setPitchAndGain(1.0f, 0.0f);
        sres[this.heliBladeSound].setPitchAndGain(1.0f, 0.0f);
        sres[this.heliFlapSound].setPitchAndGain(1.0f, 0.0f);
        sres[this.heliIdleSound].setPitchAndGain(1.0f, 0.0f);
        float pws = 0;

        float idleVel = 3;
        float bladeRot = Mathf.Abs(mctx.relativePropPitchDegree);
        // Lift load on the rotor, capped at 0.15: a pitch of 5 degrees gives 0.08, and 12 degrees
        // gives 0.192, which is capped.
        float dLift = bladeRot * 0.016f;
        if (dLift > 0.15f)
        {
            dLift = 0.15f;
        }
        if (dLift < -0.15)
        {
            dLift = -0.15f;
        }
        float eRPM = Mathf.Abs(mctx.rpm);
        float sPWS = eRPM - dLift;

        float angV = 0;
        float angA = 0;
        angV = fdt;
        // Guards against dividing by a zero or tiny frame time.
        if (angV == 0)
        {
            angV = 1;
        }
        if (angV < 0.00001f)
        {
            angV = 0.00001f;
        }
        angA = avel.y / angV;

        float dAcc = angA * 0.015f;
        if (dAcc > 0.1f)
        {
            dAcc = 0.1f;
        }
        if (dAcc < -0.1f)
        {
            dAcc = -0.1f;
        }
        // Example: rpm 1, pitch 5 degrees and a yaw rate of 2 rad/s give dAcc 0.03 and sPWS = 1 −
        // 0.08 − 0.03 = 0.89. The floor keeps the pitch positive.
        sPWS = sPWS - dAcc;
        if (sPWS < 0.01f)
        {
            sPWS = 0.01f;
        }

        // With throttle hold on, the idle loop plays at half gain, and the blade loop joins only
        // once sPWS reaches 0.3, pitched at 0.9 times sPWS.
        if (mctx.ctx.throttleHold == 1)
        {
            if (sPWS < 0.3f)
            {
                sres[this.heliBladeSound].setPitchAndGain(1.0f, 0.0f);
            }
            else
            {
                sres[this.heliBladeSound].setPitchAndGain(sPWS * 0.9f, 0.6f);
            }
            sres[this.heliHoverSound].setPitchAndGain(1, 0.0f);
            sres[this.heliIdleSound].setPitchAndGain(1.0f, 0.5f);
        }
        else
        {
            // Near-stopped rotor: only the idle loop plays, pitched at 0.95 + sPWS, and it is
            // silent when planeType is 1.
            if (sPWS < 0.1f)
            {
                sres[this.heliHoverSound].setPitchAndGain(1, 0.0f);
                sres[this.heliBladeSound].setPitchAndGain(1.0f, 0.0f);
                sres[this.heliFlapSound].setPitchAndGain(1, 0.0f);
                sres[this.heliIdleSound].setPitchAndGain(0.95f + sPWS, 0.5f);
                if (mctx.planeType == 1)
                {
                    sres[this.heliIdleSound].setPitchAndGain(1.0f, 0);
                }
            }
            else
            {
                float heliVol = 0.9f * sPWS + dLift;
                if (heliVol > 1.0f) heliVol = 1.0f;
                if (heliVol < 0.1f)
                {
                    heliVol = 0.2f;
                }

                // Normal flight: the hover loop plays at full gain and the blade loop at 0.4, both
                // pitched by sPWS.
                sres[this.heliHoverSound].setPitchAndGain(sPWS, 1.0f);
                sres[this.heliBladeSound].setPitchAndGain(sPWS, 0.4f);
                sres[this.heliIdleSound].setPitchAndGain(1.0f, 0.0f);
                sres[this.heliFlapSound].setPitchAndGain(1.0f, 0.0f);

                if (sPWS > 0.3)
                {
                    if (Mathf.Abs(mctx.relativePropPitchDegree) > bladeStallDeg)
                    {
                        if (Mathf.Abs(avel.x) >= 0.002 * bladeFlexCoef ||
                            Mathf.Abs(avel.z) >= 0.002 * bladeFlexCoef)
                        {
                            // Flap gain grows with pitch beyond bladeStallDeg: 9 degrees gives (9
                            // − 6)/6 = 0.5, and 12 degrees or more gives 1. It also needs a
                            // per-frame roll or pitch rotation of at least 0.002 times
                            // bladeFlexCoef.
                            float pw = (Mathf.Abs(mctx.relativePropPitchDegree) - bladeStallDeg) / bladeStallDeg;
                            if (pw > 1.0f) pw = 1.0f;
                            sres[this.heliFlapSound].setPitchAndGain(1.0f, pw);
                        }
                    }
                }

                if (sPWS > 0.1f)
                {
                    // Beyond 1.2 times bladeStallDeg (7.2 degrees by default), the blade loop gain
                    // drops to 0.4 times pws, so 9 degrees gives 0.2.
                    if ((Mathf.Abs(mctx.relativePropPitchDegree) > bladeStallDeg * 1.2f))
                    {
                        if (Mathf.Abs(avel.x) > 0.002 * bladeFlexCoef ||
                            Mathf.Abs(avel.z) > 0.002 * bladeFlexCoef)
                        {
                            pws = (Mathf.Abs(mctx.relativePropPitchDegree) - bladeStallDeg) / bladeStallDeg;
                            if (pws > 1.0f) pws = 1.0f;
                            sres[this.heliBladeSound].setPitchAndGain(1.0f, pws * 0.4f);
                        }
                    }
                }

            }
            // modelCrash 4 leaves only the hover loop, pitched by |rpm| held within 0.001 to 2.
            // This is checked only when throttle hold is off.
            if (mctx.modelCrash == 4)
            {
                sPWS = Mathf.Abs(mctx.rpm);
                if (sPWS < 0.001f)
                {
                    sPWS = 0.001f;
                }
                if (sPWS > 2)
                {
                    sPWS = 2;
                }
                sres[this.heliHoverSound].setPitchAndGain(sPWS, 1.0f);
                sres[this.heliBladeSound].setPitchAndGain(1.0f, 0.0f);
                sres[this.heliFlapSound].setPitchAndGain(1.0f, 0.0f);
                sres[this.heliIdleSound].setPitchAndGain(1.0f, 0.0f);
            }
        }
        // modelCrash 3 silences all loops, whichever branch ran above.
        if (mctx.modelCrash == 3)
        {
            sres[this.heliHoverSound].setPitchAndGain(1.0f, 0.0f);
            sres[this.heliBladeSound].setPitchAndGain(1.0f, 0.0f);
            sres[this.heliFlapSound].setPitchAndGain(1.0f, 0.0f);
            sres[this.heliIdleSound].setPitchAndGain(1.0f, 0.0f);
        }

        // playSource starts a track only on its first successful call, so later calls just leave
        // the gains set above in effect on the running loops.
        sres[this.heliBladeSound].playSource();
        sres[this.heliHoverSound].playSource();
        sres[this.heliIdleSound].playSource();
        sres[this.heliFlapSound].playSource();

        // The crash is handled after the loops, so on the frame modelCrash is 2 the loops still
        // sound. Setting it to 3 makes the one-shot play once and silences the loops from the next
        // frame on.
        if (mctx.modelCrash == 2)
        {
            mctx.modelCrash = 3;
            sres[this.heliCrash1Sound].setPitchAndGain(1.0f, 1.0f);
            sres[this.heliCrash1Sound].playSource();
        }
    }

    /// <summary>
    /// With rpm held within 0 to 1, pitch is 0.5 + 1.5 times rpm, and gain is 0.2 plus whatever rpm
    /// exceeds 0.2. So rpm 0.6 gives pitch 1.4 and gain 0.6, and rpm 0 gives pitch 0.5 and gain
    /// 0.2. The slot after startInd holds the one-shot crash track.
    /// </summary>
    private void soundCalcPlane(int startInd)
    {
        float svel = mctx.rpm;
        if (svel < 0)
        {
            svel = 0;
        }
        if (svel > 1)
            svel = 1;
        float idleVel = 0.2f;
        float svel1 = svel - idleVel;
        if (svel1 < 0)
        {
            svel1 = 0;
        }
        svel = svel * 1.5f;
        float velOut1 = svel;
        sres[startInd + 0].setPitchAndGain(0.5f + svel, idleVel + svel1);
        // Below 0.05 (rpm under about 0.033), the loop goes silent for subtype 1 or planeType 1.
        if (svel < 0.05f)
        {
            if (msubtype == 1)
            {
                sres[startInd + 0].setPitchAndGain(0.5f + svel, 0.0f);
            }
            if (mctx.planeType == 1)
            {
                sres[startInd + 0].setPitchAndGain(1.0f, 0);
            }
        }
        if (mctx.modelCrash == 3)
        {
            sres[startInd + 0].setPitchAndGain(1.0f, 0.0f);
        }

        sres[startInd + 0].playSource();

        if (mctx.modelCrash == 2)
        {
            mctx.modelCrash = 3;
            sres[startInd + 1].setPitchAndGain(1.0f, 1.0f);
            sres[startInd + 1].playSource();
        }

    }

    /// <summary>
    /// Same throttle-to-sound mapping as soundCalcPlane, applied to the drone slots of the mixed
    /// set.
    /// </summary>
    private void soundCalcDrone(int startInd)
    {
        float svel = mctx.rpm;
        if (svel < 0)
        {
            svel = 0;
        }
        if (svel > 1)
            svel = 1;
        float idleVel = 0.2f;
        float svel1 = svel - idleVel;
        if (svel1 < 0)
        {
            svel1 = 0;
        }
        svel = svel * 1.5f;
        float velOut1 = svel;
        sres[startInd + 0].setPitchAndGain(0.5f + svel, idleVel + svel1);
        if (svel < 0.05f)
        {
            if (msubtype == 1)
            {
                sres[startInd + 0].setPitchAndGain(0.5f + svel, 0.0f);
            }
            if (mctx.planeType == 1)
            {
                sres[startInd + 0].setPitchAndGain(1.0f, 0);
            }
        }
        if (mctx.modelCrash == 3)
        {
            sres[startInd + 0].setPitchAndGain(1.0f, 0.0f);
        }

        sres[startInd + 0].playSource();

        if (mctx.modelCrash == 2)
        {
            mctx.modelCrash = 3;
            sres[startInd + 1].setPitchAndGain(1.0f, 1.0f);
            sres[startInd + 1].playSource();
        }
    }

    /// <summary>
    /// Pitch follows unclamped rpm as 1.2 + 1.6 times rpm, while gain is the part of rpm above 0.2.
    /// So rpm 0.5 gives pitch 2.0 and gain 0.3, and rpm 0.2 or less is silent. No crash track is
    /// handled here.
    /// </summary>
    void soundCalcCar(int startInd)
    {

        float svel = mctx.rpm;
        if (svel < 0)
        {
            svel = 0;
        }
        if (svel > 1)
            svel = 1;
        float idleVel = 0.2f;
        float svel1 = svel - idleVel;
        if (svel1 < 0)
        {
            svel1 = 0;
        }
        if (mctx.rpm < 0.1f)
        {
            svel1 = 0;
        }
        float gs = 1.6f;
        float gss = 1.2f;
        sres[startInd + 0].setPitchAndGain(gss + mctx.rpm * gs, svel1);
        sres[startInd + 0].playSource();
    }

    void soundCalcBoat(int startInd)
    {

        float svel = mctx.rpm;
        if (svel < 0)
        {
            svel = 0;
        }
        if (svel > 1)
            svel = 1;
        float idleVel = 0.2f;
        float svel1 = svel - idleVel;
        if (svel1 < 0)
        {
            svel1 = 0;
        }
        if (mctx.rpm < 0.01f)
        {
            svel1 = 0;
        }
        float gs = 1.6f;
        float gss = 1.2f;
        // Boat pitch adds an extra rpm term scaled by 1 − propWaterCoef: rpm 0.5 with
        // propWaterCoef 0.25 gives 1.2 + 0.8 + 0.6 = 2.6, at gain 0.3.
        sres[startInd + 0].setPitchAndGain(gss + mctx.rpm * gs + mctx.rpm * (1 - mctx.propWaterCoef) * gs, svel1);
        sres[startInd + 0].playSource();
    }
}
