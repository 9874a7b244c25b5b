/*
 * Stabilises one control channel with a gyro. Start loads the settings and picks the axis.
 * findControllingPart then links up to two input parts by exact name and type. Each FixedUpdate
 * reads channel input1Chanel from the first input, passes it to one AxisGyro together with that
 * axis's angular velocity, and clamps the result to -1..1. Other parts read the result through
 * getControlData. Start must run before findControllingPart, because the names it matches against
 * are only loaded there. Until a link is found, the gyro works with the last control value read,
 * which starts at zero.
 */
using System;
using UnityEngine;
public class SimGyro : SimPart
{
	public SimGyro(string t, string n) : base(t, n)
	{
	}
	/// <summary>
	/// Each axis keeps its own AxisGyro state, so all three are reset even though only one is in
	/// use.
	/// </summary>
	public void reset()
	{
		gyroX.reset();
		gyroY.reset();
		gyroZ.reset();
	}
	public float getNumberOfChannels()
	{
		return 1;
	}
	/// <summary>
	/// Only channel 1 carries output; any other channel gives 0. A reverseDirection of exactly 0
	/// leaves the signal as is, and any other value inverts it.
	/// </summary>
	public override float getControlData(float channel)
	{
		if (channel == 1)
		{
			if (reverseDirection == 0.0f) {
				return controlSignal;
			}
			return -controlSignal;
		}
        return 0;
    }
    /// <summary>
    /// When several parts match, the last one in the array wins. A null array returns early and
    /// keeps any earlier links.
    /// </summary>
    public override void findControllingPart(ControlDataInterface[] parts)
    {
        if (debug == 1f)
        {
            Debug.Log("SimGyro: findControllingPart:  name=" + name + " inputName,Type=" + input1Name + " " + input1Type);
        }
        if (parts == null)
        {
            return;
        }
        for (int i = 0; i < parts.Length; i++)
        {
            if (debug == 1f)
            {
                Debug.Log("cpart name=" + parts[i].name + " type=" + parts[i].type);
            }
            if (parts[i].name == input1Name && parts[i].type == input1Type)
            {
                controllingPart1 = parts[i];
                if (debug == 1f)
                {
                    Debug.Log("FOUND cpart name=" + parts[i].name + " type=" + parts[i].type);
                }
            }
            if (parts[i].name == input2Name && parts[i].type == input2Type)
            {
                controllingPart2 = parts[i];
            }
        }
    }
    /// <summary>
    /// Only the AxisGyro chosen by gyroAxisVal is updated. Rates given in rotations per second are
    /// scaled by 2π into radians per second; for example, the default 5 becomes about 31.4.
    /// headingHoldRangeDegree is scaled by 2π/360, so 30 becomes about 0.524.
    /// </summary>
    public void FixedUpdate(float dt)
	{
		if (controllingPart1 != null)
		{
			controlData1 = controllingPart1.getControlData(input1Chanel);
		}
		if (controllingPart2 != null)
		{
			controlData2 = controllingPart2.getControlData(input2Chanel);
		}
		if (gyroAxisVal == 0.0f)
		{
			controlSignal = gyroX.updateGyroAxis(softwareVersion, dt, controlData1, mctx.localAngularVelocity.x, resolutionMinRotationsPerSec * pi2, resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec* pi2, headingHoldRangeDegree * pi2/360, gyroControlGain, gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		if (gyroAxisVal == 1.0f)
		{
			// The Y angular velocity is negated before it goes to the gyro, while X and Z are
			// passed unchanged.
			controlSignal = gyroY.updateGyroAxis(softwareVersion, dt, controlData1, -mctx.localAngularVelocity.y, resolutionMinRotationsPerSec * pi2, resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec* pi2, headingHoldRangeDegree * pi2/360, gyroControlGain, gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		if (gyroAxisVal == 2.0f)
		{
			controlSignal = gyroZ.updateGyroAxis(softwareVersion, dt, controlData1, mctx.localAngularVelocity.z, resolutionMinRotationsPerSec * pi2, resolutionMaxRotationsPerSec * pi2, headingHoldMaxRotationsPerSec* pi2, headingHoldRangeDegree * pi2/360, gyroControlGain, gyroRateGain, gyroHeadingHoldGain, enableControlMix, enableHeadingHoldMix);
		}
		// The clamp runs after the update, so controlSignal stays within -1..1 whatever gain
		// settings were used.
		if (controlSignal > 1.0f)
		{
			controlSignal = 1.0f;
		}
		if (controlSignal < -1.0f)
		{
			controlSignal = -1.0f;
		}
		if (debug == 1f)
		{
			var str = string.Empty;
			if (controllingPart1 != null)
			{
				str = "Found:";
			}
			else
			{
				str = "Not Found:";
			}
			Debug.Log("gyro " + name + " input=" + controlData1 + " output: " + controlSignal + " Input: " + str + " " + input1Name + " " + input1Type + " " + gyroAxisVal);
		}
	}
	private AxisGyro gyroX = new AxisGyro("X-Axis");
	private AxisGyro gyroY = new AxisGyro("Y-Axis");
	private AxisGyro gyroZ = new AxisGyro("Z-Axis");
	private float controlSignal;
	private float controlData1;
	private float controlData2;
	/// <summary>
	/// Each input is identified by channel, name and type, and "none" is the default until Start
	/// reads the settings.
	/// </summary>
	private float input1Chanel = 1f;
	private string input1Name = "none";
	private string input1Type = "none";
	private ControlDataInterface controllingPart1;
	private float input2Chanel = 1f;
	private string input2Name = "none";
	private string input2Type = "none";
	private ControlDataInterface controllingPart2;
	private float gyroControlGain;
	private float gyroRateGain = 1.0f;
	private float gyroHeadingHoldGain = 1.0f;
	private float enableControlMix = 1.0f;
	private float enableHeadingHoldMix = 1.0f;
	private float reverseDirection;
	private float resolutionMaxRotationsPerSec = 5.0f;
	private float resolutionMinRotationsPerSec = 0.0002f;
	private float headingHoldMaxRotationsPerSec = 2.0f;
	private float headingHoldRangeDegree = 30.0f;
	private string gyroAxis = "y";
	/// <summary>
	/// The default of 1 selects the Y axis, which Start keeps when gyroAxis is not x, y or z in
	/// either case.
	/// </summary>
	private float gyroAxisVal = 1.0f;
	private float softwareVersion = 1f;
	private float pi2 = 2 * (float)Math.PI;
	/// <summary>
	/// Each setting keeps its field default when getParamNum or getParamVal is given that default
	/// as the fallback.
	/// </summary>
	public new void Start()
	{
		base.Start();
		input1Chanel = pr.getParamNum(input1Chanel, "input1Chanel");
		input1Name = pr.getParamVal(input1Name, "input1Name");
		input1Type = pr.getParamVal(input1Type, "input1Type");
		input2Chanel = pr.getParamNum(input2Chanel, "input2Chanel");
		input2Name = pr.getParamVal(input2Name, "input2Name");
		input2Type = pr.getParamVal(input2Type, "input2Type");
		resolutionMaxRotationsPerSec = pr.getParamNum(resolutionMaxRotationsPerSec, "resolutionMaxRotationsPerSec");
		resolutionMinRotationsPerSec = pr.getParamNum(resolutionMinRotationsPerSec, "resolutionMinRotationsPerSec");
		headingHoldMaxRotationsPerSec = pr.getParamNum(headingHoldMaxRotationsPerSec, "headingHoldMaxRotationsPerSec");
		headingHoldRangeDegree = pr.getParamNum(headingHoldRangeDegree, "headingHoldRangeDegree");
		gyroControlGain = pr.getParamNum(gyroControlGain, "gyroControlGain");
		gyroRateGain = pr.getParamNum(gyroRateGain, "gyroRateGain");
		gyroHeadingHoldGain = pr.getParamNum(gyroHeadingHoldGain, "gyroHeadingHoldGain");
		enableControlMix = pr.getParamNum(enableControlMix, "enableControlMix");
		enableHeadingHoldMix = pr.getParamNum(enableHeadingHoldMix, "enableHeadingHoldMix");
		gyroAxis = pr.getParamVal(gyroAxis, "gyroAxis");
		reverseDirection = pr.getParamNum(reverseDirection, "reverseDirection");
		softwareVersion = pr.getParamNum(softwareVersion, "softwareVersion");


		if (gyroAxis == "x" || gyroAxis == "X")
		{
			gyroAxisVal = 0f;
		}
		if (gyroAxis == "y" || gyroAxis == "Y")
		{
			gyroAxisVal = 1f;
		}
		if (gyroAxis == "z" || gyroAxis == "Z")
		{
			gyroAxisVal = 2f;
		}
		// Any softwareVersion other than 1 or 2 falls back to 1, so updateGyroAxis only ever
		// receives those two values.
		if (softwareVersion != 1 && softwareVersion != 2) {
			softwareVersion = 1;
		}
    }
}
