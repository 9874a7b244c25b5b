using UnityEngine; 

public class LookAtCamera : MonoBehaviour 
{
    private Context ctx;
    private GameObject floor;
    private GameObject floorCube;
    private GameObject floorCube1;
    private GameObject closeCam;
    private GameObject light;
    private ModelControl mc;
    public float viewMode;
    public float chaseMode = 1;
    float chaseSpeed = 10;
    float chaseDist = 10;
    private Vector3 pos1;
    private Vector3 pos2;
    private Vector3 pos3;
    private Vector3 followPoint = new Vector3(0, 0, 0);
    private Vector3 lookAtPoint = new Vector3(0, 0, 0);
    private Vector3 relCamPoint = new Vector3(0, 2, 0);
    private Vector3 mpos;
    private Vector3 mposFollow;
    private Vector3 mposFollow1;
    private Vector3 mposLookAt;
    private Vector3 mposLookAt1;
    private int range1;
    private Vector3 floorScale = new Vector3(1, 1, 1);
    private float cx = -1;
    private float cy = -1;
    private float oldCamMode = -1;
    private float oldX;
    private float oldZ;
    TOD_Sky sky;
    private float savedY;
    private float seeOnce;


/**Description: Start is called before the first frame update.
Registers this object as the game camera, applies the current camera mode,
finds the close up camera and the directional light and sets the clip planes.
@return nothing
*/
    void Start() 
    {
        ctx = Context.getContext();
        if (ctx == null) return;
        ctx.setGameCamera(gameObject);

        // start in current mode
        resetCamMode();

        // get reference to close up camera
        closeCam = GameObject.Find("CloseUpCam");

        // get reference to directional light
        light = GameObject.Find("DirectionalLight");
        light.active = true;


        if (GetComponent<Camera>() != null) 
        { 
            GetComponent<Camera>().nearClipPlane = 1;
            GetComponent<Camera>().farClipPlane = 1201;
        } 
    }


    protected void OnPreCull()
    {          
        if (ctx == null)
            return;
        
        // wait for skybox to load
        if (sky == null) {

            if (ctx.skyDome)
                sky = ctx.skyDome.GetComponent<TOD_Sky>();            
              
            return;
        }
        
        // turn off TOD light
        light.active = false;
        
        // scale sky around camera (asset size is 1301.1815)
        float s = 0.95f * GetComponent<Camera>().farClipPlane;
        sky.transform.localScale = new Vector3(s, s, s);
        sky.transform.position = transform.position;
    }

