/*
 * Merges stick input from several sources into channels numbered 1 to 10 and hands one value per
 * logical axis to callers through getAxis. ch is written by setAxis and addAxis, ch1 holds an
 * external controller read through the ControlerData mapping or a MOGA pad, ch2 holds named Unity
 * input axes, and chExt1 holds direct-drive values. ctx.controllerType picks which of these arrays
 * are used. Start registers this object in the context and finds the on-screen sticks, and Update
 * tracks the model type and detects a MOGA pad. getAxis remaps the axis for the control mode, then
 * clamps the value and applies dead band, throttle lock and expo.
 */
using UnityEngine;
using System;
// controller base signals
// -1 not available (aka false)
// 0 .. +1 data
// -1 .. +1 data

using UnityEngine.UI;

public class Controller : MonoBehaviour {

	private Context ctx;

	private Joystick jsL;
	private Joystick jsR;
	/// <summary>
	/// Start position of the throttle stick's Y axis: -1 puts it at the bottom, and it becomes 0
	/// once a MOGA pad is detected.
	/// </summary>
	private float thrStartVal = -1.0f;
	private bool thrCenter;
	public float mogaConnected;

	public float directDrive;

	private static int chNum = 10;
	/// <summary>
	/// Each array has chNum+1 slots so that channels are indexed 1 to chNum; getAxis rejects index
	/// 0 before reading.
	/// </summary>
	public static float [] ch = new float[chNum+1];
	public static float [] ch1 = new float[chNum+1];
	public static float [] ch2 = new float[chNum+1];
	public static float [] chExt1 = new float[chNum+1];

	private float ctrlModeSaved = -999.0f;

	/// <summary>
	/// Curve strength passed to calcExpo. Negative values soften the center: -0.25 turns 0.5 into
	/// about 0.40.
	/// </summary>
	public float expo = -0.25f;
	private bool transModel;
	private int updateCount;

	private ModelControl mc;

	void Start () {
		ctx = Context.getContext ();
		if (ctx == null) {
			return;
		}

		thrStartVal = -1.0f;
		mogaConnected = 0.0f;
		try {
			MogaInput.RegisterInputAxis ("Rudder", (int)MogaInput.GamepadAxis.AXIS_X);
			MogaInput.RegisterInputAxis ("Throttle", (int)MogaInput.GamepadAxis.AXIS_Y);
			MogaInput.RegisterInputAxis ("Aileron", (int)MogaInput.GamepadAxis.AXIS_Z);
			MogaInput.RegisterInputAxis ("Elevator", (int)MogaInput.GamepadAxis.AXIS_RZ);
		} catch (Exception e) {
		}
		ctx.ctl = this;// export this for Joystick use

		// All host channels start at -1, the "not available" value from the header comment, until
		// setAxis writes them.
		ch = new float [chNum+1];	
		for(int i=0;i<chNum+1;i++) {
			ch[i] = -1;
		}
		// LStick and RStick must both exist in the scene. setJoystickParams runs before
		// InitJoystick, the same order Update uses after detecting a MOGA pad.
		GameObject jsLs = GameObject.Find("LStick");
		jsL = jsLs.GetComponent<Joystick>();	

		GameObject jsRs = GameObject.Find("RStick");
		jsR = jsRs.GetComponent<Joystick>();	
		jsL.lockX = false;
		jsL.lockY = false;
		jsR.lockX = false;
		jsR.lockY = false;
		setJoystickParams ();
		jsR.InitJoystick();
		jsL.InitJoystick();

		// Throttle from the named input axes starts at -1. getAxis only overwrites ch2[3] while
		// the throttle axis is non-zero, so otherwise it keeps its last value.
		ch2 [3] = -1.0f;
	}

	/// <summary>
	/// Sets stick centering and start positions for ctx.controlMode: modes 1 and 3 give the right
	/// stick's Y axis thrCenter and thrStartVal, and modes 2 and 4 give them to the left stick. For
	/// a boat or car outside demo mode that is not a transformable model, boat modes 5 and 6 also
	/// lock one axis on each stick.
	/// </summary>
	private void setJoystickParams() {

		if(ctx.controlMode == 1) {
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;

				jsL.startY = 0f;
				jsR.startY = thrStartVal;
			}
		}

