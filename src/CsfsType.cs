/*
 * Simulates a motor that drives up to four geared driveshafts, built on a base part that reads its
 * settings from a ParamsRecord and finds the part that feeds it control input. Start loads gear
 * ratios, one-way flags, inertia and a power curve, and each FixedUpdate reads the throttle
 * channel from the controlling part. FixedUpdate turns throttle and the power curve into torque,
 * subtracts the load torques and inertias that shafts last reported through the four-argument
 * getDrifeshaftRPM, and integrates the motor's angular velocity. Shafts read back RPM and
 * reflected torque through getDrifeshaftRPM and getTorque, so all of these calls share the
 * per-shaft arrays.
 */
using System;
using UnityEngine;

public class SimMotor: SimPart, GearBoxInterface
{
    /// <summary>
    /// Number of driveshaft slots; every per-shaft array is sized by it, and shaft ids 1 to 4 map
    /// to indexes 0 to 3.
    /// </summary>
    static int shaftN = 4;
    private string breakPartName = string.Empty;
    private ControlDataInterface controllingPartThrot;
    private float cutoffTrim = 0.08f;
    private float[] gearRatio = new float[shaftN];
    /// <summary>
    /// A shaft whose entry is exactly 1 is treated as one-way: it can freewheel faster than the
    /// motor and never drives it backwards.
    /// </summary>
    private float[] oneWayBB = new float[shaftN];
    private float engineBrakingCoef = 1f;
    private float inputThrotChanel = 1;
    private string inputThrotName = "none";
    private string inputThrotType = "none";
    private float maxRPM = 7000f;
    private float motorRotatingMass = 0.1f;
    private float motorRotatingMassDiam = 1f;
    private float timeWorking = 0f;
    /// <summary>
    /// Power samples spread evenly from 0 to maxRPM1 internal RPM; with six points they sit 400 RPM
    /// apart at the default maxRPM1 of 2000.
    /// </summary>
    private float[] powerCurveWatts = new float[] { 0f, 90, 120, 150, 150, 140 };
    private float startDelay = 1f;
    private float throtControl = 0f;
    private float currentRPM = 0f;
    private float currentMaxPowerWatts = 0f;
    private float currentPowerWatts = 0f;
    private float currentTorque = 0f;
    private float maxPowerWatts = 0f;
    private float motorMI = 0.0f;
    private float[] appliedT = new float[shaftN];
    private float[] rotMI = new float[shaftN];
    private float[] shaftRPM = new float[shaftN];
    private float totalAppliedTorque = 0f;
    private float totalRotMI = 0f;
    private float currentVelocity = 0f;
    private float currentEnergy = 0f;
    private float currentRPM1 = 0f;
    private float curThrot = 0f;
    /// <summary>
    /// Index of the reference shaft whose gear ratio torques and inertias are scaled against; it
    /// stays 0 in the code shown.
    /// </summary>
    private int sid1 = 0;
    private float[] oneWayVelocity = new float[shaftN];
    private float[] oneWayRPM = new float[shaftN];
    /// <summary>
    /// Internal RPM scale that the physics and the power curve use; currentRPM is rescaled from it
    /// to maxRPM for callers.
    /// </summary>
    private float maxRPM1 = 2000;


    public SimMotor(string t, string n) : base(t, n)
    {
    }

