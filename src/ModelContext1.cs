/*
 * Empty behaviour: its constructor, splashFix and Start do nothing.
 */
using UnityEngine;

public class ModelContext1 : MonoBehaviour {
    
    public ModelContext1() {
        
    }

    void splashFix() {
    }

    void Start() {
        
    } 


}
