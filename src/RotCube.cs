/*
 * Spins the attached object at 90 degrees per second and reapplies the tex texture every frame.
 * Once the context's initState reaches 3, the object is moved to height 1000.
 */
using UnityEngine;

// rotating cube shown in the background of the PURCHASE shop window

public class RotCube : MonoBehaviour {


	Context ctx;
    public Texture tex;
    float rotSpeed=90;

	// Use this for initialization
	void Start () {}

	
	// Update is called once per frame
	void Update () {

        // update image from the cube
        Renderer r = GetComponent<Renderer>();
        r.material.mainTexture = tex;
        transform.Rotate(Vector3.up, Time.deltaTime* rotSpeed);
        
        // lift up aftrer menu is for display model
        if(Context.getContext().initState == 3){
          transform.position = new Vector3(0, 1000, 0);

        }


	}
}
