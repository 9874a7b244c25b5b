/*
 * Turns the pilot's five stick channels into processed control values for a simulated helicopter
 * or plane, and serves them back through getControlData. Each physics step FixedUpdate picks
 * HeliController or PlaneController by controlType. That path copies the raw sticks into the *Tmp1
 * working values and mixes in PID-based leveling, drift, hover and height corrections. It then
 * passes each axis through an AxisGyro and blends the result into aCtl, eCtl, rCtl, tCtl and pCtl.
 * setHeliAP or setPlaneAP chooses the controller and its coefficients, and getControlData must run
 * after a step to see fresh values.
 */
using System;
using UnityEngine;

// SimReceiver Remote Control Virtual Part

public class SimReceiver : SimPart
{
    // Output Remote Control Data
    float controlDataA;
    /// <summary>
    /// Raw stick values copied from controllingPart at the start of each step, before any assist is
    /// applied.
    /// </summary>
    float controlDataE;
    float controlDataT;
    float controlDataP;
    float controlDataR;

    // Gyro Control Values
    float AenableControlMix;
    /// <summary>
    /// Mix flags handed unchanged to gyroX.updateGyroAxis for the aileron axis.
    /// </summary>
    float AenableHeadingHoldMix;
    float AreverseDirection;

    float EenableControlMix;
    float EenableHeadingHoldMix;
    float EreverseDirection;

    float RenableControlMix;
    float RenableHeadingHoldMix;
    float RreverseDirection;

    // Heli Auto Control Settings and Variables
    float HELI_CONTROL = 0f;
    float controlType = 0;
    /// <summary>
    /// 0 makes both controllers return before processing and makes getControlData pass channels
    /// through unchanged; 1 enables the processed outputs.
    /// </summary>
    float controlMode;
    float autoHeightControl;
    float autoTurnControl;
    float autoDriftCoef;
    float autoHover = 0;
    float autoHoverCoef;
    float autoAileronCoef;
    float autoElevatorControl = 0;
    float autoElevatorCoef;
    float cyclicGyroCoef;
    float autoStabInverted;
    float spdSave = 0;
    float spdSave1 = 0;
    float spdOld = 0;

    // Plane Auto Control Settings and Variables
    float PLANE_CONTROL = 1f;
    /// <summary>
    /// Stick deflection at which drift correction fades fully out; 1.1 sits above the full stick
    /// value 1, so even full stick leaves a small share.
    /// </summary>
    float autoDriftCtlZoneCoef = 1.1f;
    float autoLevel = 1;
    float autoLevelCoef = 0.5f;
    float autoAileronControl = 1;
    float propDampingCoef = 1f;

    // General Variables
    PIDController vSpeedPID = new PIDController();
    PIDController vHeightPID = new PIDController();
    PIDController xPID = new PIDController();
    PIDController yPID = new PIDController();
    PIDController zPID = new PIDController();
    PIDController xDriftPID = new PIDController();
    PIDController zDriftPID = new PIDController();
    Vector3 vAng = new Vector3();
    /// <summary>
    /// Converts rotations per second into radians per second for the gyro arguments, e.g. 2
    /// rotations/s becomes about 12.57 rad/s.
    /// </summary>
    float pi2 = 2f * Mathf.PI;
    float cval = 0;
    float flVal = 0;
    float frVal = 0;
    float blVal = 0;
    float brVal = 0;

    /// <summary>
    /// One gyro per body axis, each keeping its own state across steps; X drives aileron, Z
    /// elevator and Y rudder.
    /// </summary>
    AxisGyro gyroX = new AxisGyro("X-Axis");
    AxisGyro gyroY = new AxisGyro("Y-Axis");
    AxisGyro gyroZ = new AxisGyro("Z-Axis");

    /// <summary>
    /// Final per-axis outputs returned by getControlData in control mode 1.
    /// </summary>
    float eCtl = 0;
    float aCtl = 0;
    float tCtl = 0;
    float pCtl = 0;
    float rCtl = 0;

    // Control inputs
    float eTmp1 = 0;
    float aTmp1 = 0;
    float tTmp1 = 0;
    float pTmp1 = 0;
    float rTmp1 = 0;

    // Pitch Curve
    float[] msValPlanes = { -16, -3, 0, 0, 3, 16 }; // mixing speed values
    float[] msVal = { -6f, -1, 0, 0, 1, 6f }; // mixing speed values
    /// <summary>
    /// Ascending input points; the equal outputs at -0.1 and 0.1 form a dead band where any input
    /// maps to exactly 0.
    /// </summary>
    float[] msPts = { -1f, -0.25f, -0.1f, 0.1f, 0.25f, 1.0f }; // input points

    /// <summary>
    /// True when the model was found upside down in the most recent angle check.
    /// </summary>
    bool inv = false;
    bool idleUp = false;
    bool throtleHold = false;

    float pCtl1 = 0;
    float pCtl2 = 0;
    /// <summary>
    /// Latch for the plane height hold: set once when the climb command centers so that spdSave1
    /// captures the altitude only on that first step.
    /// </summary>
    bool heightSet = false;

