/*
 * The parameters of one part of a model (or of the model itself): lines of "key value..." as in
 * GameItem, read into a table. The getters work as GameItem's, except that an index past the
 * values given, like a missing key, gives the default, so that readers of lists (SimMotor's
 * power curve) find where the values end by P_ERR. Lines added later replace earlier keys, so a
 * model's own lines override its template's.
 */
using UnityEngine;
using System.Collections;

public class ParamsRecord
{
	public const float P_ERR = -99999f;

	public float T_DUMMYSURFACE = 1;
	public float T_DUMMYPROP = 2;
	public float pType;

	private Hashtable paramsHT = new Hashtable();

	public ParamsRecord() {
	}

	public ParamsRecord(string[] lines) {
		addLines(lines);
	}

	public void addLines(string[] lines) {
		if(lines == null) {
			return;
		}
		for(int i=0; i<lines.Length; i++) {
			string s = lines[i];
			if(s == null) continue;
			s = s.Trim();

			int commntInd = s.IndexOf("//");
			if(commntInd == 0) { continue;}
			if(commntInd > 0) s = s.Substring(0, commntInd);

			char[] charSplitters = new char[] { ' ', '\t' };
			string[] l = s.Split(charSplitters, System.StringSplitOptions.RemoveEmptyEntries);
			if(l == null || l.Length < 2) continue;

			string[] vals = new string[l.Length-1];
			for(int j=0; j<vals.Length; j++) {
				vals[j] = l[j+1];
			}

			paramsHT[l[0]] = vals;
		}
	}

	public void addRecord(ParamsRecord r) {
		foreach(DictionaryEntry e in r.paramsHT) {
			paramsHT[e.Key] = e.Value;
		}
	}

	public float getParamNum(float dfl, string key) {
		return getParamNum(dfl, key, 0);
	}

	public float getParamNum(string key, int ind) {
		return getParamNum(P_ERR, key, ind);
	}

	public float getParamNum(float dfl, string key, int ind) {
		string s = getParamVal(null, key, ind);
		if(s == null) { return dfl;}

		float f = 0;
		try {
			f = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		} catch(System.Exception e) {f = dfl;}

		return f;
	}

	public string getParamVal(string dfl, string key) {
		return getParamVal(dfl, key, 0);
	}

	public string getParamVal(string dfl, string key, int ind) {
		if(key == null) { return dfl;}

		string[] pS = (string[])paramsHT[key];

		if(pS == null) { return dfl;}
		if(ind < 0 || ind >= pS.Length) { return dfl;}

		return pS[ind];
	}

	public Vector3 getParamVect(Vector3 dfl, string key) {
		return getParamVect(dfl, key, 0);
	}

	public Vector3 getParamVect(Vector3 dfl, string key, int ind) {
		float fX = getParamNum(P_ERR, key, ind*3+0);
		float fY = getParamNum(P_ERR, key, ind*3+1);
		float fZ = getParamNum(P_ERR, key, ind*3+2);

		if(fX == P_ERR || fY == P_ERR || fZ == P_ERR) { return dfl;}

		return new Vector3(fX, fY, fZ);
	}
}
