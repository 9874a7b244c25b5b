/*
 * Spins a propeller mesh from ModelContext.rpm and fades it as a blur. Below the trim throttle the
 * alpha is tr0; above it, the alpha slides from tr1 to tr2 as rpm reaches 1. The type 1 to 3
 * presets in Start replace the inspector values.
 */
using UnityEngine;
using System;

public class PropRender : MonoBehaviour {
    
    Context ctx;    
    ModelContext mctx; // main model
    public Vector3 rotVect = new Vector3(0f, 1f, 0f);
    public float rotspd = 666; // velly fast
    public float trim = 0.20f; // not rotate below this
    public float type;
    public float tr0;
    public float tr1;
    public float tr2 = 1f;
    float t;
    float rot;
    int i;
    
    // Start is called before the first frame update
    void Start() {
		ctx = Context.getContext();
        mctx = transform.root.gameObject.GetComponent<ModelContext>();
        if(type==1) {
            rotspd = 666;
            trim = 0.3f;
            tr0 = 1f;
            tr1 = 0.4f;
            tr2 = 0.1f;
        }
        if(type==2) {
            rotspd = 666;
            trim = 0.2f;
            tr0 = 0;
            tr1 = 0f;
            tr2 = 0f;
        }

        if(type==3) {
            rotspd = 21; // 300 opershens per 15 seconds walk in giro
            trim = 0.1f;
            tr0 = 0;
            tr1 = 0.1f;
            tr2 = 0.2f;
        }
    }

    // Update is called once per frame
    void Update() {
        if(mctx==null)
           return;
        // The turn per frame is rpm times rotspd, scaled by frame time, so the blades stop at zero
        // throttle.
        rot = mctx.rpm*rotspd*Time.deltaTime;
        transform.RotateAroundLocal(rotVect, -rot);
        if(trim<0)
          trim = 0;
        // Keeps 1 - trim above zero for the division below.
        if(trim>0.99)
          trim = 0.99f;
        if(mctx.rpm<=trim) {
           t = tr0;
        } else {
           // Type 1 example: rpm 0.65 gives 0.4 + (0.1 - 0.4) × 0.35/0.7 = 0.25.
           t = tr1 + (tr2-tr1)*((mctx.rpm-trim)/(1f-trim));
        }
        setTransp(t);
     }
     public void setTransp(float t) {
          // Any failure, such as a missing MeshFilter or Renderer on this object, is ignored.
          // Renderer.material makes a per-object copy, so only this blade fades.
          try {
                MeshFilter m = gameObject.GetComponent<MeshFilter>();
                Color color = m.GetComponent<Renderer>().material.color;
                color.a = t;
                m.GetComponent<Renderer>().material.SetColor("_Color", color);
             } catch(Exception ex) {
             
             }
     }
}