    /// <summary>
    /// Shared holder for getControlData's return value.
    /// </summary>
    float f1;

    // Gyro Sensitivty Settings - Aileron
    float AgyroControlGain = 0.5f;
    float AgyroHeadingHoldGain = 0.75f;
    float AgyroRateGain = 0.75f;
    float AheadingHoldMaxRotationsPerSec = 2.0f;
    float AheadingHoldRangeDegree = 30.0f;
    float AresolutionMaxRotationsPerSec = 5.0f;
    float AresolutionMinRotationsPerSec = 0.0000001f;
    float AsoftwareVersion = 2f;

    // Gyro Sensitivty Settings - Elevator
    float EgyroControlGain = 0.5f;
    float EgyroHeadingHoldGain = 0.75f;
    float EgyroRateGain = 0.75f;
    float EheadingHoldMaxRotationsPerSec = 1.0f;
    float EheadingHoldRangeDegree = 30.0f;
    float EresolutionMaxRotationsPerSec = 5.0f;
    float EresolutionMinRotationsPerSec = 0.0000001f;
    float EsoftwareVersion = 2f;

    // Gyro Sensitivty Settings - Rudder
    float RgyroControlGain = 0.5f;
    float RgyroHeadingHoldGain = 0.9f;
    float RgyroRateGain = 0.9f;
    float RheadingHoldMaxRotationsPerSec = 1.0f;
    float RheadingHoldRangeDegree = 30.0f;
    float RresolutionMaxRotationsPerSec = 5.0f;
    float RresolutionMinRotationsPerSec = 0.0000001f;
    float RsoftwareVersion = 2f;

    public SimReceiver(string t, string n) : base(t, n)
    {

    }

    /// <summary>
    /// Loads the gyro and auto-control settings by name, passing each field's current value along
    /// with its parameter name, then applies the initial PID gains.
    /// </summary>
    public void Start()
    {
        base.Start();

        if (debug == 1)
            Debug.Log("start receiver name=" + name);

        controlMode = pr.getParamNum(controlMode, "controlMode");

        AenableControlMix = pr.getParamNum(AenableControlMix, "AenableControlMix");
        AenableHeadingHoldMix = pr.getParamNum(AenableHeadingHoldMix, "AenableHeadingHoldMix");
        AgyroControlGain = pr.getParamNum(AgyroControlGain, "AgyroControlGain");
        AgyroHeadingHoldGain = pr.getParamNum(AgyroHeadingHoldGain, "AgyroHeadingHoldGain");
        AgyroRateGain = pr.getParamNum(AgyroRateGain, "AgyroRateGain");
        AheadingHoldMaxRotationsPerSec = pr.getParamNum(AheadingHoldMaxRotationsPerSec, "AheadingHoldMaxRotationsPerSec");
        AheadingHoldRangeDegree = pr.getParamNum(AheadingHoldRangeDegree, "AheadingHoldRangeDegree");
        AresolutionMaxRotationsPerSec = pr.getParamNum(AresolutionMaxRotationsPerSec, "AresolutionMaxRotationsPerSec");
        AresolutionMinRotationsPerSec = pr.getParamNum(AresolutionMinRotationsPerSec, "AresolutionMinRotationsPerSec");
        AreverseDirection = pr.getParamNum(AreverseDirection, "AreverseDirection");
        AsoftwareVersion = pr.getParamNum(AsoftwareVersion, "AsoftwareVersion");

        EenableControlMix = pr.getParamNum(EenableControlMix, "EenableControlMix");
        EenableHeadingHoldMix = pr.getParamNum(EenableHeadingHoldMix, "EenableHeadingHoldMix");
        EgyroControlGain = pr.getParamNum(EgyroControlGain, "EgyroControlGain");
        EgyroHeadingHoldGain = pr.getParamNum(EgyroHeadingHoldGain, "EgyroHeadingHoldGain");
        EgyroRateGain = pr.getParamNum(EgyroRateGain, "EgyroRateGain");
        EheadingHoldMaxRotationsPerSec = pr.getParamNum(EheadingHoldMaxRotationsPerSec, "EheadingHoldMaxRotationsPerSec");
        EheadingHoldRangeDegree = pr.getParamNum(EheadingHoldRangeDegree, "EheadingHoldRangeDegree");
        EresolutionMaxRotationsPerSec = pr.getParamNum(EresolutionMaxRotationsPerSec, "EresolutionMaxRotationsPerSec");
        EresolutionMinRotationsPerSec = pr.getParamNum(EresolutionMinRotationsPerSec, "EresolutionMinRotationsPerSec");
        EreverseDirection = pr.getParamNum(EreverseDirection, "EreverseDirection");
        EsoftwareVersion = pr.getParamNum(EsoftwareVersion, "EsoftwareVersion");

        RenableControlMix = pr.getParamNum(RenableControlMix, "RenableControlMix");
        RenableHeadingHoldMix = pr.getParamNum(RenableHeadingHoldMix, "RenableHeadingHoldMix");
        RgyroControlGain = pr.getParamNum(RgyroControlGain, "RgyroControlGain");
        RgyroHeadingHoldGain = pr.getParamNum(RgyroHeadingHoldGain, "RgyroHeadingHoldGain");
        RgyroRateGain = pr.getParamNum(RgyroRateGain, "RgyroRateGain");
        RheadingHoldMaxRotationsPerSec = pr.getParamNum(RheadingHoldMaxRotationsPerSec, "RheadingHoldMaxRotationsPerSec");
        RheadingHoldRangeDegree = pr.getParamNum(RheadingHoldRangeDegree, "RheadingHoldRangeDegree");
        RresolutionMaxRotationsPerSec = pr.getParamNum(RresolutionMaxRotationsPerSec, "RresolutionMaxRotationsPerSec");
        RresolutionMinRotationsPerSec = pr.getParamNum(RresolutionMinRotationsPerSec, "RresolutionMinRotationsPerSec");
        RreverseDirection = pr.getParamNum(RreverseDirection, "RreverseDirection");
        RsoftwareVersion = pr.getParamNum(RsoftwareVersion, "RsoftwareVersion");

        autoLevelCoef = pr.getParamNum(autoLevelCoef, "autoLevelCoef");
        autoTurnControl = pr.getParamNum(autoTurnControl, "autoTurnControl");
        autoHeightControl = pr.getParamNum(autoHeightControl, "autoHeightControl");
        autoDriftCoef = pr.getParamNum(autoDriftCoef, "autoDriftCoef");

        autoDriftCtlZoneCoef = pr.getParamNum(autoDriftCtlZoneCoef, "autoDriftCtlZoneCoef");
        autoLevel = pr.getParamNum(autoLevel, "autoLevel");
        autoHover = pr.getParamNum(autoHover, "autoHover");

        setPIDGain();

    }

