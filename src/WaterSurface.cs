/*
 * Applies lift and drag to the model's rigidbody from the flow past a flat surface, so a hull or
 * fin behaves like a wing in water or air. Start sizes the surface from its mesh bounds and looks
 * up the propeller by name. Each FixedUpdate finds the propeller again, then updateForces derives
 * the flow from how the surface's centre moved since the last step, turns it into an attack angle,
 * reads lift and drag factors from angle tables and applies both forces at the object's position.
 * When washCoef is positive, updatePropForces adds lift from the propeller's wash, reusing the
 * centre point just computed.
 */
using System;
using UnityEngine;

public class WaterSurface: MonoBehaviour{

/// <summary>
/// Name searched scene-wide with GameObject.Find; the object found supplies the Propeller1 used for
/// wash.
/// </summary>
public string 	propObjectName="propeller1";
	protected GameObject propObject;
	protected Propeller1 prop;
	/// <summary>
	/// Scales propeller wash; zero or below turns the wash force off.
	/// </summary>
	public float washCoef=0f;
	
	
    /// <summary>
    /// Lift factor per attack angle in degrees. Indices rise from 0 to 180, and each index pairs
    /// with the data entry at the same position; the factor peaks at 1.1 at 45 and 135 and is zero
    /// at 0, 90 and 180.
    /// </summary>
    private float[] customLiftIndex180Pos = new float[] { 0, 5f, 10, 16, 20, 25, 30, 45, 50, 60, 80f, 90f, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180 };
    private float[] customLiftData180Pos = new float[] { 0, .49f, .8f, .7f, .75f, .85f, 1f, 1.1f, 1.05f, .9f, .35f, 0, .35f, .9f, 1.05f, 1.1f, 1f, .85f, .75f, .7f, .8f, 0.49f, 0 };
    /// <summary>
    /// Drag factor per angle, rising to 1.81 at 90 degrees and mirrored back down to zero at 180.
    /// </summary>
    private float[] customDragIndex180Pos = new float[] { 0, 10f, 11, 20, 25, 30, 50, 60, 70, 80, 90f, 100, 110, 120, 130, 150, 155, 160, 169, 170, 180 };
    private float[] customDragData180Pos = new float[] { 0, .02f, .11f, .3f, .4f, .6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, .6f, .4f, .3f, .11f, .02f, 0 };
	
/// <summary>
/// Mesh bounds start at opposite extremes so the first vertex sets them; after getMeshInfo they are
/// relative to centerMove.
/// </summary>
private float lX=9999;
private float hX=-9999;

private float lZ=9999;
private float hZ=-9999;

private float lY=9999;
private float hY=-9999;
	
	 /// <summary>
	 /// Local centre of the mesh bounds; the motion of its world position gives the flow speed.
	 /// </summary>
	 Vector3 centerMove = new Vector3();
	
	Vector3 pt;
	
	Vector3 localLiftVect = new Vector3(0, 1, 0);
	/// <summary>
	/// An x of 999 marks that no previous position exists yet.
	/// </summary>
	private Vector3 ptOld = new Vector3(999, 0, 0);
	
	public float wingSizeCoef=1;//coefficient for the wing size
	float wingSize=0;
	float liftCoef =1.0f;//lift coeficient
	float dragCoef =1.0f;//drag coeficient
	float inducedDragCoef =1.0f;//induced drag
	
	
	float liftPosXCoef=0.25f;
	float liftPosZCoef=0.25f;
	
	ModelContext mctx;
	
	private Vector3 windVect= new Vector3();//wind vector
	
	
	
	/// <summary>
	/// Radians in one degree; dividing an angle in radians by it gives degrees.
	/// </summary>
	float oneDeg = Mathf.PI / 180;
	
	int i;
	
	/// <summary>
	/// Requires a MeshFilter on this object, which getMeshInfo reads; the resulting area is then
	/// scaled by wingSizeCoef.
	/// </summary>
	void Start () {
		mctx = transform.root.gameObject.GetComponent<ModelContext>();
		
		
		getMeshInfo();
			wingSize = wingSize*wingSizeCoef;

			propObject = GameObject.Find(propObjectName);

			if (propObject != null)
			{
				prop = propObject.GetComponent<Propeller1>();
			}
			
			
	}
	private Vector3 worldSpeedVect;
	private Vector3 localSpeedVect;
	private Vector3 localSpeedVectNorml;

