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
		return (float) Math.Atan(pitchInch / (diamInch * Math.PI));
	}
	/// <summary>
	/// Example: diameter 10 and pitch 31.4159 give atan(1), so 45 degrees.
	/// </summary>
	public static float getPitchDegree(float diamInch, float pitchInch)
	{
		var r = (float) Math.Atan(pitchInch / (diamInch * Math.PI));
		return (float) (180.0 * (r / Math.PI));
	}
	public static float getPitchInch(float diamInch, float degree)
	{
		var rad = (float) (degree / 180.0f * Math.PI);
		return (float) (Math.Tan(rad) * diamInch * Math.PI);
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
		var zeroPitch = PropCalc.getPropPitchInch(speed, rpm);
		return pitchInch - zeroPitch;
	}
	public float getRelativePropPitchDeg(float diam, float pitchDeg, float rpm, float speed)
	{
		var zeroPitch = PropCalc.getPropPitchInch(speed, rpm);
		var zeroPitchDeg = PropCalc.getPitchDegree(diam, zeroPitch);
		return pitchDeg - zeroPitchDeg;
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
		 return (speedMs / (rpm / 60.0f)) * 39.37f;
	}
	public static float getPropThrustNt(float diamInch, float deg, float rpm, float propLiftAdjustment, float propSpeedMs, Airfoil wing)
	{
		diamInch *= 0.75f;
		float coef = 0.000000000050835492f;
		// Magnitude grows with the square of RPM and the fourth power of the scaled diameter.
		var f = (((propLiftAdjustment * coef) * rpm) * rpm) * diamInch * diamInch * diamInch * diamInch;
		var zeroPitch = PropCalc.getPropPitchInch(propSpeedMs, rpm);
		var zeroPitchDeg = PropCalc.getPitchDegree(diamInch, zeroPitch);
		var attackDeg = deg - zeroPitchDeg;
		 var zeroPitchRad = zeroPitchDeg * (float) Math.PI / 180.0f;
		// Lift is projected through the cosine of the inflow angle and drag through its sine, so
		// drag reduces thrust more as the inflow angle rises.
		var liftPart = (float) Math.Cos(zeroPitchRad) * wing.computeLiftCoef(attackDeg) * f;
		var dragPart = -(float) Math.Sin(zeroPitchRad) * (wing.computeDragCoef(attackDeg) * f);
		f = liftPart + dragPart;
		if (rpm < 0)
		{
			f = -f;
		}
		if (float.IsInfinity(f))
		{
			f = 0.0f;
		}
		return f;
	}
	public static float getPropTorque(float diamInch, float deg, float rpm, float propDragAdjustment, float propInducedDragAdjustment, float propSpeedMs, Airfoil wing)
	{
		diamInch *= 0.75f; // blade = 3/4 radius
		float coef = 0.000000000050835492f;
		float f = ((propDragAdjustment * coef) * rpm * rpm) * diamInch * diamInch * diamInch * diamInch;
		var zeroPitch = PropCalc.getPropPitchInch(propSpeedMs, rpm);
		var zeroPitchDeg = PropCalc.getPitchDegree(diamInch, zeroPitch);
		var attackDeg = deg - zeroPitchDeg;
		var zeroPitchRad = zeroPitchDeg * (float) Math.PI / 180.0f;
		float induced = 0;
		// Induced drag is skipped at or below 60 rpm, where the rpm² divisor would make it blow
		// up.
		if (Math.Abs(rpm) > 60) {
			induced = f * 2 * 100000000 * 0.1f * propInducedDragAdjustment / (rpm * rpm * diamInch * diamInch) ;
		}
		var projRad = zeroPitchRad;
		// With an inflow angle under 5 degrees, the blade angle is used for the projection
		// instead.
		if (Math.Abs(zeroPitchDeg) < 5) {
			projRad = deg * (float) Math.PI / 180.0f;
		}
		var liftPart = (float) Math.Sin(projRad) * wing.computeLiftCoef(attackDeg) * f;
		var dragPart = (float) Math.Cos(projRad) * wing.computeDragCoef(attackDeg) * f;
		var force = liftPart + dragPart;

		force += induced;
		// Below 360 rpm with airflow over 1 m/s, the aerodynamic result is replaced by a
		// windmilling term; example: deg 20 and 9 m/s give 2.1·20·9/90 = 4.2, negated to -4.2 for
		// forward airspeed.
		if (Math.Abs(rpm) <360 && Math.Abs(propSpeedMs) > 1)
		{
			force = 2.1f * deg * Math.Abs(propSpeedMs) / 90;
			if (propSpeedMs > 0) {
				force = -force;
			}
		}
		// Reverse rotation flips the sign only below -360 rpm, leaving the windmilling case as it
		// was set.
		if (rpm < -360)
		{
			force = -force;
		}
		float forceLb = force / 4.4394f;
		float radiusInch = diamInch / 2.0f;
		f = forceLb * (radiusInch / 12.0f);
		if (float.IsInfinity(f))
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
