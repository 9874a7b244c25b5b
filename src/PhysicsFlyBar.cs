/*
 * The main rotor's flybar: a weighted bar that keeps its plane in space while the body turns under
 * it, and that its paddles, pitched by the cyclic, tilt. Its X and Z angles (radians) are the
 * bar's tilt against the rotor shaft: the body's turn in each step adds to them, and the bar
 * follows the shaft back, ahead of the cyclic that its paddles get, with a time constant of
 * weightCoef seconds (a heavier bar follows more slowly). PhysicsMainRotor subtracts the angles
 * from the cyclic, so the bar damps the body's turns.
 */
using UnityEngine;

public class PhysicsFlyBar
{
	float xAngle;
	float zAngle;

	// localAngularVelocity: the body's turn in this step (radians, rotor axes); ail and elev: the
	// paddles' cyclic pitch (radians)
	public void updateV3(float fdt, Vector3 localAngularVelocity, float ail, float elev, float weightCoef)
	{
		float follow = 1;
		if (weightCoef > fdt)
		{
			follow = fdt / weightCoef;
		}
		xAngle += localAngularVelocity.x - (xAngle + ail) * follow;
		zAngle += localAngularVelocity.z - (zAngle + elev) * follow;
	}

	public float getXAngle()
	{
		return xAngle;
	}

	public float getZAngle()
	{
		return zAngle;
	}
}