    /// <summary>
    /// Starting gains; xPID, zPID, vSpeedPID and vHeightPID are overwritten inside the controllers
    /// before every use, so these values only matter for the drift PIDs and until the first step.
    /// </summary>
    void setPIDGain()
    {

        vSpeedPID.iGain = 0.1f;
        vSpeedPID.dGain = 0.1f;
        vSpeedPID.pGain = 0.1f;

        vHeightPID.iGain = 0.1f;
        vHeightPID.dGain = 0.1f;
        vHeightPID.pGain = 0.1f;

        xPID.iGain = 0.002f;
        xPID.dGain = 0.002f;
        xPID.pGain = 0.002f;

        yPID.iGain = 0.005f;
        yPID.dGain = 0.01f;
        yPID.pGain = 0.01f;

        zPID.iGain = 0.002f;
        zPID.dGain = 0.002f;
        zPID.pGain = 0.002f;

        xDriftPID.iGain = 0.2f;
        xDriftPID.dGain = 0.2f;
        xDriftPID.pGain = 0.2f;

        zDriftPID.iGain = 0.01f;
        zDriftPID.dGain = 0.01f;
        zDriftPID.pGain = 0.01f;

    }

    /// <summary>
    /// Switches to the helicopter controller and stores its coefficients, deriving the autoLevel
    /// flag from whether autoLevelCoef is positive.
    /// </summary>
    public void setHeliAP(float controlMode, float autoLevelCoef, float autoDriftCoef, float cyclicGyroCoef, float autoHeightControl)
    {

        controlType = HELI_CONTROL;
        this.controlMode = controlMode;
        this.autoLevelCoef = autoLevelCoef;

        if (autoLevelCoef > 0)
            autoLevel = 1;
        else
            autoLevel = 0;

        // Drift strength is stored at a quarter of the given value, e.g. 1.0 becomes 0.25.
        this.autoDriftCoef = autoDriftCoef * 0.25f;
        this.cyclicGyroCoef = cyclicGyroCoef;

        this.autoHeightControl = autoHeightControl;
        // 1 makes the heli level against world down while inverted instead of against up.
        this.autoStabInverted = 1;

        Debug.Log(" setHeliAP controlMode=" + controlMode);

    }

    /// <summary>
    /// Switches to the plane controller; each assist is enabled exactly when its coefficient is
    /// positive.
    /// </summary>
    public void setPlaneAP(float autoPilotOn, float autoAileronCoef, float autoElevatorCoef,
                                        float autoHoverCoef, float propDampingCoef, float cyclicGyroCoef)
    {

        controlType = PLANE_CONTROL;
        controlMode = autoPilotOn;

        this.autoAileronCoef = autoAileronCoef;

        if (autoAileronCoef > 0)
            autoAileronControl = 1;
        else
            autoAileronControl = 0;


        this.autoElevatorCoef = autoElevatorCoef;

        if (autoElevatorCoef > 0)
            autoElevatorControl = 1;
        else
            autoElevatorControl = 0;


        //******* HOVER
        this.autoHoverCoef = autoHoverCoef;
        if (autoHoverCoef > 0)
            autoHover = 1;
        else
            autoHover = 0;

        // The enable flag above uses the unscaled value, while the stored coefficient is
        // quartered, e.g. 0.8 enables hover with a blend weight of 0.2.
        this.autoHoverCoef = autoHoverCoef * 0.25f;

        //******* PROPELLER GYROSCOPIC FORCE DAMPING
        this.propDampingCoef = propDampingCoef;
        this.cyclicGyroCoef = cyclicGyroCoef;

        //******* INVERTED FLIGHT
        this.autoStabInverted = 0;

    }