    public void Start()
    {
        base.Start();
        timeWorking = 0f;
        currentRPM = 0f;
        currentVelocity = 0f;
        currentPowerWatts = 0f;
        throtControl = -1f;
        // Defaults before parameters: ratios {1, 5, 1, 1} and only shaft 1 one-way.
        for (int i = 0; i < gearRatio.Length; i++)
        {
            gearRatio[i] = 1f;
            if (i == 1) gearRatio[i] = 5f;
        }
        for (int i = 0; i < oneWayBB.Length; i++)
        {
            oneWayBB[i] = 0f;
            if (i == 0) oneWayBB[i] = 1f;
        }
        for (int i = 0; i < oneWayVelocity.Length; i++)
        {
            oneWayVelocity[i] = 0f;
        }
        for (int i = 0; i < oneWayRPM.Length; i++)
        {
            oneWayRPM[i] = 0f;
        }
        for (int i = 0; i < shaftRPM.Length; i++)
        {
            shaftRPM[i] = 0f;
        }

        transformType = pr.getParamNum(transformType, "transformType");
        breakPartName = pr.getParamVal(breakPartName, "breakPartName");
        cutoffTrim = pr.getParamNum(cutoffTrim, "cutoffTrim");
        debug = pr.getParamNum(debug, "debug");
        gearRatio[0] = pr.getParamNum(gearRatio[0], "driveshaft1GearRatio");
        gearRatio[1] = pr.getParamNum(gearRatio[1], "driveshaft2GearRatio");
        gearRatio[2] = pr.getParamNum(gearRatio[2], "driveshaft3GearRatio");
        gearRatio[3] = pr.getParamNum(gearRatio[3], "driveshaft4GearRatio");
        oneWayBB[0] = pr.getParamNum(oneWayBB[0], "driveshaft1OneWayBB");
        oneWayBB[1] = pr.getParamNum(oneWayBB[1], "driveshaft2OneWayBB");
        oneWayBB[2] = pr.getParamNum(oneWayBB[2], "driveshaft3OneWayBB");
        oneWayBB[3] = pr.getParamNum(oneWayBB[3], "driveshaft4OneWayBB");
        engineBrakingCoef = pr.getParamNum(engineBrakingCoef, "engineBrakingCoef");
        inputThrotChanel = pr.getParamNum(inputThrotChanel, "inputThrotChanel");
        inputThrotName = pr.getParamVal(inputThrotName, "inputThrotName");
        inputThrotType = pr.getParamVal(inputThrotType, "inputThrotType");
        maxRPM = pr.getParamNum(maxRPM, "maxRPM");
        motorRotatingMass = pr.getParamNum(motorRotatingMass, "motorRotatingMass");
        motorRotatingMassDiam = pr.getParamNum(motorRotatingMassDiam, "motorRotatingMassDiam");
        // With the default 0.1 mass and 1 diameter: radius 0.0127 m and 0.045359 kg give 0.5 *
        // 0.045359 * 0.00016129, about 3.66e-6 kg·m².
        motorMI = computeMI(0.5f, motorRotatingMass, motorRotatingMassDiam);
        // Keeps the built-in curve when the record holds no powerCurveWatts entries.
        powerCurveWatts = readArray(pr, "powerCurveWatts") ?? powerCurveWatts;
        inputName = inputThrotName;
        inputType = inputThrotType;
    }

    public string getBreakPartName()
    {

        return breakPartName;

    }

    public float getThrotPos()
    {

        return curThrot;

    }

    private float getTransEngineCoef()
    {
        // Per-vehicle scale applied to the reported RPM; boat engines also take 30% of the car
        // coefficient, and unknown types use 1.
        if (transformType == ModelControl.TRANSFORM_HELI_ENG) return mctx.transHeliEngine;
        if (transformType == ModelControl.TRANSFORM_PLANE_ENG) return mctx.transPlaneEngine;
        if (transformType == ModelControl.TRANSFORM_BOAT_ENG) return mctx.transBoatEngine + 0.3f * mctx.transCarEngine;
        if (transformType == ModelControl.TRANSFORM_CAR_ENG) return mctx.transCarEngine;
        if (transformType == ModelControl.TRANSFORM_DRONE_ENG) return mctx.transDroneEngine;
        return 1f;
    }

