/*
 * One axis of a model's gyro. updateGyroAxis takes the stick (-1..1) and the body's rotation rate on
 * that axis (rad/s, signed by the caller so that the stick and the rate agree) and returns the
 * control output, not clamped. The sensor reads no rate below resolutionMin and none above
 * resolutionMax. The gyro follows the share enableControlMix of the stick as an asked rate (full
 * stick asks for resolutionMax); the rate gyro term, rateGain times the difference between the
 * asked rate and the rate read (over resolutionMax), opposes any rotation that the stick does not
 * ask for. The stick also goes to the output directly through controlGain. The heading hold keeps
 * the angle that the model has turned away from what the stick asked for (the stick asks for up to
 * headingHoldMax), up to headingHoldRange radians either way, and adds headingHoldGain times its
 * share of that range, weighted by enableHeadingHoldMix, so that the model turns back.
 * Software version 1 holds all the time; version 2 lets the heading follow while the stick is off
 * centre and holds the heading that the model has when the stick comes back.
 */
using System;

public class AxisGyro
{
	string name;
	float holdAngle;

	public AxisGyro(string name)
	{
		this.name = name;
	}

	public void reset()
	{
		holdAngle = 0;
	}

	public float updateGyroAxis(float softwareVersion, float dt, float control, float angularVelocity,
		float resolutionMin, float resolutionMax, float headingHoldMax, float headingHoldRange,
		float controlGain, float rateGain, float headingHoldGain, float enableControlMix, float enableHeadingHoldMix)
	{
		float rate = angularVelocity;
		if (Math.Abs(rate) < resolutionMin)
		{
			rate = 0;
		}
		if (rate > resolutionMax)
		{
			rate = resolutionMax;
		}
		if (rate < -resolutionMax)
		{
			rate = -resolutionMax;
		}
		float stick = control * enableControlMix;
		float output = controlGain * control;
		if (resolutionMax > 0)
		{
			output += rateGain * (stick * resolutionMax - rate) / resolutionMax;
		}
		if (enableHeadingHoldMix == 0 || headingHoldRange <= 0)
		{
			holdAngle = 0;
			return output;
		}
		if (softwareVersion == 2 && Math.Abs(stick * resolutionMax) > resolutionMin)
		{
			holdAngle = 0;
		}
		else
		{
			holdAngle += (stick * headingHoldMax - rate) * dt;
		}
		if (holdAngle > headingHoldRange)
		{
			holdAngle = headingHoldRange;
		}
		if (holdAngle < -headingHoldRange)
		{
			holdAngle = -headingHoldRange;
		}
		return output + enableHeadingHoldMix * headingHoldGain * holdAngle / headingHoldRange;
	}
}