    /// <summary>
    /// Runs at most one controller per step; a controlType that matches neither constant leaves the
    /// outputs unchanged.
    /// </summary>
    public void FixedUpdate(float fdt)
    {

        if (controlType == HELI_CONTROL)
            HeliController(fdt);

        if (controlType == PLANE_CONTROL)
            PlaneController(fdt);

    }

    /// <summary>
    /// Plane path: optional aileron leveling, nose-up hover assist and altitude/climb-rate hold on
    /// elevator, then gyro filtering on every axis.
    /// </summary>
    public void PlaneController(float fdt)
    {

        // Without a source the raw channels are set to neutral, with throttle at -1, and
        // processing stops.
        if (controllingPart == null)
        {
            controlDataA = 0;
            controlDataE = 0;
            controlDataT = -1;
            controlDataR = 0;
            controlDataP = 0;
            return;
        }

        // Idle-up and throttle hold are read before the mode check, so they stay current even with
        // the autopilot off.
        if (controllingPart.getControlData(SimControl.AXIS_IDLEUP) == 1)
            idleUp = true;
        else
            idleUp = false;

        if (controllingPart.getControlData(SimControl.AXIS_THROTLE_HOLD) == 1)
            throtleHold = true;
        else
            throtleHold = false;

        // In mode 0 getControlData passes channels straight through, so the processed values
        // aren't needed.
        if (controlMode == 0)
            return;

        controlDataA = controllingPart.getControlData(SimControl.AXIS_AILERON);
        controlDataE = controllingPart.getControlData(SimControl.AXIS_ELEVATOR);
        controlDataT = controllingPart.getControlData(SimControl.AXIS_THROTLE);
        controlDataR = controllingPart.getControlData(SimControl.AXIS_RUDDER);
        controlDataP = controllingPart.getControlData(SimControl.AXIS_PITCH);

        aTmp1 = controlDataA;
        eTmp1 = controlDataE;
        rTmp1 = controlDataR;
        tTmp1 = controlDataT;
        pTmp1 = controlDataP;

        // Expresses world up in the model's local frame; its projections give the model's tilt
        // angles.
        Vector3 vAngRef = new Vector3(0, 1, 0);
        Vector3 vAng = new Vector3(0, 1, 0);
        vAng = mctx.gameObject.transform.InverseTransformDirection(vAng);
        Vector3 xAng = new Vector3(-1, 0, 0);

        // va is up projected onto the local XY plane and ve onto the local YZ plane; Vector3.Angle
        // to up returns 0 to 180 degrees for each.
        Vector3 va = new Vector3(vAng.x, vAng.y, 0);
        Vector3 ve = new Vector3(0, vAng.y, vAng.z);

        float xa = Vector3.Angle(va, vAngRef);
        float xe = Vector3.Angle(ve, vAngRef);

        // Projections onto the XY and XZ planes, measured against local -X to test the hover
        // attitude.
        Vector3 vax = new Vector3(vAng.x, vAng.y, 0);
        Vector3 vax1 = new Vector3(vAng.x, 0, vAng.z);
        vax1.Normalize();
        vax.Normalize();

        float xax = Vector3.Angle(vax1, xAng);
        float xax2 = Vector3.Angle(vax, xAng);

        float xzang = Vector3.Angle(xAng, vAng);

        inv = false;

        // An angle over 90 degrees means the model is upside down, e.g. 150 degrees. With
        // autoStabInverted set, the angles are remeasured against down, so 150 becomes 30;
        // setPlaneAP clears it, so a plane keeps the large angle.
        if (xa > 90 || xe > 90)
        {
            inv = true;

            if (autoStabInverted == 1)
            {
                vAngRef = new Vector3(0, -1, 0);

                xa = Vector3.Angle(va, vAngRef);
                xe = Vector3.Angle(ve, vAngRef);
            }
        }

        // Vector3.Angle is unsigned, so the side of each projection supplies the sign.
        if (va.x < 0)
            xa = -xa;

        if (ve.z < 0)
            xe = -xe;

        if (vax1.z < 0)
            xax = -xax;

        if (vax.y < 0)
            xax2 = -xax2;

        // The plane path always negates xe, while the heli path negates only when upright.
        xe = -xe;

        if (autoAileronControl == 1)
        {

            // xPID is also used by hover for rudder with other gains, so its gains are rewritten
            // here before this use.
            xPID.iGain = 0;
            xPID.dGain = 0.1f;
            xPID.pGain = 0.009f;

            zPID.iGain = 0;
            zPID.dGain = 0.1f;
            zPID.pGain = 0.009f;

            // Blends the stick with a PID fed the stick scaled to ±90 plus the signed angle. With
            // autoAileronCoef 0.5, the output is half stick and half PID.
            aTmp1 = aTmp1 * (1 - autoAileronCoef * 1) + xPID.updatePID(aTmp1 * 90f + xe, xe) * autoAileronCoef;

        }

        if (autoHover == 1)
        {
            // Negative angles also pass this test, since the comparison is signed.
            if (xax < 45 && xax2 < 45)
            {
                xPID.iGain = 0;
                xPID.dGain = 0.2f;
                xPID.pGain = 0.1f;

                zPID.iGain = 0;
                zPID.dGain = 0.2f;
                zPID.pGain = 0.1f;

                xax2 = -xax2;
                xax = -xax;

                // Same blend as leveling, driving elevator from xax2 and rudder from xax with the
                // hover coefficient.
                eTmp1 = eTmp1 * (1 - autoHoverCoef * 1) + zPID.updatePID(eTmp1 * 90f + xax2, xax2) * autoHoverCoef;
                rTmp1 = rTmp1 * (1 - autoHoverCoef * 1) + xPID.updatePID(rTmp1 * 90f + xax, xax) * autoHoverCoef;
            }
        }

        if (autoElevatorControl == 1)
        {
            float pScale = 0;
            // Maps channel 12 through the plane curve into a vertical speed command of up to ±16;
            // inputs within ±0.1 give exactly 0.
            pScale = getCurveValue(controllingPart.getControlData(12f), msValPlanes, msPts);

            vSpeedPID.iGain = 0.1f;
            vSpeedPID.dGain = 1;
            vSpeedPID.pGain = 0.02f;

            vHeightPID.iGain = 0.002f;
            vHeightPID.dGain = 6f;
            vHeightPID.pGain = 0.08f;
            vHeightPID.iMax = 10;
            vHeightPID.iMin = -10;

            float spd = mctx.body.velocity.y;

            // Near zero command, the current altitude is saved once as the hold target; moving the
            // stick clears the latch so the next centering saves a new height.
            if (Math.Abs(pScale) < 0.01f)
            {
                if (heightSet == false)
                {
                    heightSet = true;
                    spdSave1 = mctx.gameObject.transform.position.y;
                }
            }

            if (Math.Abs(pScale) >= 0.01f)
                heightSet = false;


            if (heightSet == true)
                pCtl2 = -vHeightPID.updatePID(spdSave1 - mctx.gameObject.transform.position.y, mctx.gameObject.transform.position.y);
            else
                pCtl2 = 0;

            // The climb-rate PID only runs while a command is given; pCtl1 is zeroed otherwise so
            // only the height hold acts.
            if (Math.Abs(pScale) > 0)
                pCtl1 = -vSpeedPID.updatePID(-pScale - spd, spd);
            else
                pCtl1 = 0;


            // Inverted, the elevator acts the other way vertically, so both terms flip.
            if (inv == true)
            {
                pCtl1 = -pCtl1;
                pCtl2 = -pCtl2;
            }

            // Blends the stick with the vertical terms and clamps to the ±1 stick range.
            eTmp1 = eTmp1 * (1 - autoElevatorCoef) + (pCtl1 + pCtl2) * autoElevatorCoef;

            if (eTmp1 > 1)
                eTmp1 = 1;

            if (eTmp1 < -1)
                eTmp1 = -1;

        }


        // Degree ranges become radians via pi2/360, e.g. 30 degrees gives about 0.524. The x and y
        // angular rates are passed negated and z as is.
        aCtl = gyroX.updateGyroAxis(AsoftwareVersion, fdt, aTmp1 * 1, -mctx.localAngularVelocity.x,
                                AresolutionMinRotationsPerSec * pi2, AresolutionMaxRotationsPerSec * pi2,
                                            AheadingHoldMaxRotationsPerSec * pi2, AheadingHoldRangeDegree * pi2 / 360, AgyroControlGain,
                                            AgyroRateGain, AgyroHeadingHoldGain,
                                            AenableControlMix, AenableHeadingHoldMix
                    );

        eCtl = gyroZ.updateGyroAxis(EsoftwareVersion, fdt, eTmp1 * 1, mctx.localAngularVelocity.z,
                                EresolutionMinRotationsPerSec * pi2, EresolutionMaxRotationsPerSec * pi2,
                                            EheadingHoldMaxRotationsPerSec * pi2, EheadingHoldRangeDegree * pi2 / 360, EgyroControlGain,
                                            EgyroRateGain, EgyroHeadingHoldGain,
                                            EenableControlMix, EenableHeadingHoldMix
                    );

        rCtl = gyroY.updateGyroAxis(RsoftwareVersion, fdt, rTmp1, -mctx.localAngularVelocity.y,
                                RresolutionMinRotationsPerSec * pi2, RresolutionMaxRotationsPerSec * pi2,
                                            RheadingHoldMaxRotationsPerSec * pi2, RheadingHoldRangeDegree * pi2 / 360, RgyroControlGain,
                                            RgyroRateGain, RgyroHeadingHoldGain,
                                            RenableControlMix, RenableHeadingHoldMix
                    );

        // cyclicGyroCoef 0 bypasses the gyro and 1 uses only its output; 0.25 gives 25% gyro and
        // 75% processed stick.
        aCtl = aCtl * cyclicGyroCoef + (aTmp1) * (1 - cyclicGyroCoef);
        eCtl = eCtl * cyclicGyroCoef + (eTmp1) * (1 - cyclicGyroCoef);
        rCtl = rCtl * cyclicGyroCoef + (rTmp1) * (1 - cyclicGyroCoef);

        tCtl = tTmp1;
        pCtl = pTmp1;

    }

