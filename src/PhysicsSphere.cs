/*
 * A sphere part that inherits all wing behavior, adding nothing.
 */
using UnityEngine;

public class PhysicsSphere : PhysicsWing
{
	public PhysicsSphere()
	{
	}
}
