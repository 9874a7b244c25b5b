/*
 * Drives a set of configurable particle water jets on a model and shows or hides a splash object,
 * scaling each jet by throttle or speed. Start reads the jet count from the model's item
 * parameters. initJetSystem then loads per-jet settings into parallel arrays indexed by jet and
 * builds one child particle system per jet, and setJetSystem is applied once with zero inputs.
 * Each Update turns the control axis into a 0..1 throttle and the rigidbody speed into miles per
 * hour, damps both for boats whose propeller sits above the water, and passes them to
 * setJetSystem, which rewrites every jet's particle modules. initJetSystem must run before
 * setJetSystem because it allocates the arrays that setJetSystem reads.
 */
using System;
using UnityEngine;

public class WaterBlastNew : MonoBehaviour{
    Context ctx;
    ModelContext mctx;
    /// <summary>
    /// Index of the controller axis that Update reads as throttle.
    /// </summary>
    private int tc = 3;
    /// <summary>
    /// When true the axis value is negated before mapping, so the two ends of the throttle swap.
    /// </summary>
    private bool reverse = false;
    float maxEmission;
    float maxVelocity2;
    float maxVelocity;
    float maxEmission1 = 500f;
    float maxVelocity1 = 12f;
    public float maxEnergy = 3.0f;
    public float maxEnergy1 = 3.0f;
    float maxEmission2 = 30f;
    public float maxEnergy2 = 3.0f;
    public float mode=0;
	
    /// <summary>
    /// Number of jets, read in Start; zero makes both jet methods return at once and skips the
    /// per-frame jet update.
    /// </summary>
    int waterJet = 0;
    float wFloatLiftCoef = 1f;
    Vector3 wFloatPos = new Vector3(0f, 0f, 0f);
    Vector3 wFloatScale = new Vector3(1f, 1f, 1f);
    Vector3 wFloatRot = new Vector3(0f, 0f, 0f);


    float[] wOption;

    Vector3[] waterLoc;
    Vector3[] waterRot;