    /// <summary>
    /// Heli path: the order is auto turn, drift correction, tilt measurement, auto level and height
    /// hold, then gyros. Each stage works on the *Tmp1 values the previous one left.
    /// </summary>
    public void HeliController(float fdt)
    {

        if (controllingPart == null)
        {
            controlDataA = 0;
            controlDataE = 0;
            controlDataT = -1;
            controlDataR = 0;
            controlDataP = 0;
            return;
        }

        float vx = 0;
        float vz = 0;

        if (controllingPart.getControlData(SimControl.AXIS_IDLEUP) == 1)
            idleUp = true;
        else
            idleUp = false;

        if (controllingPart.getControlData(SimControl.AXIS_THROTLE_HOLD) == 1)
            throtleHold = true;
        else
            throtleHold = false;

        if (controlMode == 0)
            return;

        controlDataA = controllingPart.getControlData(SimControl.AXIS_AILERON);
        controlDataE = controllingPart.getControlData(SimControl.AXIS_ELEVATOR);
        controlDataT = controllingPart.getControlData(SimControl.AXIS_THROTLE);
        controlDataR = controllingPart.getControlData(SimControl.AXIS_RUDDER);
        controlDataP = controllingPart.getControlData(SimControl.AXIS_PITCH);

        // Keeps the level blend weight within 0 to 1, so the stick and PID shares can't go
        // negative.
        if (autoLevelCoef > 1)
            autoLevelCoef = 1;

        if (autoLevelCoef < 0)
            autoLevelCoef = 0;

        aTmp1 = controlDataA;
        eTmp1 = controlDataE;
        rTmp1 = controlDataR;
        tTmp1 = controlDataT;
        pTmp1 = controlDataP;

        // check for auto turn control
        if (autoTurnControl == 1 && autoLevel == 1)
        {
            Vector3 lvel = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity);

            float mvfw = lvel.z;
            float mvLat = lvel.x;
            float sgn = 1;

            // sgn is -1 when moving toward local +X and 1 otherwise, including zero.
            if (mvLat > 0)
                sgn = -1;

            // Forward speed is clamped to ±3 and normalized. At 1.5 forward, mvfw is 0.5, so half
            // the aileron is added to the rudder; at 3 or more none is.
            float maxFwd = 3;
            if (mvfw > maxFwd)
                mvfw = maxFwd;

            if (mvfw < -maxFwd)
                mvfw = -maxFwd;

            mvfw = mvfw / maxFwd;

            rTmp1 = rTmp1 + sgn * aTmp1 * (1 - Math.Abs(mvfw)) * 1;
            eTmp1 = eTmp1 - Math.Abs(aTmp1) * sgn * 1;

        }