    public void FixedUpdate(float fdt)
    {
        timeWorking += fdt;
        if (timeWorking > startDelay)
        {
            timeWorking = 1f;
        }

        if (controllingPart != null) throtControl = controllingPart.getControlData(inputThrotChanel);

        if (throtControl < -1f) throtControl = -1f;
        if (throtControl > 1f) throtControl = 1f;

        // Captured before the idle trim, so getThrotPos reports the raw 0..1 stick position.
        curThrot = (throtControl + 1f) / 2f;

        if (throtControl < -1f + cutoffTrim) throtControl = -1f + cutoffTrim;
        if (throtControl < -1f) throtControl = -1f;
        if (throtControl > 1f) throtControl = 1f;

        if (currentRPM1 < 1f) currentRPM1 = 1f;
        // Example: 1000 RPM of 2000 gives 0.5, mapped to 0 and back to index 2.5, so 120 + (150 -
        // 120) * 0.5 = 135 W.
        currentMaxPowerWatts = getCurveValue1NL(currentRPM1 / maxRPM1, powerCurveWatts);

        currentPowerWatts = currentMaxPowerWatts * (throtControl + 1f) * 0.5f;

        // Ratio of RPM fraction to throttle fraction; power fades from full to zero as it rises
        // from 0.95 to 1.05, e.g. half throttle at 1000 of 2000 RPM gives t = 1 and half power.
        float t = Math.Abs(currentRPM1) / maxRPM1 / ((throtControl + 1f) * 0.5f);
        t = 1f - getPropValue(t, 0.95f, 1.05f);
        currentPowerWatts = currentPowerWatts*t;

        if (debug == 2f) Debug.Log("currentMaxPowerWatts=" + currentMaxPowerWatts + " currentPowerWatts=" + currentPowerWatts + " t="+t+" throt="+(throtControl + 1f) * 0.5f+
            " rpm="+currentRPM1);

        totalAppliedTorque = 0f;
        totalRotMI = 0f;
        for (int i = 0; i < appliedT.Length; i++)
        {
            totalAppliedTorque += appliedT[i];
            totalRotMI += rotMI[i];
        }
        if (totalRotMI > 0f) totalRotMI += motorMI;

        // Watts to horsepower, then horsepower * 5252 / RPM gives torque in lb-ft.
        currentTorque = (currentPowerWatts / 746f) * 5252f / Math.Abs(currentRPM1);
        if (debug == 2f) Debug.Log("1currentTorque=" + currentTorque + " currentRPM1=" + currentRPM1 + " totalRotMI="+totalRotMI);

        // When no power is delivered, for example above the governed speed, the motor drags with
        // torque proportional to the curve's available power.
        if (currentTorque == 0f && currentRPM1 >= 1f) currentTorque = -(engineBrakingCoef * (currentMaxPowerWatts / 746f) * 5252f / currentRPM1);//engine braking

        // Angular acceleration from net torque over total inertia, with drive torque scaled from
        // the internal RPM range and through the reference shaft's ratio.
        float acc = (currentTorque * (maxRPM1 / maxRPM) / gearRatio[sid1] - totalAppliedTorque) / totalRotMI;

        if (debug == 2f) Debug.Log("acc=" + acc);
        if (totalRotMI == 0f) acc = 0f;
        // NaN is the only value not equal to itself.
        if (acc != acc) acc = 0f;
        if (acc == Mathf.Infinity || acc == Mathf.NegativeInfinity) acc = 0f;
        float maxAcc = 1000f;
        if (acc > maxAcc) acc = maxAcc;
        if (acc < -maxAcc) acc = -maxAcc;

        currentVelocity += acc * fdt;
        // The motor never turns backwards.
        if (currentVelocity < 0) currentVelocity = 0f;

        currentEnergy = 0.5f * totalRotMI * currentVelocity * currentVelocity;//J

        // Converts rad/s to RPM (60 / 2π = 30 / π).
        currentRPM1 = 30f * currentVelocity / Mathf.PI;
        // Example: 1000 internal RPM with maxRPM 7000 and maxRPM1 2000 reports 3500 RPM.
        currentRPM = currentRPM1 * maxRPM / maxRPM1;

        if (debug == 2f) Debug.Log("SimMotor: updCtrls: thr=" + throtControl + " pwr=" + this.currentPowerWatts + " MI=" + this.totalRotMI + " tq=" + this.currentTorque + " p tq=" + totalAppliedTorque +
            " rpm=" + currentRPM + " pwr=" + (totalAppliedTorque * currentRPM * 745/5252f)+ " f pwr=" + ((currentTorque-totalAppliedTorque) * currentRPM * 745 / 5252f) + 
            " eng J="+currentEnergy+" r="+currentRPM/maxRPM);


        currentRPM = checkInf(currentRPM);
        currentRPM = currentRPM * timeWorking;
        currentRPM = getTransEngineCoef() * currentRPM;

    }

    /// <summary>
    /// Probes indexes 0..99 until the first P_ERR, then copies that many values; null when index 0
    /// is missing, or when all 100 are present.
    /// </summary>
    private float[] readArray(ParamsRecord pr, string s)
    {
        for (int i = 0; i < 100; i++)
        {
            float v = pr.getParamNum(s, i);
            if (v == ParamsRecord.P_ERR)
            {
                if (i == 0) return null;
                float[] ret = new float[i];
                for (int ii = 0; ii < i; ii++)
                {
                    ret[ii] = pr.getParamNum(s, ii);
                }
                return ret;
            }
        }

        return null;
    }

    public float getNumberOfDriveshafts()
    {
        return 1f;
    }

    /// <summary>
    /// Returns the load torque the shaft last reported, scaled back from the reference ratio to the
    /// shaft's own ratio.
    /// </summary>
    public float getTorque(float shaftIdNumber)
    {
        int iids = (int)(shaftIdNumber - 1f);
        if (iids < 0) return 0f;
        if (iids >= shaftN) return 0f;
        // A one-way shaft passes no torque when the throttle fraction is below 10%.
        if (oneWayBB[iids] == 1f && (throtControl+1f)*0.5f<0.1f) return 0f;

        return appliedT[iids]*gearRatio[sid1]/gearRatio[iids];
    }

