/*
 * Precomputes a tire friction curve from four shape coefficients (b, c, d, e) into a 1000-entry
 * table sampled every 0.01 of slip, then answers friction lookups by absolute slip without
 * re-evaluating the sin/atan formula.
 */
using UnityEngine;

public class FrictionCurve {

    public float b= 0.714f;
    public float c= 1.4f;
    public float d= 1f;
    public float e= -0.2f;

	public float[] curve = new float[0];

    public FrictionCurve (Vector4 frictionVariables) {
		b = frictionVariables[0];
		c = frictionVariables[1];
		d = frictionVariables[2];
		e = frictionVariables[3];
		
		CreateFrictionArray();
	}
    
    public float GetFriction(float slip) {
        float slipAbs = Mathf.Abs(slip);
        // The table index is truncated |slip|*100, so slip -0.257 reads index 25, the value at
        // slip 0.25; any slip above 9 returns the last entry.
        if (slipAbs > 9.0f) {
            return curve[999];
        } else {
            return curve[(int)(slipAbs * 100.0f)];
        }
        
    }

	private void CreateFrictionArray () {
		curve = new float[1000];
        for (int i=0; i<1000; i++) {
            curve[i] = SetFriction(i * 0.01f);
        }
	}

    private float SetFriction(float slip) {
        float friction = d * Mathf.Sin(c * Mathf.Atan(b * (1 - e) * slip + e * Mathf.Atan(b * slip)));
        return friction;
    }
}
