/*
 * Sets a propeller's blade pitch from a control input on every physics step. Init reads the input
 * channel, name and type from parameters. findControllingPart then links the first part whose name
 * and type both match. FixedUpdate reads that part's value on the chosen channel and maps it onto
 * the min–max pitch range. Until a part is linked, pitchControl stays 0, so the pitch sits at the
 * middle of its range.
 */
using UnityEngine;


public class PhysicsTailRotor : PhysicsProp
{
	internal ControlDataInterface controllingPartPitch = null;

	internal float pitchControl = 0f;
	internal float inputPitchChanel = 1f;
	internal string inputPitchName = "none";
	internal string inputPitchType = "none";

	public PhysicsTailRotor () {
		type = "tailrotor";
		name = "noname";
	}

	public PhysicsTailRotor(string t, string n) : base (t, n)
	{
		type = t;
		name = n;

	}
	
	// Use this for initialization
	void Start () {
		base.Start();

	}
	
	public override void Init () {
		base.Init();
		inputPitchChanel = pr.getParamNum(inputPitchChanel, "inputPitchChanel");
		inputPitchName = pr.getParamVal(inputPitchName, "inputPitchName");
		inputPitchType = pr.getParamVal(inputPitchType, "inputPitchType");


		if (debug == 1f) {
			Debug.Log ("PhysicsTailRotor: Init " + name);
		}
	}



	public override void findControllingPart (ControlDataInterface[] parts) 
	{
		base.findControllingPart(parts);
		if (debug == 1) {
			Debug.Log("PhysicsTailRotor: findControllingPart: " + name + " looks for " + inputPitchName + " " + inputPitchType);
		}

		if (parts == null) {
			return;
		}

		for(int i = 0; i < parts.Length; ++i)
		{

			// Both name and type must match, and the break keeps the first match.
			if (parts[i].name == inputPitchName && parts[i].type == inputPitchType) {
				controllingPartPitch = parts[i];
				

				if (debug == 1) {
					Debug.Log("tail rotor control found: tr name=" + name + " inputPitchName=" + inputPitchName+ " inputPitchType=" + inputPitchType);
				}
				
				break;
				
			}
			
		}
	}



	// Called on every physics step
	public void FixedUpdate () {
		base.FixedUpdate ();


		if(controllingPartPitch != null)
		{
			// Without a linked part, pitchControl keeps its last value.
			pitchControl = controllingPartPitch.getControlData(inputPitchChanel);
			if (debug == 2.0) {
				Debug.Log ("tail rotor name="+ name +" pitchControl=" + pitchControl);
			}
		}





		// This maps -1..1 onto 0..1. For example, -1 gives 0 (minimum pitch), 0 gives 0.5
		// (midpoint) and 1 gives 1 (maximum pitch). Inputs outside -1..1 are not clamped and push
		// the pitch past its limits.
		float up = ( pitchControl + 1.0f) * 0.5f;

		propPitchDegree = propPitchDegreeMin + (propPitchDegreeMax - propPitchDegreeMin) * up;
		

		if (debug == 2.0) {
			Debug.Log ("tail rotor name="+ name +" propPitchDegree=" + propPitchDegree + " inputPitchName=" + inputPitchName+ " inputPitchType=" + inputPitchType);
		}


	}
}