    public float getDrifeshaftRPM(float shaftIdNumber, float rMI, float appliedTorque, float fdt)
    {
        int iids = (int)(shaftIdNumber - 1f);
        if (iids < 0) return 0f;
        if (iids >= shaftN) return 0f;
        // Reflects load onto the reference shaft: with ratio 5 on shaft 2 and 1 on the reference,
        // 2 units of torque become 10.
        appliedT[iids] = appliedTorque*gearRatio[iids]/gearRatio[sid1];
        // Negative torque on a one-way shaft adds no load to the motor.
        if (oneWayBB[iids] == 1f && appliedTorque < 0f) appliedT[iids] = 0f;
        rotMI[iids] = rMI*gearRatio[iids] / gearRatio[sid1];

        shaftRPM[iids] = currentRPM*gearRatio[iids];
        // Freewheel model: while the shaft turns faster than the motor-driven speed it slows under
        // its own load torque and inertia; the shaft reports whichever speed is higher.
        if (oneWayBB[iids] == 1f)
        {
            if (appliedTorque >= 0f)
            {
                // The motor catches up with the freewheeling shaft, so its speed is resynchronised
                // to the motor.
                if (oneWayRPM[iids] < shaftRPM[iids])
                {
                    oneWayRPM[iids] = shaftRPM[iids];
                    oneWayVelocity[iids] = oneWayRPM[iids] * Mathf.PI / 30f;
                }
                else
                {
                    float acc = -appliedTorque / rMI;
                    oneWayVelocity[iids] += acc * fdt;
                    oneWayRPM[iids] = 30f * oneWayVelocity[iids] / Mathf.PI;
                }
            }
            else
            {
                float acc = -appliedTorque / rMI;

                oneWayVelocity[iids] += acc * fdt;
                oneWayRPM[iids] = 30f * oneWayVelocity[iids] / Mathf.PI;
            }
            if (oneWayRPM[iids] > shaftRPM[iids]) shaftRPM[iids] = oneWayRPM[iids];

        }
        if (debug==1f) Debug.Log(name + " shaft=" + shaftIdNumber + " rpm=" + shaftRPM[iids] + " ow rpm="+oneWayRPM[iids]+" tq="+appliedTorque+" pwr="+(appliedTorque*shaftRPM[iids]*746f/5252f)+" g/r="+gearRatio[iids]);

        return shaftRPM[iids];
    }

    /// <summary>
    /// Read-only variant: recomputes the geared RPM without updating loads or freewheel state.
    /// </summary>
    public float getDrifeshaftRPM(float shaftIdNumber)
    {
        int iids = (int)(shaftIdNumber - 1f);
        if (iids < 0) return 0f;
        if (iids >= shaftN) return 0f;

        shaftRPM[iids] = currentRPM*gearRatio[iids];
        return shaftRPM[iids];
    }

    /// <summary>
    /// Position of f between min and max, clamped to 0..1.
    /// </summary>
    private float getPropValue(float f, float min, float max)
    {
        if (min > max) min = max;
        if (f > max) f = max;
        if (f < min) f = min;
        return (f - min) / (max - min);
    }

    /// <summary>
    /// Inertia k * m * r² for a diameter in inches and a mass in pounds, converted to metres and
    /// kilograms; k = 0.5 is a solid disc.
    /// </summary>
    private static float computeMI(float k, float mass, float diam)
    {
        float rm = diam * 0.0254f / 2f;
        float MI = k * mass * 0.45359f * rm * rm;
        return MI;
    }

    /// <summary>
    /// NaN becomes 0 and infinities become ±1000.
    /// </summary>
    public static float checkInf(float u)
    {
        float v = u;
        if (v != v) v = 0f;//nan
        if (v == Mathf.Infinity) v = 1000f;
        if (v == Mathf.NegativeInfinity) v = -1000f;

        return v;
    }

    private float getMax(float[] f)
    {
        // Starting sentinel, returned as-is for an empty array.
        float max = -10000000f;
        for (int i = 0; i < f.Length; i++)
        {
            if (max < f[i]) max = f[i];
        }

        return max;
    }

    /// <summary>
    /// Maps a 0..1 input onto the -1..1 range that getCurveValue2NL expects.
    /// </summary>
    private float getCurveValue1NL(float in1, float[] curve)
    {
        return getCurveValue2NL(2f * in1 - 1f, curve);
    }
    private float getCurveValue1(float in1, float[] curve)
    {
        return getCurveValue2(2f * in1 - 1f, curve);
    }
    /// <summary>
    /// Same lookup as getCurveValue2NL, with the output also clamped to -1..1.
    /// </summary>
    private float getCurveValue2(float in1, float[] curve)
    {
        in1 = getCurveValue2NL(in1, curve);
        if (in1 > 1f) in1 = 1f;
        if (in1 < -1f) in1 = -1f;

        return in1;
    }

