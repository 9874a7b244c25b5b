/*
 * Rotates a control surface to follow a stick. The channel's axis value, reversed if set, is
 * multiplied by angle in degrees and applied to each component of rotAxis as local Euler angles.
 */
using UnityEngine;

// Using Fluid Controller.
public class Servo : MonoBehaviour {

   Context ctx;
   public int channel = 1;
   public bool reverse;  // true if reverse
   public bool visual;
   public float angle = 30;
   public Vector3 rotAxis = new Vector3(0,0,1);
   float f;

   // Start is called before the first frame update
   void Start() {
     ctx = Context.getContext();
     // Skills 1 to 3 replace the inspector angle: visual servos get 20, 30 or 45 degrees, channel
     // 1 gets 2, 4 or 8, and other channels twice that.
     if(ctx.curSkill==1) { // Beginner
       if(visual) {
         angle = 20;  // visual angle
       } else {
         if(channel==1) {
           angle = 2; // steer maneur
         } else {
           angle = 4; // elivator
         }
       }
     }
     if(ctx.curSkill==2) {
       if(visual) {
         angle = 30;  // visual angle
       } else {
         if(channel==1) {
           angle = 4; // steer maneur
         } else {
           angle = 8; // elivator
         }
       }
     }
     if(ctx.curSkill==3) { // profi
       if(visual) {
         angle = 45;  // visual angle
       } else {
         if(channel==1) {
           angle = 8; // steer maneur
         } else {
           angle = 16; // elivator
         }
       }    
     }
   }
		
   // Update is called once per frame
   void Update() {
       if(ctx==null)
           return;
       if(ctx.ctl==null)
           return;
       f = ctx.ctl.getAxis(channel);
       if(reverse) {
          f = f*(-1);
       }
       // Example: at skill 2, a non-visual elevator with the stick at 0.5 turns 4 degrees about z
       // with the default axis.
       f = f*angle;
       transform.localRotation = Quaternion.Euler(rotAxis.x*f, rotAxis.y*f, rotAxis.z*f);
    }
}
