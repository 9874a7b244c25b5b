using UnityEngine;

public class Test1 : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Debug.Log("Test1: start");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