    /// <summary>
    /// Piecewise-linear lookup of a clamped -1..1 input over evenly spaced samples; null or empty
    /// curves return the input, and a single sample is a constant.
    /// </summary>
    private float getCurveValue2NL(float in1, float[] curve)
    {
        if (in1 > 1f) in1 = 1f;
        if (in1 < -1f) in1 = -1f;
        if (curve == null) return in1;

        int n = curve.Length;
        if (n == 0) return in1;
        if (n == 1)
        {
            in1 = curve[0];
        }
        else
        {
            // Example with six samples: an input of -0.2 gives 0.4 * 5 = 2, exactly curve[2].
            float ff = ((in1 + 1) / 2) * (n - 1);

            int ffi = (int)Math.Floor(ff);
            // At an input of 1 the floor lands on the last index, which has no next sample to
            // blend with.
            if (ffi == (n - 1))
            {
                in1 = curve[n - 1];
            }
            else
            {
                in1 = curve[ffi] + (curve[ffi + 1] - curve[ffi]) * (ff - ffi);
            }
        }

        return in1;
    }
}

/// <summary>
/// Base for simulated parts: holds name, type, parameters and model context, and links to the part
/// that supplies its control data.
/// </summary>
public class SimPart : ControlDataInterface
{
    private string name_ = string.Empty;
    private string type_ = string.Empty;


    private ParamsRecord pr_;
    private ModelControl mctx_;
    private float debug_;
    private string inputName_ = string.Empty;
    private string inputType_ = string.Empty;
    private SimPart controllingPart_;
    /// <summary>
    /// Matched against ModelControl.TRANSFORM_* values by subclasses.
    /// </summary>
    public float transformType;

    public SimPart()
    {
        name_ = "generic_name";
        type_ = "generic_type";
    }

    public SimPart(string t, string n)
    {
        name_ = n;
        type_ = t;
    }


    public string name
    {
        get { return name_; }
        set { name_ = value; }
    }

    public string type
    {
        get { return type_; }
        set { type_ = value; }
    }

    public ParamsRecord pr
    {
        get { return pr_; }
        set { pr_ = value; }
    }

    public ModelControl mctx
    {
        get { return mctx_; }
        set { mctx_ = value; }
    }

    public float debug
    {
        get { return debug_; }
        set { debug_ = value; }
    }

    public string inputName
    {
        get { return inputName_; }
        set { inputName_ = value; }
    }

    public string inputType
    {
        get { return inputType_; }
        set { inputType_ = value; }
    }

    public SimPart controllingPart
    {
        get { return controllingPart_; }
        set { controllingPart_ = value; }
    }

    public virtual float getNumberOfChannels()
    {
        return 0f;
    }

    /// <summary>
    /// Base parts supply no channels; subclasses that feed controls override these.
    /// </summary>
    public virtual float getControlData(float channel)
    {
        return 0f;
    }

    /// <summary>
    /// Links to the first part whose name and type equal the input names set in Start, so it must
    /// run after Start to use them; a match that is not a SimPart makes the cast throw.
    /// </summary>
    public virtual void findControllingPart(ControlDataInterface[] parts)
    {
        if (debug == 1f) Debug.Log("SimPart: findControllingPart:  name=" + name + " inputName,Type=" + inputName_ + " " + inputType_);

        if (parts == null) return;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].name == inputName_ && parts[i].type == inputType_)
            {
                controllingPart_ = (SimPart)(parts[i]);
                if (debug == 1f) Debug.Log("SimPart: findControllingPart: FOUND! name=" + name + " " + type + " cpart name,type=" + parts[i].name + " " + parts[i].type);
                break;
            }
            else
            {
                if (debug == 1f) Debug.Log("conrtrolling Part looked for for " + name + " in " + parts[i].name + " " + parts[i].type);
            }
        }
    }
    public virtual void Awake()
    {

    }

    /// <summary>
    /// pr must be assigned before Start, and the current values serve as defaults when a key is
    /// absent.
    /// </summary>
    public virtual void Start()
    {
        inputName_ = pr.getParamVal(inputName_, "inputName");
        inputType_ = pr.getParamVal(inputType_, "inputType");
        debug = pr.getParamNum(debug, "debug");
    }

    public virtual void Update(float dt)
    {

    }
    public virtual void FixedUpdate(float fdt)
    {

    }

    public virtual void Close()
    {

    }



}
