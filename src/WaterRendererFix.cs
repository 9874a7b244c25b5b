using UnityEngine;

public class WaterRendererFix : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if (gameObject.GetComponent<Renderer> () != null && gameObject.GetComponent<Renderer> ().material != null) {
			gameObject.GetComponent<Renderer> ().material.shader = Shader.Find ("FX/Water");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