		if(ctx.controlMode == 2) {
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;

				jsL.startY = thrStartVal;
				jsR.startY = 0f;
			}
		}

		if(ctx.controlMode == 3) {
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;
				
				jsL.startY = 0f;
				jsR.startY = thrStartVal;
			}
		}

		if(ctx.controlMode == 4) {
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				
				jsL.startY = thrStartVal;
				jsR.startY = 0f;
			}
		}

		if(transModel) {
			// noop
		} else {
			if(ctx.demoMode == 0) {
				if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
					if(ctx.controlModeBoat == 5) {
						if (jsL && jsR) {
							jsL.centerX = true;
							jsL.centerY = true;
							jsL.lockY = true;
							jsR.centerX = true;
							jsR.lockX = true;
							jsR.centerY = thrCenter;
							
							jsL.startY = 0f;
							jsR.startY = thrStartVal;
						}
					}
					if(ctx.controlModeBoat == 6) {
						if (jsL && jsR) {
							jsL.centerX = true;
							jsL.lockX = true;
							jsL.centerY = thrCenter;
							jsR.centerX = true;
							jsR.centerY = true;
							jsR.lockY = true;
							
							jsL.startY = thrStartVal;
							jsR.startY = 0f;
						}
					}
				}
			}
		}
	}

	void Update () {
		updateCount ++;

		if (ctx == null) {
			return;
		}
	
		// transModel is true only when the model's ModelControl reports modelTransCapab above 0;
		// it is recomputed every frame.
		transModel = false;
		if (ctx.model != null) {
			
			mc = ctx.model.GetComponent<ModelControl> ();
			
			if (mc != null) {
				if(mc.modelTransCapab > 0) {
					transModel = true;
				}
			}
		}

		setJoystickParams();

		// MOGA detection is tried only while updateCount is below 60, i.e. on the first 59 frames.
		// A hit sets mogaConnected to 2, which getAxis checks, and re-initializes the sticks with
		// the throttle starting at 0.
		if(mogaConnected == 0.0f) {
			if(updateCount < 60) {
				if (MogaInput.GetControllerState () == MogaInput.ControllerState.CONTROLLER_STATE_CONNECTED) {
					thrStartVal = 0f;
					setJoystickParams();
					jsR.InitJoystick();
					jsL.InitJoystick();
					mogaConnected = 2.0f;
					if(Context.debugFlag) {
						Debug.Log ("Controller: Start: MOGA Controller detected");
					}
				}
			}
		}
	}

	// use this to determine if expo is for all channels are not before being used in Physics.cs
	public float getAxisOld(int ind) {
		// Channel 3 is returned exactly as getAxis gives it. Every other index gets calcExpo with
		// the current expo applied to the getAxis result.
		float f = getAxis (ind);
		if (ind == 3) {
			return f;
		}
		f = calcExpo(expo,f);
		return f;
	}

	public float getAxis(int ind) {
		// Any ind outside 1 to chNum yields 0. Each call also refreshes ch1 and ch2 from their
		// devices before choosing a source.
		if(ind < 1) {
			return 0.0f;
		}
		if(ind > chNum) {
			return 0.0f;
		}
		// Mapped slot i feeds channel i+1: the named axis is read, the center subtracted, the
		// positive or negative factor applied by sign, then the direction. Example: raw 0.6,
		// center 0.1, positive factor 2 and direction -1 give -1.0. An exception ends the loop and
		// leaves the later channels at their old values.
		if (ctx.cd.ctlConnected == 1.0f) {
			try {
				for(int i=0;i<ctx.cd.ctlChanInd.Length;i++) {

					float tmp = Input.GetAxis("" + ctx.cd.ctlChanName[i]);
					tmp = tmp - ctx.cd.ctlChanCenter[i];
					if(tmp > 0.0f) {
						tmp = tmp * ctx.cd.ctlChanPosCoef[i];
					} else {
						tmp = tmp * ctx.cd.ctlChanNegCoef[i];
					}
					tmp = tmp * ctx.cd.ctlChanDir[i];
					
					ch1[i+1] = tmp;
				}

			} catch (Exception ex) {
			}
		}
		// Channels 6 and 7 are forced to -1, the "not available" value.
		ch1 [6] = -1.0f;
		ch1 [7] = -1.0f;

		try {
			// A detected MOGA pad overwrites channels 1 to 4 after the mapped values, with
			// elevator and throttle negated.
			if (mogaConnected == 2.0f) {
				ch1 [1] = MogaInput.GetAxis ("Aileron");
				ch1 [2] = -MogaInput.GetAxis ("Elevator");
				ch1 [3] = -MogaInput.GetAxis ("Throttle");
				ch1 [4] = MogaInput.GetAxis ("Rudder");
			}
		} catch (Exception e) {
		}
		ch2 [1] = Input.GetAxis ("Aileron1");
		// Control modes other than 1 to 4 leave ch2[2] at its previous value.
		if(ctx.controlMode == 2 || ctx.controlMode == 4) {
			ch2 [2] = Input.GetAxis ("Elevator1");// elevator center not set for NG or Auto throttle mode
		} else if(ctx.controlMode == 1 || ctx.controlMode == 3) {
			ch2 [2] = Input.GetAxis ("Elevator1NG");// elevator center not set for NG or Auto throttle mode
		}

		if(ctx.controlMode == 2 || ctx.controlMode == 4) {
			if (Input.GetAxis ("Throttle1NG") != 0.0f) {
				ch2 [3] = Input.GetAxis ("Throttle1NG");
			}
		} else if(ctx.controlMode == 1 || ctx.controlMode == 3) {
			if (Input.GetAxis ("Throttle1") != 0.0f) {
				ch2 [3] = Input.GetAxis ("Throttle1");
			}
		}

		ch2[4] = Input.GetAxis ("Rudder1");
		ch2 [6] = -1.0f;
		ch2 [7] = -1.0f;

		// For boats and cars, mode 5 clears channels 1 and 3 and mode 6 clears 2 and 4. Unlike ch1
		// below, ch2 is cleared regardless of demo mode or transModel.
		if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
			if(ctx.controlModeBoat == 5) {
				ch2[1] = 0.0f;
				ch2[3] = 0.0f;
			}
			if(ctx.controlModeBoat == 6) {
				ch2[2] = 0.0f;
				ch2[4] = 0.0f;
			}
		}

		if(transModel) {
			// noop
		} else {
			if(ctx.demoMode == 0) {
				if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
					if(ctx.controlModeBoat == 5) {
						ch1[1] = 0.0f;
						ch1[3] = 0.0f;
					}
					if(ctx.controlModeBoat == 6) {
						ch1[2] = 0.0f;
						ch1[4] = 0.0f;
					}
				}
			}
		}

		float f = 0.0f;
		// indCh maps the logical axis to a channel for the control mode. For example, in mode 1 a
		// request for axis 2 reads channel 3, and axis 3 reads channel 2.
		int indCh = ind;
		if(ctx.controlMode == 1) {
			if(ind == 1) indCh = 1;// aileron
			if(ind == 2) indCh = 3;// throttle
			if(ind == 3) indCh = 2;// elevator
			if(ind == 4) indCh = 4;// rudder
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;
				
				
				jsL.startY = 0f;
				jsR.startY = thrStartVal;
			}
		}

		if(ctx.controlMode == 2) {
			if(ind == 1) indCh = 1;// aileron
			if(ind == 2) indCh = 2;// elevator
			if(ind == 3) indCh = 3;// throttle
			if(ind == 4) indCh = 4;// rudder
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				
				jsL.startY = thrStartVal;
				jsR.startY = 0f;
			}
		}
		
		if(ctx.controlMode == 3) {
			if(ind == 1) indCh = 4;// rudder
			if(ind == 2) indCh = 3;// throttle
			if(ind == 3) indCh = 2;// elevator
			if(ind == 4) indCh = 1;// aileron
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = true;
				jsR.centerX = true;
				jsR.centerY = thrCenter;
				jsL.startY = 0f;
				jsR.startY = thrStartVal;
			}
		}
		
		if(ctx.controlMode == 4) {
			if(ind == 1) indCh = 4;// rudder
			if(ind == 2) indCh = 2;// elevator
			if(ind == 3) indCh = 3;// throttle
			if(ind == 4) indCh = 1;// aileron
			if (jsL && jsR) {
				jsL.centerX = true;
				jsL.centerY = thrCenter;
				jsR.centerX = true;
				jsR.centerY = true;
				
				jsL.startY = thrStartVal;
				jsR.startY = 0f;
			}
		}
		
		// Boat and car modes 5 and 6 reuse the mappings of modes 1 and 4, but only outside demo
		// mode and for models that are not transformable.
		if(transModel) {
			// noop
		} else {
			if(ctx.demoMode == 0) {
				if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
					if(ctx.controlModeBoat == 5) {
						if(ind == 1) indCh = 1;// aileron
						if(ind == 2) indCh = 3;// throttle
						if(ind == 3) indCh = 2;// elevator
						if(ind == 4) indCh = 4;// rudder
						if (jsL && jsR) {
							jsL.centerX = true;
							jsL.centerY = true;
							jsR.centerX = true;
							jsR.centerY = thrCenter;
							
							
							jsL.startY = 0f;
							jsR.startY = thrStartVal;
						}
					}
				}
			}

			if(ctx.demoMode == 0) {
				if(ctx.mType == Context.M_BOAT || ctx.mType == Context.M_CAR) {
					if(ctx.controlModeBoat == 6) {
						if(ind == 1) indCh = 4;// rudder
						if(ind == 2) indCh = 2;// elevator
						if(ind == 3) indCh = 3;// throttle
						if(ind == 4) indCh = 1;// aileron
						if (jsL && jsR) {
							jsL.centerX = true;
							jsL.centerY = thrCenter;
							jsR.centerX = true;
							jsR.centerY = true;
							
							jsL.startY = thrStartVal;
							jsR.startY = 0f;
						}
					}
				}
			}
		}

		//
		//controllerType
		// 0	both host and controller as selected
		// 1	controller only
		// 2	host only

		if(ctx.controllerType == 0.0f) {
			// Type 0 sums the host and controller channels, so the value can exceed 1 until the
			// clamp below.
			f = ch[indCh] + ch1[indCh];
		}
		
		if(ctx.controllerType == 1.0f) {
			f = ch1[indCh];
		}
		
		if(ctx.controllerType == 2.0f) {
			f = ch2[indCh];
		}

		// direct drive of the main channels
		if(directDrive == 1.0f) {
			// Direct drive replaces channels 1 to 4 with chExt1 whatever controllerType selected;
			// other channels pass through unchanged.
			if(indCh >= 1 && indCh <= 4) {
				f = chExt1 [indCh];
			}
		}

		if(f > 1.0f) {
			f = 1.0f;
		}
		if(f < -1.0f) {
			f = -1.0f;
		}

		// Values strictly inside ±deadBand become 0: with a dead band of 0.05, 0.04 gives 0 but
		// 0.05 is kept.
		if(ctx.deadBand > 0.0f) {
			if(f < ctx.deadBand && f > -ctx.deadBand) {
				f = 0.0f;
			}
		}

		// The lock tests logical index 3, not the remapped channel, and returns lockThrVal without
		// clamp, dead band or expo.
		if (lockThrFlag == 1.0f) {
			if(ind == 3) {
				return lockThrVal;
			}
		}

		if(ind != 3) {
			f = calcExpo (expo, f);
		}

		return f;
	}

	/// <summary>
	/// When lockThrFlag is exactly 1, getAxis returns lockThrVal for axis 3. LockThrottle sets both
	/// fields and isLocked reports the flag.
	/// </summary>
	private float lockThrFlag;
	private float lockThrVal = -1;

	public void LockThrottle(float thrVal, float thrFlag) {
		lockThrVal = thrVal;
		lockThrFlag = thrFlag;
	}
	public bool isLocked() {
		if (lockThrFlag == 1.0f) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Shapes a value in -1..1 symmetrically around 0. The magnitude is raised to 1-expo when expo
	/// is positive, or to 1/(1+expo) otherwise, and the sign is then restored. Capping expo at
	/// ±0.95 keeps the exponent from reaching 0 and the divisor from reaching 0. Example: expo
	/// -0.25 and value -0.5 give -(0.5^1.333) ≈ -0.40, and expo 0 returns the value unchanged.
	/// </summary>
	public static float calcExpo (float expo, float value) {

		float sign = 1.0f;
		if(value < 0.0f) {
			sign = -1.0f;
			value = -value;
		}

		float norm = 0.0f;
		if(expo > 0.0f) {	// toward the expo center, linear range

			if(expo >= 0.95f) {
				expo = 0.95f;
			}

			// A zero magnitude gives Log of negative infinity, and Exp of that is 0, so 0 maps to
			// 0.
			norm = (float)Math.Exp ((1.0f - expo) * Math.Log(value));
			// norm != norm is true only for NaN, and then the plain magnitude is used instead.
			if(norm != norm) {
				norm = value;
			}
			return norm * sign;

		} else {			// toward the endpoints, linear range
			if(expo < -0.95f) {
				expo = -0.95f;
			}
			norm = (float)Math.Exp (Math.Log(value)/(1.0f + expo));

			if(norm != norm) {
				norm = value;
			}
			return norm * sign;
		}
	}

	public void setAxis(int i, float f) {
		// Clamps f to -1..1 before writing a host channel; indices outside 1 to chNum are ignored.
		if(f > 1.0f) {
			f = 1.0f;
		}
		if(f < -1.0f) {
			f = -1.0f;
		}

		if(i < 1) {
			return;
		}

		if(i > chNum) {
			return;
		}

		ch[i] = f;
	}

	public void addAxis(int i, float f) {
		if(f > 1.0f) {
			f = 1.0f;
		}
		if(f < -1.0f) {
			f = -1.0f;
		}

		if(i < 1) {
			return;
		}

		if(i > chNum) {
			return;
		}
		
		// Only the added amount is clamped, not the sum: 0.8 plus 0.5 stores 1.3, which getAxis
		// later clamps to 1.
		ch[i] = ch[i] + f;
	}
}