        // ********** Auto Drift Control (aTmp1, vx, auto control, autoDriftCoef), drift values range from -1.0 to 1.0.

        if (autoDriftCoef > 0)
        {
            // Local velocity is clamped to ±3 per axis and normalized to ±1.
            Vector3 lvel = mctx.gameObject.transform.InverseTransformDirection(mctx.body.velocity);

            float zone = autoDriftCtlZoneCoef;

            // Guards the division below against a zero or negative zone.
            if (zone <= 0)
                zone = 0.001f;

            float a1 = Math.Abs(eTmp1);
            float a2 = Math.Abs(aTmp1);

            float xm = 3;
            float zm = 3;

            vx = lvel.x;
            vz = lvel.z;

            if (vx > xm)
                vx = xm;

            if (vx < -xm)
                vx = -xm;

            if (vz > zm)
                vz = zm;

            if (vz < -zm)
                vz = -zm;

            vx = vx / xm;
            vz = vz / zm;

            // Each stick's fade factor drops from 1 at center to 0 at the zone edge, e.g. stick
            // 0.55 with zone 1.1 gives 0.5. The smaller factor is used, so moving either stick
            // reduces the correction.
            if (a1 > zone)
                a1 = zone;

            if (a2 > zone)
                a2 = zone;

            a1 = 1 - a1 / zone;
            a2 = 1 - a2 / zone;

            float a3 = Math.Min(a1, a2);

            if (autoLevel == 1)
            {

                // inv still holds the previous step's value here, since it's recomputed only
                // below.
                if (inv == true)
                {
                    vx = -vx;
                    vz = -vz;
                }

                // Lateral drift feeds elevator and forward drift feeds aileron, scaled by the
                // fade, drift and level coefficients.
                eTmp1 = eTmp1 + vx * a3 * autoDriftCoef * autoLevelCoef;
                aTmp1 = aTmp1 + vz * a3 * autoDriftCoef * autoLevelCoef;
            }
            
        }