	private Vector3 worldLiftVect;
	private Vector3 localDragVect;
	private Vector3 worldDragVect;

	private Vector3 vect1;
	

	float liftPosXLocked=0;
	float liftPosZLocked=0;

	/// <summary>
	/// Without a ModelContext no force is applied. The propeller is looked up again every step, so
	/// one that appears later is still found.
	/// </summary>
	void FixedUpdate () {
		if(mctx==null){return;}
		
		    i++;

				propObject = GameObject.Find(propObjectName);

				if (propObject != null)
				{
					prop = propObject.GetComponent<Propeller1>();
				}

				if (prop == null && Context.debugFlag)
				{
					Debug.Log("name " + gameObject.name + " prop is null !!!" + i);
				}


		// updateForces runs first because it refreshes pt, which updatePropForces reads for its
		// water check.
		updateForces();
			
		if (washCoef > 0)
		{
			updatePropForces();
		}

	}

	private Vector3 localLiftPos;
	private Vector3 worldLiftPos;
	float mySpeedMs;
	float lift ;
	float drag ;

	float alfaDeg;
	float alfa90;
	float s1;
	float attackAngle;
	int k;
	int vnum = 100;
	Vector3 thrustVect;


	/// <summary>
	/// Ring buffer of the last 100 vectors: vind is the next write slot and wraps to 0, and vcnt
	/// counts all writes.
	/// </summary>
	private void addVect(Vector3 v)
	{
		if (vects == null)
		{
			vects = new Vector3[vnum];
		}
		vects[vind] = v;
		vind++;
		vcnt++;

		if (vind > vnum - 1) vind = 0;
	}

	Vector3[] vects;
	int vind = 0;
	int vcnt = 0;


	/// <summary>
	/// Returns the j-th most recent vector, with j clamped to 1..100 and reset to 1 if fewer
	/// vectors were stored. For example, vind=3 and j=5 give k=-2, which reads slot 98.
	/// </summary>
	private Vector3 getVect(int j)
	{

		if (j < 1) j = 1;
		if (j > vnum) j = vnum;
		int k = 0;

		if (j > vcnt) j = 1;

		k = vind - j;
		if (k >= 0)
		{
			return vects[k];
		}
		return vects[vnum + k];
	}

	/// <summary>
	/// Treats the propeller's lift vector, scaled by the negated wash factors, as flow over the
	/// surface and applies only lift, with no drag; the angle math matches updateForces. Nothing is
	/// added when there is no propeller or its thrust is negative.
	/// </summary>
	protected void updatePropForces(){
			if(prop==null){
				return;
			}
			if(prop.thrust<0){
				return;
			}
		thrustVect=-prop.propWashCoef*washCoef*prop.worldLiftVect;

		localSpeedVect = transform.InverseTransformDirection( thrustVect );//10/3/19
		localSpeedVectNorml = localSpeedVect;//10/3/19
		localSpeedVectNorml.Normalize();//10/3/19

		alfaDeg = -(float)Math.Asin((double)localSpeedVectNorml.y) / oneDeg;//10/4/19

		float zz1=localSpeedVect.z;
		if(Math.Abs(localSpeedVect.x)>Math.Abs(localSpeedVect.z)){
			zz1=localSpeedVect.x;
		}

		if(Math.Sign(zz1)<0){
			if(alfaDeg>0){
				alfaDeg=90+(90-alfaDeg);
			} else{
				alfaDeg=-(180+alfaDeg);
			}
		} 

		attackAngle= -alfaDeg;
		alfa90=attackAngle;
		if(attackAngle>90){
			alfa90=-180+attackAngle;
		} else 
		if(attackAngle<-90){
			alfa90=180+attackAngle;
		}
		if(Math.Abs(attackAngle)<89.9f || Math.Abs(attackAngle)>90.1){//10/13/19
			vect1=Vector3.Cross(localSpeedVectNorml, Vector3.up );
			localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
			localLiftVect=-localLiftVect;
		}


		localDragVect = localSpeedVect;
		float coef=1-Math.Abs(alfa90)/90;
		float coef1=coef;
		if(liftPosXLocked==1){
			coef=1;
		}
		if(liftPosZLocked==1){
			coef1=1;
		}
		float ox=liftPosXCoef;
		float oz=liftPosZCoef;
			localLiftPos = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);

