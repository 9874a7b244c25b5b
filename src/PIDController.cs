/*
 * Discrete PID loop whose integral is clamped and whose derivative acts on the measured position,
 * not the error, and is subtracted.
 */
using UnityEngine;

public class PIDController {

 	float dState;
	float iState;

	/// <summary>
	/// These bound iState itself, so with iGain 0.01 the integral term never exceeds 0.01 in size.
	/// </summary>
	public float iMax = 1;
	public float iMin = -1;
	public float iGain = 0.01f;
	public float pGain = 0.5f;
	public float dGain = 0.2f;

    public PIDController() {    
    }
	
    public void reset() {
	   dState = 0;
	   iState = 0;
    }

    /// <summary>
    /// Example with the defaults after reset: error 2 and position 0.5 give 1 + 0.01 - 0.1 = 0.91.
    /// Both update methods share the same state.
    /// </summary>
    public float updatePID(float error, float position) {
	  float pTerm,dTerm, iTerm;
	  float retVal=0;
	pTerm = pGain * error;
	
	// calculate the integral state with appropriate limiting
        iState += error;
        if (iState >iMax) iState = iMax;
	else if (iState < iMin) iState = iMin;
	iTerm = iGain * iState;
	
	// calculate the difference between the current position and the previous position.
	dTerm = dGain * (position - dState);
	dState = position;
	
	retVal =  pTerm + iTerm - dTerm;
        
        return retVal;
    }

    public float updatePID1(float error, float position) {
	  float pTerm,dTerm, iTerm;
	  float retVal=0;
	pTerm = pGain * error;
	
	// calculate the integral state with appropriate limiting
        iState += error;
        if (iState >iMax) iState = iMax;
	else if (iState < iMin) iState = iMin;
	iTerm = iGain * iState;
	
	// calculate the difference between the current position and the previous position.
	dTerm = dGain * (position - dState);
	dState = position;
	
	retVal =  pTerm + iTerm - dTerm;
    // Same steps as updatePID, but the output is clamped to [-1, 1].
    if(retVal>1)
      retVal = 1;
    if(retVal<-1)
      retVal = -1;
    return retVal;
    }}
