/*
 * Lift and drag coefficients of a wing section over the whole circle of angles of attack (degrees,
 * -180..180). NACA 0009, 0012 and 0015 are built in (index 0, 1, 2): a standard model of a
 * symmetric section, with a lift slope of 0.11 per degree and drag CD0 + k*CL^2 while the flow is
 * attached, blended past the stall into a flat plate (CL = sin 2a, CD = 2 sin^2 a), and the same
 * attached flow, with an earlier stall, when the trailing edge meets the air (near 180 degrees).
 * Any other section is read by readAirfoils from "<name>.txt" in the model's folder: one row a line,
 * "angle CL CD" (angle of attack in degrees, rows from -180 to 180; other lines are skipped); such
 * a section is index 3, and a file that can't be read leaves NACA 0009 in use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Airfoil
{
	static string[] builtInNames = { "NACA-0009", "NACA-0012", "NACA-0015" };
	// stall angle (degrees) and zero-lift drag of the built-in sections at model Reynolds numbers
	static float[] stallDeg = { 9f, 11f, 12f };
	static float[] zeroLiftDrag = { 0.010f, 0.011f, 0.012f };
	const float liftSlope = 0.11f;
	const float inducedCoef = 0.0125f;
	const float flatPlateDrag = 2.0f;

	int index = 0;
	float[] angles;
	float[] lifts;
	float[] drags;

	public void readAirfoils(string appDataPath, string modelDirName, string name)
	{
		index = Array.IndexOf(builtInNames, name);
		if (index >= 0)
		{
			return;
		}
		index = 0;
		string[] lines = FileUtils.ReadAllLines(appDataPath, modelDirName, name + ".txt");
		if (lines == null)
		{
			Debug.Log("Airfoil: " + name + ".txt not found in " + modelDirName + ", using " + builtInNames[0]);
			return;
		}
		List<float[]> rows = new List<float[]>();
		foreach (string line in lines)
		{
			string[] s = line.Split(new char[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			float a, l, d;
			if (s.Length >= 3
				&& float.TryParse(s[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
				&& float.TryParse(s[1], NumberStyles.Float, CultureInfo.InvariantCulture, out l)
				&& float.TryParse(s[2], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				rows.Add(new float[] { a, l, d });
			}
		}
		if (rows.Count < 2)
		{
			Debug.Log("Airfoil: no data rows in " + name + ".txt, using " + builtInNames[0]);
			return;
		}
		rows.Sort((x, y) => x[0].CompareTo(y[0]));
		angles = new float[rows.Count];
		lifts = new float[rows.Count];
		drags = new float[rows.Count];
		for (int i = 0; i < rows.Count; i++)
		{
			angles[i] = rows[i][0];
			lifts[i] = rows[i][1];
			drags[i] = rows[i][2];
		}
		index = 3;
	}

	// PropCalc: the section chosen by readAirfoils, angle of attack in degrees
	public float computeLiftCoef(float deg)
	{
		return index == 3 ? interpolate(lifts, deg) : liftCoef(deg, index);
	}

	public float computeDragCoef(float deg)
	{
		return index == 3 ? interpolate(drags, deg) : dragCoef(deg, index);
	}

	// PhysicsWing, built-in sections: angle of attack 0..90 degrees
	public float getLiftCoefV3(float deg, int ind)
	{
		return liftCoef(deg, ind);
	}

	public float getDragCoefV3(float deg, int ind)
	{
		return dragCoef(deg, ind);
	}

	// PhysicsWing, read sections: its attackAngle is 180 less the angle of attack (-180 less it when
	// negative), so a head-on flow comes as +-180
	public float getLiftCoefV4(float attackAngle, int ind)
	{
		float deg = (attackAngle >= 0 ? 180 : -180) - attackAngle;
		return index == 3 ? interpolate(lifts, deg) : liftCoef(deg, index);
	}

	public float getDragCoefV4(float attackAngle, int ind)
	{
		float deg = (attackAngle >= 0 ? 180 : -180) - attackAngle;
		return index == 3 ? interpolate(drags, deg) : dragCoef(deg, index);
	}

	static float wrap(float deg)
	{
		deg = deg % 360;
		if (deg > 180) deg -= 360;
		if (deg < -180) deg += 360;
		return deg;
	}

	float interpolate(float[] values, float deg)
	{
		deg = wrap(deg);
		int n = angles.Length;
		if (deg <= angles[0]) return values[0];
		if (deg >= angles[n - 1]) return values[n - 1];
		int i = 1;
		while (angles[i] < deg) i++;
		float f = (deg - angles[i - 1]) / (angles[i] - angles[i - 1]);
		return values[i - 1] + (values[i] - values[i - 1]) * f;
	}

	// weights of the attached flow: leading edge first (front) and trailing edge first (back)
	static void attached(float a, int ind, out float front, out float back)
	{
		front = 1 / (1 + (float)Math.Exp(a - stallDeg[ind]));
		back = 1 / (1 + (float)Math.Exp(180 - a - (stallDeg[ind] - 3)));
	}

	static float liftCoef(float deg, int ind)
	{
		if (ind < 0 || ind > 2) ind = 0;
		deg = wrap(deg);
		float a = Math.Abs(deg);
		float front, back;
		attached(a, ind, out front, out back);
		float plate = (float)Math.Sin(2 * a * Mathf.Deg2Rad);
		float cl = front * liftSlope * a - back * liftSlope * (180 - a) + (1 - front - back) * plate;
		return deg < 0 ? -cl : cl;
	}

	static float dragCoef(float deg, int ind)
	{
		if (ind < 0 || ind > 2) ind = 0;
		float a = Math.Abs(wrap(deg));
		float front, back;
		attached(a, ind, out front, out back);
		float s = (float)Math.Sin(a * Mathf.Deg2Rad);
		float clFront = liftSlope * a, clBack = liftSlope * (180 - a);
		return front * (zeroLiftDrag[ind] + inducedCoef * clFront * clFront)
			+ back * (2 * zeroLiftDrag[ind] + inducedCoef * clBack * clBack)
			+ (1 - front - back) * flatPlateDrag * s * s;
	}
}