			localLiftPos.Normalize();

			localLiftPos.x = (-localLiftPos.x) * (lX)  * coef * ox + centerMove.x;
			localLiftPos.y = 0;
			localLiftPos.z = (-localLiftPos.z) * (lZ)  * coef1 * oz + centerMove.z;

		float attackCoef = getLiftCoefV4( attackAngle);//x-attack y-coef


		 mySpeedMs = localSpeedVect.magnitude;//10/3/19


float waterCoef=1;
				if(pt.y<mctx.getWaterLevel()){
					waterCoef=mctx.getWaterCoef();
				}
float liftCoef1 = liftCoef * 0.3f*mctx.liftCoef*waterCoef;

		lift = wingSize * mySpeedMs * mySpeedMs * liftCoef1 * attackCoef;

		localLiftVect.Normalize();  //10/3/19
		localDragVect.Normalize();  //10/3/19

		localLiftVect *= lift;//10/3/19

		localLiftPos*=0f;
		
		
		
			worldLiftPos =  transform.TransformPoint(localLiftPos);

			worldLiftVect =  transform.TransformDirection(localLiftVect);//10/3/19


		mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);//10/3/19
	}
	

	
/// <summary>
/// The flow is the centre's velocity, negated, minus the wind vector, so for a surface moving
/// forward it points backward, as oncoming water would.
/// </summary>
protected void updateForces(){


	

		pt=centerMove;
		pt = transform.TransformPoint( pt );
		
		
		
		if(mctx.getWind()!=null){
			windVect=mctx.getWind().getWindVect(pt);
		}
		 float deltaT = Time.deltaTime;//10/3/19

		// The step is floored at 0.01 s to bound the division; inside FixedUpdate, Time.deltaTime
		// reports the fixed step.
		if (deltaT < 0.01f) deltaT = 0.01f;
		
		
		
		// On the first step only ptOld is stored, so worldSpeedVect keeps its previous value,
		// which is zero at start.
		if (ptOld.x != 999)
		{
		    worldSpeedVect = -(pt - ptOld) / deltaT;//10/3/19
			worldSpeedVect -= windVect;
		}
		else
		{
			ptOld = pt;
		}
		ptOld = pt;
		
		
		
			

		localSpeedVect = transform.InverseTransformDirection( worldSpeedVect );//10/3/19
		localSpeedVectNorml = localSpeedVect;//10/3/19
		localSpeedVectNorml.Normalize();//10/3/19

		// Pitch of the flow in degrees from its vertical part; for example, a unit y of -0.5 gives
		// 30.
		alfaDeg = -(float)Math.Asin((double)localSpeedVectNorml.y) / oneDeg;//10/4/19

		float zz1=localSpeedVect.z;
		if(Math.Abs(localSpeedVect.x)>Math.Abs(localSpeedVect.z)){
			zz1=localSpeedVect.x;
		}

		// When the dominant horizontal part (z, or x if larger) points backward, the angle is
		// folded into 90..180: 30 becomes 150 and -30 becomes -150. attackAngle is then its
		// negative.
		if(Math.Sign(zz1)<0){
			if(alfaDeg>0){
				alfaDeg=90+(90-alfaDeg);
			} else{
				alfaDeg=-(180+alfaDeg);
			}
		} 

		attackAngle= -alfaDeg;
		// alfa90 maps the angle back into -90..90; for example, -150 gives 30.
		alfa90=attackAngle;
		if(attackAngle>90){
			alfa90=-180+attackAngle;
		} else 
		if(attackAngle<-90){
			alfa90=180+attackAngle;
		}
		// Lift is perpendicular to the flow, in the vertical plane that contains it. Near 90
		// degrees the flow is parallel to up and the cross product would vanish, so the last
		// direction is kept.
		if(Math.Abs(attackAngle)<89.9f || Math.Abs(attackAngle)>90.1){//10/13/19
			vect1=Vector3.Cross(localSpeedVectNorml, Vector3.up );
			localLiftVect = Vector3.Cross(localSpeedVectNorml, vect1);
			localLiftVect=-localLiftVect;
		}

	
		// Drag points along the flow direction.
		localDragVect = localSpeedVect;
		float coef=1-Math.Abs(alfa90)/90;
		float coef1=coef;
		if(liftPosXLocked==1){
			coef=1;
		}
		if(liftPosZLocked==1){
			coef1=1;
		}
		float ox=liftPosXCoef;
		float oz=liftPosZCoef;
			localLiftPos = new Vector3(localSpeedVectNorml.x, 0, localSpeedVectNorml.z);

			localLiftPos.Normalize();

			localLiftPos.x = (-localLiftPos.x) * (lX)  * coef * ox + centerMove.x;
			localLiftPos.y = 0;
			localLiftPos.z = (-localLiftPos.z) * (lZ)  * coef1 * oz + centerMove.z;

		
		// For example, attackAngle 12 lies between table entries 10 (0.8) and 16 (0.7), giving 0.8
		// - 2 x 0.1/6 ≈ 0.767.
		float attackCoef = getLiftCoefV4( attackAngle);//x-attack y-coef
		float dragCoef1 = getDragCoefV4( attackAngle);//x-attack y-coef

		


		 mySpeedMs = localSpeedVect.magnitude;//10/3/19


// Below the model's water level, the waterCoef from ModelContext multiplies every factor; above
// it, the factors stay unchanged.
float waterCoef=1;
				if(pt.y<mctx.getWaterLevel()){
					waterCoef=mctx.getWaterCoef();
				}
float liftCoef1 = liftCoef * 0.3f*mctx.liftCoef*waterCoef;
float dragCoef2 = dragCoef * 0.3f*mctx.dragCoef*waterCoef;
float inducedDragCoef1 = inducedDragCoef * 0.3f*mctx.inducedDragCoef*waterCoef;

		// Both forces grow with area times speed squared. For example, area 2, speed 5, every
		// factor 1 and table lift 1 give lift 2 x 25 x 0.3 = 15. Drag adds a fixed 0.04 share of
		// the induced factor at every angle.
		lift = wingSize * mySpeedMs * mySpeedMs * liftCoef1 * attackCoef;
		drag = wingSize * mySpeedMs * mySpeedMs * (dragCoef2 * dragCoef1 + inducedDragCoef1 * 0.04f);


		localLiftVect.Normalize();  //10/3/19
		localDragVect.Normalize();  //10/3/19

		localLiftVect *= lift;//10/3/19
		localDragVect *= drag;//10/3/19

		// Once zeroed, the point maps to this object's world position, where both forces are
		// applied.
		localLiftPos*=0f;
		
		
		
			worldLiftPos =  transform.TransformPoint(localLiftPos);

			worldLiftVect =  transform.TransformDirection(localLiftVect);//10/3/19
			worldDragVect =  transform.TransformDirection(localDragVect);//10/3/19


		mctx.body.AddForceAtPosition(worldLiftVect, worldLiftPos);//10/3/19
		mctx.body.AddForceAtPosition(worldDragVect, worldLiftPos);//10/3/19
	}




	
	
	
		/// <summary>
		/// Takes the vertex bounds in mesh units, so the object's scale is not included. The Y
		/// bounds are forced to zero, keeping centerMove on the local y=0 plane, and the area is
		/// the X extent times the Z extent: x from -1 to 3 and z from 0 to 2 give centre (1,0,1)
		/// and area 8.
		/// </summary>
		void getMeshInfo(){
			MeshFilter mf = GetComponent<MeshFilter>();
			Mesh m = mf.sharedMesh;
			Vector3 [] pts=m.vertices;
			int s=m.vertexCount;

			for(int i=0;i<s;i++){
				if(pts[i].x<lX){
					lX=pts[i].x;
				}
				if(pts[i].x>hX){
					hX=pts[i].x;
				}
				
				if(pts[i].y<lY){
					lY=pts[i].y;
				}
				if(pts[i].y>hY){
					hY=pts[i].y;
				}
				if(pts[i].z<lZ){
					lZ=pts[i].z;
				}
				if(pts[i].z>hZ){
					hZ=pts[i].z;
				}
			}
			
			lY=hY;
			lY=0;
			hY=0;
			
			centerMove.x=(lX+hX)/2;
			centerMove.y=(lY+hY)/2;
			centerMove.z=(lZ+hZ)/2;
			
			lX=lX-centerMove.x;
			hX=hX-centerMove.x;

			
			lY=lY-centerMove.y;
			hY=hY-centerMove.y;

			lZ=lZ-centerMove.z;
			hZ=hZ-centerMove.z;
			
			
			
			
			wingSize=(hX-lX)*(hZ-lZ);

		}
		
	
	
    float[] lInd; float[] lData;
   
    /// <summary>
    /// Linear interpolation in the lift table. A negative angle reads the Neg table and negates the
    /// result, so lift changes sign with the angle. The first index is 0 and the angle is at least
    /// 0, so a match is found at i of 1 or more and i-1 stays valid; at exactly 180 no entry is
    /// larger and 0 is returned, which equals the table's last value.
    /// </summary>
    float getLiftCoefV4(float angle){
        lInd = customLiftIndex180Pos;
        lData = customLiftData180Pos;
        float neg=1f;
        if(angle<0){
			neg=-1f;
            angle=-angle;
            lInd = customLiftIndex180Neg;
            lData = customLiftData180Neg;
        }
		//устанавливаем границы
		if(angle<0){
			angle=0;
		}
		if(angle>180){angle=180;}       
        float s=0;
        for(int i=0;i<lInd.Length;i++){
            if(angle<lInd[i]){
                float c1=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
                s=lData[i-1]+(angle-lInd[i-1])*c1;
                return s*neg;
            }
        }
        return s*neg;
    }
 
   
    /// <summary>
    /// Same interpolation without the sign change, so drag at -a equals drag at a. The clamp sits
    /// inside the negative branch only.
    /// </summary>
    float getDragCoefV4(float angle){
        lInd = customDragIndex180Pos;
        lData = customDragData180Pos;
        if(angle<0){
            angle=-angle;
            lInd = customDragIndex180Neg;
            lData = customDragData180Neg;
        //устанавливаем границы
            if(angle<0){
                angle=0;
            }
            if(angle>180){angle=180;}
		}
        float s=0;
        for(int i=0;i<lInd.Length;i++){
            if(angle<lInd[i]){
                 float c1=(lData[i]-lData[i-1])/(lInd[i]-lInd[i-1]);
                s=lData[i-1]+(angle-lInd[i-1])*c1;
                return s;
            }
        }
        return s;
    }

	
    /// <summary>
    /// Same values as the positive tables; these are read for negative angles after the angle is
    /// made positive.
    /// </summary>
    private float[] customLiftIndex180Neg = new float[] { 0, 5f, 10, 16, 20, 25, 30, 45, 50, 60, 80f, 90f, 100, 120, 130, 135, 150, 155, 160, 164, 170, 175, 180 };
    private float[] customLiftData180Neg = new float[] { 0, .49f, .8f, .7f, .75f, .85f, 1f, 1.1f, 1.05f, .9f, .35f, 0, .35f, .9f, 1.05f, 1.1f, 1f, .85f, .75f, .7f, .8f, 0.49f, 0 };
    private float[] customDragIndex180Neg = new float[] { 0, 10f, 11, 20, 25, 30, 50, 60, 70, 80, 90f, 100, 110, 120, 130, 150, 155, 160, 169, 170, 180 };
    private float[] customDragData180Neg = new float[] { 0, .02f, .11f, .3f, .4f, .6f, 1.3f, 1.5f, 1.7f, 1.8f, 1.81f, 1.8f, 1.7f, 1.5f, 1.3f, .6f, .4f, .3f, .11f, .02f, 0 };
}
