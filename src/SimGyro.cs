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
			if (this.reverseDirection == 0.0f) {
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
            Debug.Log("SimGyro: findControllingPart:  name=" + this.name + " inputName,Type=" + this.input1Name + " " + this.input1Type);
        }
        if (parts == null)
        {
            return;
        }
        for (var i = 0; i < parts.Length; i++)
        {
            if (debug == 1f)
            {
                Debug.Log("cpart name=" + parts[i].name + " type=" + parts[i].type);
            }
            if (parts[i].name == this.input1Name && parts[i].type == this.input1Type)
            {
                this.controllingPart1 = parts[i];
                if (debug == 1f)
                {
                    Debug.Log("FOUND cpart name=" + parts[i].name + " type=" + parts[i].type);
                }
            }
            if (parts[i].name == this.input2Name && parts[i].type == this.input2Type)
            {
                this.controllingPart2 = parts[i];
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
			this.controlData1 = this.controllingPart1.getControlData(this.input1Chanel);
		}
		if (this.controllingPart2 != null)
		{
			this.controlData2 = this.controllingPart2.getControlData(this.input2Chanel);
		}
		if (this.gyroAxisVal == 0.0f)
		{
			this.controlSignal = this.gyroX.updateGyroAxis(softwareVersion, dt, this.controlData1, this.mctx.localAngularVelocity.x, this.resolutionMinRotationsPerSec * pi2, this.resolutionMaxRotationsPerSec * pi2, this.headingHoldMaxRotationsPerSec* pi2, this.headingHoldRangeDegree * pi2/360, this.gyroControlGain, this.gyroRateGain, this.gyroHeadingHoldGain, this.enableControlMix, this.enableHeadingHoldMix);
		}
		if (this.gyroAxisVal == 1.0f)
		{
			// The Y angular velocity is negated before it goes to the gyro, while X and Z are
			// passed unchanged.
			this.controlSignal = this.gyroY.updateGyroAxis(softwareVersion, dt, this.controlData1, -this.mctx.localAngularVelocity.y, this.resolutionMinRotationsPerSec * pi2, this.resolutionMaxRotationsPerSec * pi2, this.headingHoldMaxRotationsPerSec* pi2, this.headingHoldRangeDegree * pi2/360, this.gyroControlGain, this.gyroRateGain, this.gyroHeadingHoldGain, this.enableControlMix, this.enableHeadingHoldMix);
		}
		if (this.gyroAxisVal == 2.0f)
		{
			this.controlSignal = this.gyroZ.updateGyroAxis(softwareVersion, dt, this.controlData1, this.mctx.localAngularVelocity.z, this.resolutionMinRotationsPerSec * pi2, this.resolutionMaxRotationsPerSec * pi2, this.headingHoldMaxRotationsPerSec* pi2, this.headingHoldRangeDegree * pi2/360, this.gyroControlGain, this.gyroRateGain, this.gyroHeadingHoldGain, this.enableControlMix, this.enableHeadingHoldMix);
		}
		// The clamp runs after the update, so controlSignal stays within -1..1 whatever gain
		// settings were used.
		if (this.controlSignal > 1.0f)
		{
			this.controlSignal = 1.0f;
		}
		if (this.controlSignal < -1.0f)
		{
			this.controlSignal = -1.0f;
		}
		if (debug == 1f)
		{
			var str = string.Empty;
			if (this.controllingPart1 != null)
			{
				str = "Found:";
			}
			else
			{
				str = "Not Found:";
			}
			Debug.Log(string.Concat(new string[]
			{
				"gyro ",
				this.name,
				" input=",
				this.controlData1.ToString(),
				" output: ",
				this.controlSignal.ToString(),
				" Input: ",
				str,
				" ",
				this.input1Name,
				" ",
				this.input1Type,
				" ",
				this.gyroAxisVal.ToString()
			}));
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
		this.input1Chanel = this.pr.getParamNum(this.input1Chanel, "input1Chanel");
		this.input1Name = this.pr.getParamVal(this.input1Name, "input1Name");
		this.input1Type = this.pr.getParamVal(this.input1Type, "input1Type");
		this.input2Chanel = this.pr.getParamNum(this.input2Chanel, "input2Chanel");
		this.input2Name = this.pr.getParamVal(this.input2Name, "input2Name");
		this.input2Type = this.pr.getParamVal(this.input2Type, "input2Type");
		this.resolutionMaxRotationsPerSec = this.pr.getParamNum(this.resolutionMaxRotationsPerSec, "resolutionMaxRotationsPerSec");
		this.resolutionMinRotationsPerSec = this.pr.getParamNum(this.resolutionMinRotationsPerSec, "resolutionMinRotationsPerSec");
		this.headingHoldMaxRotationsPerSec = this.pr.getParamNum(this.headingHoldMaxRotationsPerSec, "headingHoldMaxRotationsPerSec");
		this.headingHoldRangeDegree = this.pr.getParamNum(this.headingHoldRangeDegree, "headingHoldRangeDegree");
		this.gyroControlGain = this.pr.getParamNum(this.gyroControlGain, "gyroControlGain");
		this.gyroRateGain = this.pr.getParamNum(this.gyroRateGain, "gyroRateGain");
		this.gyroHeadingHoldGain = this.pr.getParamNum(this.gyroHeadingHoldGain, "gyroHeadingHoldGain");
		this.enableControlMix = this.pr.getParamNum(this.enableControlMix, "enableControlMix");
		this.enableHeadingHoldMix = this.pr.getParamNum(this.enableHeadingHoldMix, "enableHeadingHoldMix");
		this.gyroAxis = this.pr.getParamVal(this.gyroAxis, "gyroAxis");
		this.reverseDirection = this.pr.getParamNum(this.reverseDirection, "reverseDirection");
		this.softwareVersion = this.pr.getParamNum(this.softwareVersion, "softwareVersion");


		if (this.gyroAxis == "x" || this.gyroAxis == "X")
		{
			this.gyroAxisVal = 0f;
		}
		if (this.gyroAxis == "y" || this.gyroAxis == "Y")
		{
			this.gyroAxisVal = 1f;
		}
		if (this.gyroAxis == "z" || this.gyroAxis == "Z")
		{
			this.gyroAxisVal = 2f;
		}
		// Any softwareVersion other than 1 or 2 falls back to 1, so updateGyroAxis only ever
		// receives those two values.
		if (this.softwareVersion != 1 && this.softwareVersion != 2) {
			this.softwareVersion = 1;
		}
    }
}
