/*
 * Switches this object's Water component on only while the context's active water id equals
 * myWaterId, and off otherwise, checking every frame.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Water;

public class EnableWaterScript : MonoBehaviour {

	private Water wt = null;
	/// <summary>
	/// Last enabled value set by this script, so Update writes and logs only when the id match
	/// changes.
	/// </summary>
	private Boolean state;
	private Context ctx = null;
	public int myWaterId;

	void Start () {
		wt = GetComponent<Water>();
		ctx = Context.getContext();
		state = wt.enabled;
	}
	
	void Update () {
		if (ctx.getActiveWaterId() == myWaterId) {
			if (!state) {
				wt.enabled = true;
				state = true;
				if (Context.debugFlag) {
					Debug.Log("Water id " + myWaterId + " enabled");
				}
			}
		} else {
			if (state) {
				wt.enabled = false;
				state = false;
				if (Context.debugFlag) {
					Debug.Log("Water id " + myWaterId + " disabled");
				}
			}
		}
	}
}