        // ********** HEADING CONTROL (set local vars) ****************
        Vector3 vAngRef = new Vector3(0, 1, 0);
        Vector3 vAng = new Vector3(0, 1, 0);
        vAng = mctx.gameObject.transform.InverseTransformDirection(vAng);

        Vector3 va = new Vector3(vAng.x, vAng.y, 0);
        Vector3 ve = new Vector3(0, vAng.y, vAng.z);

        Vector3 vAngRef1 = new Vector3(0, 1, 0);
        float xa = Vector3.Angle(va, vAngRef1);
        float xe = Vector3.Angle(ve, vAngRef1);

        inv = false;
        // A tilt over 90 degrees marks the model inverted; with autoStabInverted, set by
        // setHeliAP, the angles are taken from down so the heli levels upside down.
        if (xa > 90 || xe > 90)
        {
            inv = true;
            if (autoStabInverted == 1)
            {
                vAngRef1 = new Vector3(0, -1, 0);
                xa = Vector3.Angle(va, vAngRef1);
                xe = Vector3.Angle(ve, vAngRef1);
            }
        }

        if (va.x < 0)
            xa = -xa;

        if (ve.z < 0)
            xe = -xe;

        // Negating both only when upright keeps the correction sign right in both attitudes after
        // remeasuring against down.
        if (inv == false)
        {
            xe = -xe;
            xa = -xa;
        }

        // ********** AUTO LEVEL CONTROL

        if (autoLevel == 1)
        {
           

            // These gains replace any left by the plane path or setPIDGain, since the PIDs are
            // shared.
            xPID.iGain = 0;
            xPID.dGain = 0.1f;
            xPID.pGain = 0.009f;

            zPID.iGain = 0;
            zPID.dGain = 0.1f;
            zPID.pGain = 0.009f;

            // Blends the stick with a PID fed the stick scaled to ±90 plus the signed angle;
            // elevator uses xa and aileron xe.
            eTmp1 = eTmp1 * (1 - autoLevelCoef * 1) + zPID.updatePID(eTmp1 * 90f + xa, xa) * autoLevelCoef;
            aTmp1 = aTmp1 * (1 - autoLevelCoef * 1) + xPID.updatePID(aTmp1 * 90f + xe, xe) * autoLevelCoef;
            
        }

        if (autoHeightControl == 1)
        {

            // Throttle hold disables height control and leaves the pilot's throttle and pitch
            // untouched.
            if (throtleHold == false)
            {

                float pScale = 0;
                // Maps channel 13 through the heli curve to a climb command of up to ±6; stick
                // within ±0.1 gives exactly 0 and arms the height hold.
                pScale = getCurveValue(controllingPart.getControlData(13f), msVal, msPts);

                if (inv == true)
                    pScale = -pScale;

                vSpeedPID.iGain = 0.1f;
                vSpeedPID.dGain = 1;
                vSpeedPID.pGain = 0.02f;


                vHeightPID.iGain = 0.022f;
                vHeightPID.dGain = 2f;
                vHeightPID.pGain = 1;
                vHeightPID.iMax = 10;
                vHeightPID.iMin = -10;

                float spd = mctx.body.velocity.y;

                // While climbing or sinking is commanded, the target altitude tracks the model, so
                // the hold keeps the height reached when the stick centers.
                if (Math.Abs(pScale) > 0)
                    spdSave1 = mctx.gameObject.transform.position.y;

                if (Math.Abs(pScale) == 0)
                    pCtl2 = vHeightPID.updatePID(spdSave1 - mctx.gameObject.transform.position.y, mctx.gameObject.transform.position.y);
                else
                    pCtl2 = 0;

                if (Math.Abs(pScale) > 0)
                {
                    // A small climb command while not yet rising is raised to 2.5, e.g. 1.0
                    // becomes 2.5 when the vertical speed is below 0.1.
                    if (pScale > 0 && spd < 0.1f && pScale < 2.5f)
                        pScale = 2.5f;

                    pCtl1 = 2 * vSpeedPID.updatePID(pScale - spd, spd);
                }
                else
                    pCtl1 = 0;

                // Height control forces full throttle and puts all vertical control on collective
                // pitch, clamped to ±1 and flipped when inverted.
                tTmp1 = 1;
                pTmp1 = pCtl1 + pCtl2;

                if (inv == true)
                    pTmp1 = -pTmp1;

                if (pTmp1 > 1)
                    pTmp1 = 1;

                if (pTmp1 < -1)
                    pTmp1 = -1;
            }

        }

