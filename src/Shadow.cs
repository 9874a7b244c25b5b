/*
 * Keeps a shadow object under the attached object each frame. With useProj 1, a projector prefab
 * hovers 10 m above it. Otherwise a stain prefab is placed where a downward ray hits and shrinks
 * with height, and each hit also updates the context's ground level and over-water flag.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{

    public GameObject shadow;
    public static float shift = 0.1f;
    public float height = 10.0f;
    public float scale = 1.0f;
    float scale1, scale2;

    Context ctx;

    public static float useProj = 0;

    void Start()
    {

        if (useProj == 1)
        { // use projection
            shadow = (GameObject)Instantiate(Resources.Load("BSProj1"));
            shadow.name = this.gameObject.name + "Shadow";
            ctx = Context.getContext();
        }
        else
        { // use black stain
            shadow = (GameObject)Instantiate(Resources.Load("Shadow1"));
            shadow.name = this.gameObject.name + "Shadow";
            // Base stain size, 0.15 times scale, used when the object is on the ground.
            scale1 = 0.15f * scale;
            ctx = Context.getContext();
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (shadow == null) return;


        if (useProj == 1)
        {

            // put in the center, need to use width and length of the prjector, 1024x1024, 20x20 m
            // force 10m high

            shadow.GetComponent<Transform>().position =
                new Vector3(transform.position.x, transform.position.y + 10.0f, transform.position.z);

        }
        else
        { // black stain imitation

            // The flag is cleared every frame, so it is true only when this frame's ray hits
            // water.
            ctx.overWater = false;

            // locate shadow below the object
            Vector3 v;
            RaycastHit hit;

            // Casts up to 1000 m straight down against layer mask 1, the Default layer.
            if (Physics.Raycast(transform.position, new Vector3(0, -1, 0), out hit, 1000, 1)) 
            {
                v = hit.point;
                ctx.groundLevel = v.y;

                // Lifting the stain 0.01 above the hit point keeps it from flickering against the
                // ground surface.
                v.y = v.y + 0.01f;
                // Boats and water hits move the stain to -10000, out of sight.
                if (ctx.mType == Context.M_BOAT) v.y = -10000;
                if (hit.collider.name.IndexOf("Water") >= 0)
                {
                    ctx.overWater = true;
                    v.y = -10000;
                }

                // specific water layer checking
                if (hit.collider.gameObject.layer == Context.LAYER_WATER_COLLIDER)
                {
                    ctx.overWater = true;
                }

                shadow.GetComponent<Transform>().position = v;

            }
            else
            {
                // With no ground within 1000 m, the stain is parked far away.
                shadow.GetComponent<Transform>().position = new Vector3(-1000, -1000, -1000);
            }


            // scale according to the height
            float h = transform.position.y;
            if (h > height) h = height;
            if (h < 0.0f) h = 0.0f;
            // For example, with height 10 and the object at 4: (10-4)/10 = 0.6, times 0.15 gives
            // 0.09. At 9.5 the factor 0.05 is raised to 0.1, giving 0.015.
            scale2 = (height - h) / height;
            if (scale2 < 0.1f) scale2 = 0.1f;
            scale2 = scale1 * scale2;
            shadow.GetComponent<Transform>().localScale = new Vector3(scale2, 1.0f, scale2);

        }

    }

}