    /**Description: resetCamMode
First setup the modelcontrol based on the ctx.model instance
Then set the view and chase parameters for the current camera mode.
@return nothing
*/
    private void resetCamMode()
    {

        if (ctx.model != null)
            mc = ctx.model.gameObject.GetComponent<ModelControl>();
        else
            mc = null;

        if (ctx.camMode == 1) { 
            
			// immediate third person boat
            viewMode = 0;
			chaseMode = 0;
        }
		
		if (ctx.camMode == 2) {
            
			// immediate drivers point of view
            viewMode = 2;
			chaseMode = 0;
		}
		
		if (ctx.camMode == 3) { 
            
			// immediate point of view other vehicle
            viewMode = 3;
			chaseMode = 0;
            viewMode = 998;
			chaseMode = 3;
			followPoint = new Vector3(0, 0.5f, 0);
			lookAtPoint = new Vector3(-1, 0.5f, 0);
		}
		
		
		if (ctx.camMode == 4) { 
            viewMode = 0;
			chaseMode = 1;
            chaseDist = 10;
            chaseSpeed = 10;
			followPoint = new Vector3(0, 0, 0);
			lookAtPoint = new Vector3(0, 0, 0);
			
			if (ctx.mType == Context.M_HELI) {
   				chaseDist = 5;
                chaseSpeed = 1;
				followPoint = new Vector3(0, 0.2f, 0);
				lookAtPoint = new Vector3(0, 0, 0);

				if (mc != null) {
                    if (mc.modelTransCapab > 0) {
						chaseDist = 15;
   						chaseSpeed = 1;
						followPoint = new Vector3(0, 0.2f, 0);
						lookAtPoint = new Vector3(0, 0, 0);
					}
                }	
			}
			
			if (ctx.mType == Context.M_PLANE) {
   				chaseDist = 4;
                chaseSpeed = 4;
				followPoint = new Vector3(5, 1, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
		}
		
		if (ctx.camMode == 5) {
            viewMode = 4;
			chaseMode = 1;
            chaseDist = 10;
            chaseSpeed = 1;
			followPoint = new Vector3(10, 2, 0);
			lookAtPoint = new Vector3(-1, 2, 0);
			
			if (ctx.mType == Context.M_CAR) {
                chaseDist = 20;
    			chaseSpeed = 5;
				followPoint = new Vector3(0, 1.7f, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
			
			if (mc != null) {
				if (mc.modelTransCapab > 0) {
   					chaseDist = 40;
    				chaseSpeed = 1;
					followPoint = new Vector3(10, 8, 0);
					lookAtPoint = new Vector3(-1, 2, 0);
				}
			}
		}
		
		if (ctx.camMode == 6) {
            viewMode = 4;
			chaseMode = 1;
            chaseDist = 10;
            chaseSpeed = 10;
			followPoint = new Vector3(8, 2, 0);
			lookAtPoint = new Vector3(-6, 2, 0);
			
			if (ctx.mType == Context.M_CAR) {
   				chaseDist = 7;
    			chaseSpeed = 5;
				followPoint = new Vector3(0, 0.9f, 0);
				lookAtPoint = new Vector3(0, 0, 0);
			}
			
			if (mc != null) {
				if (mc.modelTransCapab > 0) {
   					chaseDist = 20;
    				chaseSpeed = 10;
					followPoint = new Vector3(8, 4, 0);
					lookAtPoint = new Vector3(-6, 2, 0);
				}
			}
		}
        
        if (ctx.camMode == 7)
        {
            viewMode = 998;
            chaseMode = 2;
            chaseDist = 10;
            chaseSpeed = 10;
            followPoint = new Vector3(0, 2, 0);
            lookAtPoint = new Vector3(-1, 2, 0);

            if (ctx.mType == Context.M_CAR)
            {
                chaseDist = 0;
                chaseSpeed = 10;
                followPoint = new Vector3(0, 0.9f, 0);
                lookAtPoint = new Vector3(-1, 0.9f, 0);
            }
        }
    }
	
	
	/**Description: Game mode follow camera
The last driven tile is taken from the world control and the model position is converted into the tile's local coordinates.
The camera point is placed behind the model along the tile's entry axis at a fixed height, then converted back to world coordinates.
The camera moves toward that point at the chase speed and looks at the raised model point.
Landscape and light follow the camera.
@return 0 if the camera was placed, 1 otherwise
*/
    private float GameModeFollow()
    {
        // reset chase parms
        chaseDist = 0;
        chaseSpeed = 30;
        float followDist = 20;
        float followHeight = 3;
        float lookatHeight = 0.7f;
        
        // get reference to world manager
        WorldControl wc = ctx.getGX().wc;
		if (wc == null)
			return 1;
		
        // get reference to the last driven tile
        if (wc.lastTile == null)
            return 1;
        TileObject g = wc.lastTile;
        
        
        // reference model position
        Vector3 mpos = ctx.mobj.transform.position;
            
        // convert model position to local tile coordinates
        Vector3 mpos1 = g.tile.transform.worldToLocalMatrix.MultiplyPoint(mpos);
        
        // set default camera point to same local tile coordinates
        Vector3 cpos1 = mpos1;
        
        // scale z or x camera position if tile axis is aligned with z or x axis
        if (g.getEntryAxis().x == 1)
        {
            // model is entering tile along x axis, either entering from -x (direction = 1) or +x axis (direction = -1)
            
            // if synch mode, force local x coord to 0
            if (g.getCamMode() == 1)
                cpos1.x = 0;
                
            // update z coord with respect to direction of travel
            cpos1.z -= followDist * g.direction;
        }
        else
        {
            // model is entering along z axis
            
            // if synch mode, set z to 0
            if (g.getCamMode() == 1)
                cpos1.z = 0;
            
            // adjust x position
            cpos1.x -= followDist * g.direction;
        }
        
        // raise camera point to designated height
        cpos1.y = followHeight;
        

        // raise model point to designated height, this forces camera to look below horizontal
        mpos1.y += lookatHeight;
               
        // convert local tile coordinates to world coordinates
        Vector3 cpos = g.tile.transform.localToWorldMatrix.MultiplyPoint(cpos1);
        Vector3 mpos2 = g.tile.transform.localToWorldMatrix.MultiplyPoint(mpos1);
        
        // compute current distance to camera point
        pos1 = GetComponent<Camera>().transform.position;
        pos2 = cpos;
        pos3 = pos2 - pos1;
        
        // move camera to new position
        if (pos3.magnitude > Time.deltaTime * chaseSpeed)
        {
            pos3.Normalize();
            pos1.x += pos3.x * Time.deltaTime * chaseSpeed;
            pos1.y += pos3.y * Time.deltaTime * chaseSpeed;
            pos1.z += pos3.z * Time.deltaTime * chaseSpeed;
        }
        else
        {
            pos1 = cpos;
        }
        
        transform.localPosition = pos1;
        
        transform.LookAt(mpos2);
        
        if (ctx.landscape != null)
        {
            ctx.landscape.transform.localPosition = transform.localPosition;
        } 
        
        // follow camera location with light
        Vector3 pl = pos1;
        pl.y = light.transform.localPosition.y; 
        if (light) {           
            light.transform.localPosition = pl;
        }
        return 0;
    }

    /**Description: Per frame camera update. The current camera mode is applied, camera mode 8 uses GameModeFollow.
Otherwise the floor, floor cubes, landscape and clip planes are adjusted around the model, the camera is moved
according to the chase mode and turned according to the view mode.
@return Nothing */
    void Update() 
    {        
        if (ctx == null)
            return;

        if (ctx.mobj == null)
            return;
        
         if (GetComponent<Camera>() == null)
        {
           return;
        }
     
    
        if (oldCamMode == -1) {
            oldCamMode = ctx.camMode;
        }
        
        if (ctx.camMode != oldCamMode) {
            resetCamMode();
            oldCamMode = ctx.camMode;
        }

        resetCamMode();
         
        if (ctx.camMode == 8) { // 8
        
            if (GameModeFollow() == 0) {   
                return;
            }
            
            
        }


        if ((ctx.lType == Context.L_DEFAULT && ctx.mType != Context.M_BOAT) || 
            (ctx.gType == Context.G_BALPOP2 && ctx.mType != Context.M_BOAT) ||
            (ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR))
        {
            // get reference to floor
            if (floor == null) {
                floor = GameObject.Find("GrassFloor");
                if (floor != null) 
                    floorScale = floor.transform.localScale;      
            }
            
            
            if (floorCube == null) {
                floorCube = GameObject.Find("FloorCube");
            }
                
            if (floorCube1 == null) {
                floorCube1 = GameObject.Find("FloorCube1");
            }
        }

        // hide floor during close up maneuver
        if (floor != null)
        {
            MeshRenderer mr = floor.GetComponent<MeshRenderer>();

            // toggle visibility
            if (chaseMode == 1 || chaseMode == 3)
                mr.GetComponent<Renderer>().enabled = true;
            else
                mr.enabled = false;
            
             if (ctx.lType == Context.L_CUSTOM && ctx.mType == Context.M_CAR)
             {
                 mr.enabled = true;
             }
        }
        
        GetComponent<Camera>().nearClipPlane = 1;
        GetComponent<Camera>().farClipPlane = 1000;
        
        if (ctx.landscape != null)
        {
            // return landscape scale to start
            ctx.landscape.transform.localScale = new Vector3(2, 2, 2);
        }
        
        // set floor to workspace
        if (ctx.mobj != null) 
        { 
            if (floorCube != null && floorCube1 != null) 
            {
                // compute model world location
                mpos = ctx.mobj.transform.position;
                
                // set small floor
                mpos.y = floorCube.transform.localPosition.y;
                if (Mathf.Abs(mpos.x) > floorCube.GetComponent<Collider>().bounds.size.x/2-25 ||
                    Mathf.Abs(mpos.z) > floorCube.GetComponent<Collider>().bounds.size.z/2-25) {
                    
                    floorCube.transform.localPosition = mpos;                    
                    floorCube1.transform.localPosition = new Vector3(0, mpos.y, 0);                 
                    floorCube1.active = true;
                    
                    
                }
                else {
                    floorCube.transform.localPosition = new Vector3(0, mpos.y, 0);             
                    floorCube1.transform.localPosition = new Vector3(0, -1000, 0);
                    floorCube1.active = false;
                }
            
                // adjust landscape and near and far clips
                // adjusted to not clip buildings, 1000 is asset file range
                if (chaseMode == 0 && ctx.mType != Context.M_CAR) {
                    mpos = ctx.mobj.transform.position;
                    float range = mpos.magnitude;
                    if (range < 40)
                        range = 40;
                    
                    GetComponent<Camera>().farClipPlane = range * 5;
                    if (ctx.landscape != null)
                    {
                        ctx.landscape.transform.localScale = new Vector3(range, range, range);
                    }
                }
            }
        }
        
        // compute model locations
        if (ctx.mobj != null) 
        { 
            // follow camera point
            mposFollow = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint(followPoint);

            // camera direction of travel
            mposLookAt = ctx.mobj.transform.localToWorldMatrix.MultiplyPoint(lookAtPoint);

            // camera looks at me
            mpos = ctx.mobj.transform.position;
            
            // project angle of camera follow point unto x/z plane
            Vector3 a2 = mposFollow - mpos;
            float speed = a2.magnitude;

            a2.y = 0;
            a2.Normalize();
            a2.x = a2.x * speed;
            a2.z = a2.z * speed;

            // preserve my height
            a2.y = followPoint.y;

            // add to my position
            mposFollow1 = a2 + mpos;
                        
            // determine if floor z position require adjustment           
            float distNow = 0;
            float camDist = 0;
            float distMin = 5;
            float distMax = 150;
            float range1f = transform.localPosition.magnitude / 1000; 
            int range1i = (int)range1f; 
            if (range1i != range1) 
            { 
                range1 = range1i; 
                if (floor != null)
                    floor.transform.localPosition = new Vector3(transform.localPosition.x, floor.transform.localPosition.y, transform.localPosition.z);
            } 

            // control height and view based upon distance to model
            pos2 = mposFollow - transform.localPosition;
            distNow = pos2.magnitude;
            camDist = distNow;
            
            if (camDist > distMax)
                camDist = distMax;
                                            
            if (camDist < distMin)
                camDist = distMin;
                
            camDist = 1 - (distMax - camDist) / (distMax - distMin);
            float floorScale1 = mpos.y;
            if (floorScale1 < 100) 
                    floorScale1 = 100;
            floorScale1 /= 100;
            
            if(floor != null)
                floor.transform.localScale = new Vector3(floorScale1 * floorScale.x, 1, floorScale1 * floorScale.z);
        
            // the close up view is shown as the player chose (chase mode turns it off below)
            if (closeCam != null)
                closeCam.GetComponent<Camera>().enabled = ctx.showCloseCam;

            // set camera position in chase mode
            if (chaseMode == 1)
            {
                // turn off close up cam
                if (closeCam != null) {
                    closeCam.GetComponent<Camera>().enabled = false;
                }
                
                // update camera direction
                if (distNow > chaseDist)
                {
                    speed = chaseSpeed * (distNow - chaseDist);
                
                    pos2.Normalize();
                    pos2.x *= speed * Time.deltaTime;
                    pos2.y *= speed * Time.deltaTime;
                    pos2.z *= speed * Time.deltaTime;
                
                    pos1 = transform.localPosition;
                    pos1 = pos1 + pos2;
                    if (ctx.mType == Context.M_BOAT) {
                        pos1.y = followPoint.y;
                    }
                    
                    // follow terrain
                    RaycastHit hit;
                    if (ctx.mType == Context.M_CAR && Physics.Raycast(pos1, -Vector3.up, out hit))
                    {
                        pos1.y = hit.point.y + followPoint.y;
                        savedY = pos1.y;
                    }

                    
                    transform.localPosition = pos1;
                    
                    // follow camera location with light
                    Vector3 pl = mpos;
                    pl.y = light.transform.localPosition.y; 
                    if (light) {           
                        light.transform.localPosition = pl;
                    }
                }
                
                // follow camera and adjust landscape position
                if (ctx.landscape != null)
                {
                    ctx.landscape.transform.localPosition = transform.localPosition;
                }                               
            }
            else if (chaseMode == 2)
            {
                GetComponent<Camera>().transform.rotation = ctx.mobj.transform.rotation;
                transform.localPosition = mposFollow;
                transform.Rotate(new Vector3(0, -90, 0));
                
                // follow camera and adjust landscape position
                if (ctx.landscape != null)
                {
                    ctx.landscape.transform.localPosition = transform.localPosition;
                }                               
            }
            else if (chaseMode == 3)
            {
                GetComponent<Camera>().transform.rotation = ctx.mobj.transform.rotation;
                transform.localPosition = mposFollow;
                transform.Rotate(new Vector3(0, -90, 0));

                // follow camera and adjust landscape position
                if (ctx.landscape != null)
                {
                    ctx.landscape.transform.localPosition = transform.localPosition;
                }
            }
        
            Vector3 a3, a4;
            // turn head
            if (viewMode == 1)
            {
                GetComponent<Camera>().fieldOfView = 30 - 27 * camDist;
                if (seeOnce == 0) { //this is used to catch camera on first pass to produce focus on intended object before mouse control.
                    transform.LookAt(mpos); //first-pass focuses on intended object.
                    seeOnce = 1; //switch is flipped now. 
                }
                
                a3 = GetComponent<Camera>().WorldToScreenPoint(mpos);
                float a5 = a3.x / GetComponent<Camera>().pixelWidth - 0.5f;
                float a7 = a3.y / GetComponent<Camera>().pixelHeight - 0.5f;
                
                
                    
                    if (a5 < -0.49f  || a5 > 0.49f  || a7 < -0.49f  || a7 > 0.49f) { //move mouse back to center
                        transform.LookAt(mpos);
                        cx = 0;
                        cy = 0;
                        a5 = 0;
                        a7 = 0;
                    }
                
                float b1 = 1; if (a5 < 0) { b1 = -1; } if (a5 == 0) { b1 = 0; }
                float b2 = 1; if (a7 < 0) { b2 = -1; } if (a7 == 0) { b2 = 0; }
                
                cx = ((cx + 6 * a5 * a5 * b1 * Time.deltaTime)) * 0.8f;
                cy = ((cy + 6 * a7 * a7 * b2 * Time.deltaTime)) * 0.8f;
                
                a3.x = (cx + 0.5f) * GetComponent<Camera>().pixelWidth;
                a3.y = (cy + 0.5f) * GetComponent<Camera>().pixelHeight;
                
                a4 = GetComponent<Camera>().ScreenToWorldPoint(a3);
                transform.LookAt(a4);
                
            }

            // focus on model position
            if (viewMode == 0)
            {

                if (GetComponent<Camera>() != null) {
                    GetComponent<Camera>().fieldOfView = 25 - 14 * camDist;
                }
                transform.LookAt(mposLookAt);
            }
            
            if (viewMode == 2)
            {
                if (GetComponent<Camera>() != null) {
                    GetComponent<Camera>().fieldOfView = 25 - 20 * camDist;
                }
                transform.LookAt(mpos);
            }

            if (viewMode == 3)
            {
                if (GetComponent<Camera>() != null) {
                    GetComponent<Camera>().fieldOfView = 25;
                }
                transform.LookAt(mpos);
            }
            
            if (viewMode == 4)
            {
                if (GetComponent<Camera>() != null)
                {
                    GetComponent<Camera>().fieldOfView = 25 - 14 * camDist;
                }
                if (ctx.mType == Context.M_CAR)
                {
                    mposLookAt = ctx.mobj.transform.position;
                }
                transform.LookAt(mposLookAt);
            }
        }
    }
}
