using UnityEngine;

public class Test2 : Test1
{

    void Start()
    {
        Debug.Log("Test2: Start");
        Test1 t1;
        t1 = new Test1();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
