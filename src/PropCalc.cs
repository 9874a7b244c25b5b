/*
 * Static helpers that turn propeller geometry, RPM and airspeed into pitch angles, thrust, torque
 * and power, plus unit conversions. Pitch is handled in inches or as a blade angle with atan(pitch
 * / (π·diameter)). getPropPitchInch gives the pitch the airspeed alone would need at a given RPM.
 * The thrust and torque methods subtract that inflow angle from the blade angle to get an angle of
 * attack, then ask the Airfoil for lift and drag coefficients.
 */
using System;
using UnityEngine;
public class PropCalc
{
	public PropCalc()
	{
	}
	public static float getPitchRad(float diamInch, float pitchInch)
	{
		var r = (float) Math.Atan(pitchInch / (diamInch * Math.PI));
		return r;
	}
	/// <summary>
	/// Example: diameter 10 and pitch 31.4159 give atan(1), so 45 degrees.
	/// </summary>
	public static float getPitchDegree(float diamInch, float pitchInch)
	{
		var r = (float) Math.Atan(pitchInch / (diamInch * Math.PI));
		r = (float) (180.0 * (r / Math.PI));
		return r;
	}
	public static float getPitchInch(float diamInch, float degree)
	{
		var f1 = (float) (degree / 180.0f * Math.PI);
		var r = (float) (Math.Tan(f1) * diamInch * Math.PI);
		return r;
	}
	/// <summary>
	/// Maps an angle to 0..1 and, when a curve is given, reads it by linear interpolation over
	/// evenly spaced entries; example: with 3 entries and inp 0.75, r = 1.5, ra = 1, giving
	/// curve[1] + (curve[2] - curve[1]) * 0.5.
	/// </summary>
	public static float getCoefLift(float inp, float[] curve)
	{
		// inp 0..pi/2 out 0..1
		inp = inp * 2.0f / (float) Math.PI;
        if (inp > 1.0f)
        {
            inp = 1.0f;
        }
        if (inp < 0.0f)
        {
            inp = 0.0f;
        }
		if (curve == null)
		{
			return inp;
		}
		var num = curve.Length;
		if (num == 0)
		{
			return inp;
		}
		if (num == 1)
		{
			inp = curve[0];
		}
		else
		{
			var r = inp * (num - 1);
			var ra = (int) Math.Floor(r);
			// At inp exactly 1, ra equals the last index, so curve[ra + 1] would be out of range;
			// the last entry is returned instead.
			if (ra == num - 1)
			{
				inp = curve[num - 1];
			}
			else
			{
				inp = curve[ra] + ((curve[ra + 1] - curve[ra]) * (r - ra));
			}
		}
		return inp;
	}
	public float getRelativePropPitch(float pitchInch, float rpm, float speed)
	{
		var r = PropCalc.getPropPitchInch(speed, rpm);
		var r2 = pitchInch - r;
		return r2;
	}
	public float getRelativePropPitchDeg(float diam, float pitchDeg, float rpm, float speed)
	{
		var f = PropCalc.getPropPitchInch(speed, rpm);
		var r = PropCalc.getPitchDegree(diam, f);
		var f2 = pitchDeg - r;
		return f2;
	}
	public static float getPropSpeedMS(float pitchInch, float rpm)
	{
		 var f = (pitchInch * rpm) * 0.000947f;
		 f *= 0.44704f;
		 return f;
	}
    public static float getPropPitchInch(float speedMs, float rpm)
    {
		 // Near-zero RPM would divide by zero, so a large signed pitch is returned, with its sign
		 // taken from the airspeed.
		 if (Math.Abs(rpm) < 0.1f) {
			 if (speedMs >= 0) {
				 return 1000;
			 }
			 return -1000;
		 }
		 // Example: 20 m/s at 6000 rpm is 0.2 per revolution, times 39.37, giving 7.874.
		 var p = (speedMs / (rpm / 60.0f)) * 39.37f;
		 return p;
	}
	public static float getPropThrustNt(float diamInch, float deg, float rpm, float propLiftAdjustment, float propSpeedMs, Airfoil wing)
	{
		diamInch *= 0.75f;
		float f1 = 0.000000000050835492f;
		// Magnitude grows with the square of RPM and the fourth power of the scaled diameter.
		var f = (((propLiftAdjustment * f1) * rpm) * rpm) * diamInch * diamInch * diamInch * diamInch;
		var f2 = PropCalc.getPropPitchInch(propSpeedMs, rpm);
		var pd = PropCalc.getPitchDegree(diamInch, f2);
		var r = deg - pd;
		 var r3 = pd * (float) Math.PI / 180.0f;
		// Lift is projected through the cosine of the inflow angle and drag through its sine, so
		// drag reduces thrust more as the inflow angle rises.
		var f3 = (float) Math.Cos(r3) * wing.computeLiftCoef(r) * f;
		var f4 = -(float) Math.Sin(r3) * (wing.computeDragCoef(r) * f);
		var f5 = f3 + f4;
		f = f5;
		if (rpm < 0)
		{
			f = -f;
		}
		if ((float.IsInfinity(f)))
		{
			f = 0.0f;
		}
		return f;
	}
	public static float getPropTorque(float diamInch, float deg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing)
	{
		diamInch *= 0.75f; // blade = 3/4 radius
		float f1 = 0.000000000050835492f;
		float f = ((propDragAdjustment * f1) * rpm * rpm) * diamInch * diamInch * diamInch * diamInch;
		var f22 = PropCalc.getPropPitchInch(propSpeedMs, rpm);
		var pd = PropCalc.getPitchDegree(diamInch, f22);
		var f2 = deg - pd;
		var f21 = pd * (float) Math.PI / 180.0f;
		float induced = 0;
		// Induced drag is skipped at or below 60 rpm, where the rpm² divisor would make it blow
		// up.
		if (Math.Abs(rpm) > 60) {
			induced = f * 2 * 100000000 * 0.1f * propInducedDragAdjustment / (rpm * rpm * diamInch * diamInch) ;
		}
		var fp = f21;
		// With an inflow angle under 5 degrees, the blade angle is used for the projection
		// instead.
		if (Math.Abs(pd) < 5) {
			fp = deg * (float) Math.PI / 180.0f;
		}
		var f3 = (float) Math.Sin(fp) * wing.computeLiftCoef(f2) * f;
		var f4 = (float) Math.Cos(fp) * wing.computeDragCoef(f2) * f;
		var f5 = f3 + f4;

		f5 += induced;
		// Below 360 rpm with airflow over 1 m/s, the aerodynamic result is replaced by a
		// windmilling term; example: deg 20 and 9 m/s give 2.1·20·9/90 = 4.2, negated to -4.2 for
		// forward airspeed.
		if (Math.Abs(rpm) <360 && Math.Abs(propSpeedMs) > 1)
		{
			f5 = 2.1f * deg * Math.Abs(propSpeedMs) / 90;
			if (propSpeedMs > 0) {
				f5 = -f5;
			}
		}
		// Reverse rotation flips the sign only below -360 rpm, leaving the windmilling case as it
		// was set.
		if (rpm < -360)
		{
			f5 = -f5;
		}
		f = f5;
		float f6 = f / 4.4394f;
		float f7 = diamInch / 2.0f;
		f = f6 * (f7 / 12.0f);
		if ((float.IsInfinity(f)))
		{
			f = 0.0f;
		}
		return f;
	}
	public static float getPropHP(float diamInch, float pitchDeg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing)
	{
		var f = PropCalc.getPropTorque(diamInch, pitchDeg, rpm, propDragAdjustment, propInducedDragAdjustment, propSpeedMs, wing);
		return (f * rpm) / 5252.0f;
	}
	public static float getHPFromTorque(float t, float rpm)
	{
		return (t * rpm) / 5252.0f;
	}
	public static float getTorqueFromHP(float hp, float rpm)
	{
		// Any RPM below 0.1, negative RPM included, returns zero torque rather than dividing.
		if (rpm < 0.1f)
		{
			return 0;
		}
		return hp * 5252 / rpm;
	}
	public static float getNtFromLb(float l)
	{
		return l * 4.445213f;
	}
	public static float getLbFromNt(float n)
	{
		return n / 4.445213f;
	}
   public static float debug = 0;
}