    private SphereCollider waterSpereCol;
    ParticleSystem[] psysArr;
    /// <summary>
    /// Holds whichever jet's particle system is being configured; it is reassigned for each jet
    /// inside both loops.
    /// </summary>
    ParticleSystem psys;
    GameObject[] waterJetObj;
    /// <summary>
    /// Per jet: x picks how throttle and speed drive the jet (modes 0 to 5 in setJetSystem), and y
    /// and z are the input range mapped onto 0..1.
    /// </summary>
    Vector3[] wControlMode;
    Vector3[] wStartColor;
    Vector3[] wEndColor;
    float[] wStartAlpha, wEndAlpha;
    string[] wName;
    float[] wGravity;
    float[] wConeAngle;
    float[] wEmitRadius;
    float[] wMaxPart;
    float[] wPartRate;
    float[] wStartSize;
    float[] wExpandRate;
    float[] wStartSpeed;
    float[] wLifetime;
    /// <summary>
    /// Splash object found under this model by name in Start; it may be null, and every use checks
    /// for that.
    /// </summary>
    GameObject splash;
    /// <summary>
    /// Allocates one slot per jet in every parallel array, then fills them from the model's item
    /// parameters, each read by name and jet index together with a fallback value, for example 100
    /// particles per second for wPartRate. Vector settings such as waterLoc pass the array's zero
    /// vector as their fallback.
    /// </summary>
    void initJetSystem() {
        
        if (waterJet == 0) {
            return;
        }
        //Load water jet settings
 
        wOption = new float[waterJet];

        waterLoc = new Vector3[waterJet];
        waterRot = new Vector3[waterJet];

        psysArr = new ParticleSystem[waterJet];
        

        wName = new string[waterJet];
        wStartColor = new Vector3[waterJet];
        wEndColor = new Vector3[waterJet];

        wStartAlpha = new float[waterJet];
        wEndAlpha = new float[waterJet];

        wControlMode = new Vector3[waterJet];

        wGravity = new float[waterJet];
        wConeAngle = new float[waterJet];
        wEmitRadius = new float[waterJet];
        wMaxPart = new float[waterJet];
        wPartRate = new float[waterJet];
        wStartSize = new float[waterJet];
        wExpandRate = new float[waterJet];
        wStartSpeed = new float[waterJet];
        wLifetime = new float[waterJet];
        waterJetObj = new GameObject[waterJet];
        for (int n = 0; n < waterJet; n++) {

            //VECTORS
            waterLoc[n] = mctx.getMyGameItem().getParamVect(waterLoc[n], "waterLoc", n);
			Debug.Log("waterLoc["+n+"]="+waterLoc[n]);
            waterRot[n] = mctx.getMyGameItem().getParamVect(waterRot[n], "waterRot", n);
            wControlMode[n] = mctx.getMyGameItem().getParamVect(wControlMode[n], "wControlMode", n);
			Debug.Log("wControlMode["+n+"]="+wControlMode[n]);
			wStartColor[n] = mctx.getMyGameItem().getParamVect(new Vector3(1f, 1f, 1f), "wStartColor", n);
			wEndColor[n] = mctx.getMyGameItem().getParamVect(new Vector3(1f, 1f, 1f), "wEndColor", n);


			//NUMBERS
			wStartAlpha[n] = mctx.getMyGameItem().getParamNum(1f, "wStartAlpha", n);
			wEndAlpha[n] = mctx.getMyGameItem().getParamNum(0.1f, "wEndAlpha", n);

			wOption[n] = mctx.getMyGameItem().getParamNum(0, "wOption", n);


			//TEXTS
			wName[n] = mctx.getMyGameItem().getParamVal("Splash", "wName", n);

			wGravity[n] = mctx.getMyGameItem().getParamNum(-9f, "wGravity", n);
			wConeAngle[n] = mctx.getMyGameItem().getParamNum(10f, "wConeAngle", n);
			wEmitRadius[n] = mctx.getMyGameItem().getParamNum(0.1f, "wEmitRadius", n);
			wMaxPart[n] = mctx.getMyGameItem().getParamNum(1000f, "wMaxPart", n);
			wPartRate[n] = mctx.getMyGameItem().getParamNum(100f, "wPartRate", n);
			wStartSize[n] = mctx.getMyGameItem().getParamNum(0.1f, "wStartSize", n);
			wExpandRate[n] = mctx.getMyGameItem().getParamNum(1f, "wExpandRate", n);
			wStartSpeed[n] = mctx.getMyGameItem().getParamNum(6f, "wStartSpeed", n);
			wLifetime[n] = mctx.getMyGameItem().getParamNum(5f, "wLifetime", n);
		}
        //END load

        //Create Water jets objects

        for (int n = 0; n < waterJet; n++) {
            // Each jet becomes a child named WaterJet1, WaterJet2 and so on, placed at its
            // waterLoc. Its rotation starts at zero, and the configured waterRot is applied later
            // by setJetSystem.
            waterJetObj[n] = new GameObject();
            waterJetObj[n].transform.parent = gameObject.transform;
            waterJetObj[n].name = "WaterJet" + (n + 1);
            waterJetObj[n].transform.localPosition = waterLoc[n];
            Vector3 r = new Vector3(0, 0, 0);
            waterJetObj[n].transform.localRotation = Quaternion.Euler(r);
            //Add particle system
            psysArr[n] = waterJetObj[n].AddComponent(typeof(ParticleSystem)) as ParticleSystem;
            psys = psysArr[n];
            
            // The material is loaded from Resources under Common/Particles by the jet's wName,
            // which defaults to Splash. A failed or missing load leaves mat null; this is logged
            // and mat is still assigned to the renderer.
            string mpath = "Common/Particles/" + wName[n];
            Debug.Log("Try loading material  material " + mpath);

            Material mat = null;
            try {
                mat = (Material)Resources.Load(mpath);
            }
            catch (Exception e1) {
                Debug.Log("Load material error:  " + e1.Message);
            }
            if (mat == null) {
                Debug.Log(" load null material " + mpath);
            }
            // Adding a ParticleSystem also adds its renderer, so this lookup normally succeeds;
            // shadows are turned off and the on-screen particle size is bounded.
            ParticleSystemRenderer r1 = waterJetObj[n].GetComponent<ParticleSystemRenderer>();
            if (r1 != null) {
                r1.material = mat;
                r1.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                r1.receiveShadows = false;
                r1.maxParticleSize = 10;
                r1.minParticleSize = 0.01f;
            }
            if (r1 == null) {
                Debug.Log(" particle system renderer is null");
            }
            // These starting values are overwritten by setJetSystem, which Start calls right
            // after.
            psys.loop = true;//Loop Particle
            psys.startLifetime = wLifetime[n];
            psys.startSize = wStartSize[n];
            psys.startSpeed = wStartSpeed[n];

            psys.simulationSpace = ParticleSystemSimulationSpace.Local;



        }

    }
    /// <summary>
    /// trt is throttle in 0..1 and spd is speed in miles per hour. For each jet the control mode
    /// turns these into a factor a, and coef1 is the scale applied to settings with a positive
    /// value: modes 1 and 2 set coef1 to a, while modes 0, 3, 4 and 5 leave it at 1. A setting with
    /// a negative value is scaled by -a instead, so its sign cancels and its magnitude is scaled by
    /// a whatever the mode.
    /// </summary>
    void setJetSystem(float trt, float spd) {//trt - 0-1  spd - MPH

		float coef=1f;
		float coef1=1f;

        if (waterJet == 0) {
            return;
        }
        float a=0f;
        float b =0f;

        for(int n=0;n<waterJet;n++){
            a=trt;
            b=spd;
			
			psys=psysArr[n];
			
			coef=1f;
			coef1=1f;
			
			// Mode 0 ignores both inputs; because a is 1, a negative setting simply yields its
			// magnitude.
			if(wControlMode[n].x==0){
				a=1f;
			} else 
			if(wControlMode[n].x==1){
				// Mode 1 maps throttle over y..z. For example, y=0.2, z=1 and trt=0.6 give a=0.5,
				// which also becomes coef1.
				a=getVal(a,wControlMode[n].y,wControlMode[n].z,0f,1f);
				a=a*1f;
                coef1 = a;
            } else 
            if (wControlMode[n].x == 2) {
				// Mode 2 does the same with speed, so its y and z are in miles per hour.
				a=getVal(b,wControlMode[n].y,wControlMode[n].z,0f,1f);
				coef1 = a;
			}else 

			if(wControlMode[n].x==3){
				a=getVal(a,wControlMode[n].y,wControlMode[n].z,0f,1f);
				a=a*1f;
			}else 

			if(wControlMode[n].x==4){
				a=getVal(b,wControlMode[n].y,wControlMode[n].z,0f,1f);
			}else 
			if(wControlMode[n].x==5){
				// Mode 5 takes the larger of throttle (floored at 0.02) and mapped speed, so a
				// moving craft keeps the jet running at idle throttle.
				a=getVal(a,0.02f,1f,0f,1f);
				float c=getVal(b,wControlMode[n].y,wControlMode[n].z,0f,1f);
				if(a<c){
					a=c;
				}
				a=a*1f;
			}

            // X rotation follows the same sign rule. With waterRot.x negative the final angle is
            // waterRot.x times a; otherwise it is -waterRot.x times coef1.
            if (waterRot[n].x < 0) {
                coef = -a;
            }
            else {
                coef = coef1;
            }

            Vector3 r = new Vector3(-waterRot[n].x * coef, +waterRot[n].y, +waterRot[n].z);
			
            waterJetObj[n].transform.localRotation = Quaternion.Euler(r);
			
			
			// Applies wGravity as a constant force along the jet's local y axis, default -9;
			// because the force is local, it turns with the jet.
			var f0 = psys.forceOverLifetime;
            f0.space = ParticleSystemSimulationSpace.Local;
			f0.y = new ParticleSystem.MinMaxCurve( wGravity[n]);
			f0.enabled=true;
			
			
			ParticleSystem.ShapeModule s1 = psys.shape;
			if(wConeAngle[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			s1.angle=wConeAngle[n]*coef;
			if(wEmitRadius[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			s1.radius=wEmitRadius[n]*coef;
			psys.maxParticles=(int)wMaxPart[n];
			psys.startSize=wStartSize[n];
			//EmissionModule
			
			var ePS=psys.emission;
			if(wPartRate[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			ePS.rate=new ParticleSystem.MinMaxCurve(wPartRate[n]*coef);
			
			if(wStartSpeed[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			// A fifth of the configured speed is always kept, and the scaled part adds on top. For
			// example, 6 with coef 0.5 gives 1.2 + 3 = 4.2.
			psys.startSpeed=wStartSpeed[n]*0.2f+ wStartSpeed[n]*coef;
			
			//SizeOverLifeTimeModule
			
			var sol = psys.sizeOverLifetime;
			sol.enabled=true;
			
			// Particles start at full size and end their life at wExpandRate times coef; for
			// example, 3 with coef 1 triples them.
			AnimationCurve curve1 = new AnimationCurve();
			curve1.AddKey(0f, 1.0f);
			if(wExpandRate[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			curve1.AddKey(1.0f, wExpandRate[n]*coef);
			sol.size=new ParticleSystem.MinMaxCurve(1,curve1);
			
			if(wLifetime[n]<0){
				coef = -a;
			}
			else{
				coef = coef1;
			}
			psys.startLifetime=wLifetime[n]*coef;
			
			psys.simulationSpace=ParticleSystemSimulationSpace.Local;
			
			
			
			// Each particle spins about z at a random rate between 0.5 and 0.9 radians per second.
			ParticleSystem.RotationOverLifetimeModule ro= psys.rotationOverLifetime;
	ro.separateAxes=true;
	ro.z=new ParticleSystem.MinMaxCurve(0.5f,0.9f);
	ro.enabled=true;
	
	ParticleSystem.ColorOverLifetimeModule col = psys.colorOverLifetime;

    float outAlpha = 1f;

    // Colour and alpha fade linearly from the start settings to the end settings over each
    // particle's life; the defaults go from opaque white to 0.1 alpha.
    Gradient grad = new Gradient();
    Color st=new Color(wStartColor[n].x, wStartColor[n].y, wStartColor[n].z);
    Color ed=new Color(wEndColor[n].x, wEndColor[n].y, wEndColor[n].z);
    grad.SetKeys(new GradientColorKey[] { new GradientColorKey(st, 0.0f), new GradientColorKey(ed, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(wStartAlpha[n], 0.0f), new GradientAlphaKey(wEndAlpha[n], 1.0f) } );
    col.color = new ParticleSystem.MinMaxGradient(grad);

    col.enabled = true;

        }
    }
    /// <summary>
    /// Clamps f to x1..x2 and maps it linearly onto fx1..fx2. For example, f=30, x1=10, x2=50,
    /// fx1=0 and fx2=1 give 0.5, and any f above 50 gives 1.
    /// </summary>
    float getVal(float f, float x1, float x2, float fx1, float fx2){
        if(f>x2){f=x2;}
        if(f<x1){f=x1;}
        f=(f-x1)/(x2-x1);
        return fx1+(fx2-fx1)*f;
    }
    /// <summary>
    /// Needs a ModelContext on the root object. The current jet count of 0 is passed as the
    /// fallback, so a model without the waterJet parameter gets no jets.
    /// </summary>
    void Start(){
        ctx=Context.getContext();
        mctx = transform.root.gameObject.GetComponent<ModelContext>();

        splash = findObject("Water Surface Splash", gameObject);
        waterJet = (int)mctx.getMyGameItem().getParamNum(waterJet, "waterJet", 0);
		Debug.Log("1waterJet="+waterJet);
        if (waterJet > 0) {
			initJetSystem();
			setJetSystem(0f,0f);
		}

    }
	void Update() {
		if(ctx==null){return;}
		if(ctx.ctl==null){return;}
		
		if(mctx==null){return;}

// The axis value in -1..1 becomes 0..1; for example, -0.4 gives 0.3.
float trt= ctx.ctl.getAxis(tc);
	if(reverse){
			trt=-trt;
	}
	trt=(trt+1)/2;
	
	
	float fps=ctx.fps1;
    if (fps > 60) { fps = 60; }
    fps = fps / 60f;
	
	

	// Rigidbody speed in metres per second times 2.23694 gives miles per hour.
	float spd = ctx.modelObject.GetComponent<Rigidbody>().velocity.magnitude * 2.23694f;
    fps=1f;
    maxEmission=maxEmission1*fps;
	maxEnergy=maxEnergy1*fps;
	maxVelocity=maxVelocity1*fps;
	
	// For boats, a propeller above the water surface fades throttle linearly over a 0.1 gap:
	// df=0.05 multiplies trt by 0.5, and a gap of 0.1 or more gives zero. Speed is also cut to 40%
	// and the splash is hidden.
	if(mctx.getMType()==Context.M_BOAT){
		float df=mctx.getPropLevel()-mctx.getWaterLevel();
		if(df>0){
			float totalLvl=0.1f;
			if (df > totalLvl) { df = totalLvl; }
			df=1f-df/totalLvl;
			trt*=df;
			spd*=0.4f;
			if(splash!=null){splash.SetActive(false);}
		}else 
		if(spd<5){
			if(splash!=null){splash.SetActive(false);}
		}else{
			if(splash!=null){splash.SetActive(true);}
		}
		
	}
	
	if(waterJet>0){
        setJetSystem(trt, spd);
	}
	}
	



    /// <summary>
    /// Depth-first search that returns the first object with the given name, checking go itself
    /// before its children in order. It returns null when go is null or nothing matches.
    /// </summary>
    GameObject findObject(string name, GameObject go){
        if(go==null){return null;}
        if(go.transform.childCount==0 || go.name==name){
            if(go.name==name){
                return go;
            }
            return null;
        }
        for(int i=0;i<go.transform.childCount;i++){
            GameObject goo= findObject(name,go.transform.GetChild(i).gameObject);
            if(goo!=null){
                return goo;
            }
        }
        return null;

    }


}
