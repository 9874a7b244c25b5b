/*
 * On Start fits colliders across this object's hierarchy, then each frame draws the last fitted
 * axes as debug lines.
 */
using UnityEngine;

public class CreateCollider1 : MonoBehaviour
{
    CreateCollider cc=new CreateCollider();

    void Start() {
      cc.addColliders(gameObject.transform);
    }

    void Update() {
        Debug.DrawLine(cc.Z1, cc.Z2, Color.blue);
        Debug.DrawLine(cc.Y1, cc.Y2, Color.yellow);
        Debug.DrawLine(cc.X1, cc.X2,Color.red);
    }
}
