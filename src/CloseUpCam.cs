/*
 * Drives a secondary close-up camera that sits at its parent's origin and aims at the model object
 * each frame. It narrows its field of view as the model moves away from the world origin, so a
 * distant model still fills the view. The camera turns itself off when demoMode exceeds 1.
 */
using UnityEngine;

public class CloseUpCam : MonoBehaviour {
	Context ctx;
	Vector3 mpos;
	Vector3 dir;
	// Use this for initialization
	void Start () {
		this.GetComponent<Camera>().depth = 2;
		this.GetComponent<Camera>().nearClipPlane = 1;
		this.GetComponent<Camera>().farClipPlane = 1201;
	}

	// Update is called once per frame
	void Update () {
		ctx=Context.getContext();
		if (ctx == null)
		{
			return;
		}
		if (ctx.mobj==null)
		{
			return;
		}
		if (ctx.demoMode > 1)
		{
			GetComponent<Camera>().enabled=false;
		}

		GetComponent<Camera>().farClipPlane = 1000;
		if ((ctx.mobj != null) && (ctx.camMode != 4))
		{
			Vector3 opos = ctx.mobj.transform.position;
			float olen = opos.magnitude;
			if (olen < 40)
			{
				olen = 40;
			}
		}
		else
		{
			GetComponent<Camera>().nearClipPlane = 1;
			GetComponent<Camera>().farClipPlane = 1000;
		}
		mpos=ctx.mobj.transform.position;
		float len1=mpos.magnitude;
		if (len1<0.1f) len1=0.1f;
		if (len1>0)
		{
			// Field of view shrinks inversely with distance: 30 units gives 2 degrees, and 600
			// units or more reaches the 0.1 floor.
			float fov=60/len1;
			if (fov<0.1) fov=0.1f;
			GetComponent<Camera>().fieldOfView=fov;
			this.transform.LookAt(mpos);
			this.transform.localPosition=0*mpos;
		}
		else
		{
			dir=mpos.normalized;
			this.transform.localPosition=mpos-10*dir;
			this.transform.LookAt(mpos);
		}
	}
}
