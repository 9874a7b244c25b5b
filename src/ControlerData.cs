/*
 * Stores, for four controller slots, a source axis index, direction, positive and negative scale
 * factors, center offset and input axis name, plus a connected flag. toString writes the numeric
 * fields as space-separated text, and fromString reads them back and rebuilds the names from the
 * indices.
 */
using UnityEngine;

public class ControlerData {
	/// <summary>
	/// Static fields are initialized before instance fields, so ind is already 4 here and each
	/// array has four slots.
	/// </summary>
	public int [] ctlChanInd = new int [ind];
	public float [] ctlChanDir = new float [ind];
	public float [] ctlChanPosCoef = new float[ind];
	public float [] ctlChanNegCoef = new float[ind];
	public float [] ctlChanCenter = new float[ind];
	public string [] ctlChanName = new string[ind];
	private static int ind = 4;

	public float ctlConnected;
	public void initCtlChans() {
		for(int i=0;i<ctlChanInd.Length;i++) {
			ctlChanInd[i] = i;
			ctlChanDir[i] = 1.0f;
			ctlChanPosCoef[i] = 1.0f;
			ctlChanNegCoef[i] = 1.0f;
			ctlChanCenter[i] = 0.0f;
            ctlChanName[i] = "*X" + (i + 1);
		}
	}

	public string getKey() {
		return "GamePadData";
	}

	public void debug() {
		string s = string.Empty;
		for(int i=0;i<ind;i++) {
			s = " " + ctlChanInd[i] + " " + ctlChanDir[i] + " " + ctlChanPosCoef[i] + " " + ctlChanNegCoef[i] + " " + ctlChanCenter[i] + " " + ctlChanName[i];
		}
	}

    //size  4*5 = 20
	public string toString() {
		string s = string.Empty;
		for(int i=0;i<ind;i++) {
			s = s + " " + ctlChanInd[i] + " " + ctlChanDir[i] + " " + ctlChanPosCoef[i] + " " + ctlChanNegCoef[i] + " " + ctlChanCenter[i];
		}
		debug();
		return s;
	}

	public void fromString(string s) {
		if(s == null) {
			return;
		}
		try {
			s=s.Trim();
			string [] sa = s.Split(' ');

			// The input must split into exactly 20 tokens, or nothing changes. If a parse fails,
			// the error is logged and the slots parsed before it stay overwritten.
			if(sa.Length == 5*ind) {
				for(int i=0;i<ind;i++) {
					ctlChanInd[i] = int.Parse(sa[i*5+0]);
					ctlChanDir[i] = float.Parse(sa[i*5+1]);
					ctlChanPosCoef[i] = float.Parse(sa[i*5+2]);
					ctlChanNegCoef[i] = float.Parse(sa[i*5+3]);
					ctlChanCenter[i] = float.Parse(sa[i*5+4]);
				}
				for(int i=0;i<ind;i++) {
					//need this because we save the names for unity interpretation
					ctlChanName[i] = "X" + (ctlChanInd[i] + 1);
				}
			}
			debug();
		} catch (System.Exception e) {
			Debug.Log(e.Message);
		}
	}
}