        aCtl = gyroX.updateGyroAxis(AsoftwareVersion, fdt, aTmp1 * 1, -mctx.localAngularVelocity.x,
                                AresolutionMinRotationsPerSec * pi2, AresolutionMaxRotationsPerSec * pi2,
                                            AheadingHoldMaxRotationsPerSec * pi2, AheadingHoldRangeDegree * pi2 / 360, AgyroControlGain,
                                            AgyroRateGain, AgyroHeadingHoldGain,
                                            AenableControlMix, AenableHeadingHoldMix
                    );

        eCtl = gyroZ.updateGyroAxis(EsoftwareVersion, fdt, eTmp1 * 1, mctx.localAngularVelocity.z,
                                EresolutionMinRotationsPerSec * pi2, EresolutionMaxRotationsPerSec * pi2,
                                            EheadingHoldMaxRotationsPerSec * pi2, EheadingHoldRangeDegree * pi2 / 360, EgyroControlGain,
                                            EgyroRateGain, EgyroHeadingHoldGain,
                                            EenableControlMix, EenableHeadingHoldMix
                    );

        rCtl = gyroY.updateGyroAxis(RsoftwareVersion, fdt, rTmp1, -mctx.localAngularVelocity.y,
                                RresolutionMinRotationsPerSec * pi2, RresolutionMaxRotationsPerSec * pi2,
                                            RheadingHoldMaxRotationsPerSec * pi2, RheadingHoldRangeDegree * pi2 / 360, RgyroControlGain,
                                            RgyroRateGain, RgyroHeadingHoldGain,
                                            RenableControlMix, RenableHeadingHoldMix
                    );


        // The rudder output is rTmp1 directly with no gyro blend, unlike aileron and elevator.
        aCtl = aCtl * cyclicGyroCoef + (aTmp1) * (1 - cyclicGyroCoef);
        eCtl = eCtl * cyclicGyroCoef + (eTmp1) * (1 - cyclicGyroCoef);
        rCtl = (rTmp1);

        tCtl = tTmp1;
        pCtl = pTmp1;

    }
    
    /// <summary>
    /// Piecewise-linear lookup of f over ascending points p with outputs c; mismatched, empty or
    /// null arrays return f unchanged, and inputs beyond either end clamp to the end outputs.
    /// </summary>
    private float getCurveValue(float f, float[] c, float[] p)
    {

        if (c == null)
            return f;

        if (p == null)
            return f;

        int l1 = c.Length;
        int l2 = p.Length;

        if (l1 != l2)
            return f;

        if (l1 == 0)
            return f;

        if (l1 == 1)
            return c[0];

        if (f >= p[l1 - 1])
            return c[l1 - 1];

        if (f <= p[0])
            return c[0];

        // The range checks above make f > p[0], so the first i with f < p[i] is at least 1, and
        // c[i - 1] is valid.
        for (int i = 0; i < l1; i++)
        {
            if (f < p[i])
            {
                // Example: f = 0.5 in msPts falls between 0.25 and 1.0, giving 1 + 5 × (0.25 /
                // 0.75) ≈ 2.67 on the msVal curve.
                f = c[i - 1] + ((c[i] - c[i - 1]) * ((f - p[i - 1]) / (p[i] - p[i - 1])));
                break;
            }
        }

        return f;
    }

    /// <summary>
    /// Returns the processed value for the five flight axes in mode 1, and the source's raw value
    /// in mode 0 or for cars and boats.
    /// </summary>
    public override float getControlData(float channel)
    {

        if (controllingPart == null)
        {
            // With no source, channel 3 reads -1 and channels 1, 2, 4 and 6 read 0.
            if (channel == 1)
                f1 = 0;

            if (channel == 2)
                f1 = 0;

            if (channel == 3)
                f1 = -1;

            if (channel == 4)
                f1 = 0;

            if (channel == 6)
                f1 = 0;

            if (debug == 1)
                Debug.Log("SimReceiver " + name + " ch=" + channel + " controllingPart is NULL return=" + f1);

            return f1;

        }


        f1 = 0;

        // For a car or boat in mode 1, the block below still runs afterward and replaces the axis
        // values; an air model in any other mode returns 0.
        if (controlMode == 0 || mctx.modelType == ModelControl.MODELTYPE_CAR || mctx.modelType == ModelControl.MODELTYPE_BOAT)
            f1 = controllingPart.getControlData(channel);

        // Every channel first takes the raw value, then the five flight axes are replaced by the
        // outputs of the last controller step.
        if (controlMode == 1)
        {

            f1 = controllingPart.getControlData(channel);

            if (channel == SimControl.AXIS_AILERON)
                f1 = aCtl;

            if (channel == SimControl.AXIS_ELEVATOR)
                f1 = eCtl;

            if (channel == SimControl.AXIS_THROTLE)
                f1 = tCtl;

            if (channel == SimControl.AXIS_RUDDER)
                f1 = rCtl;

            if (channel == SimControl.AXIS_PITCH)
                f1 = pCtl;

        }

        return f1;
    }

}
