/*
 * Turns a loaded wind script into a wind vector at any point in space. calcWind runs once per
 * frame: it reloads the script when loadFlag asks for it, then advances the script by dt.
 * getWindVect turns the world back by windDir. It adds up every active source in ws.winDef, each
 * one bent by its curves, masked and then rotated back into place, and turns the sum by windDir.
 * rotXYZ builds every rotation it uses. showWindArray samples that field over a centred grid
 * through showWind.
 */
using UnityEngine;

public class Wind {

  public float oneDeg=0.017453292f;// (3.14159...)/(180.0)

  internal float timeSec;
  public string windPath = "wind";
  public string windScriptName = "SummerDay3";

  internal float timeToGust;
  internal float gustLength;
  internal float gustMaxSpeed;
  internal float timeNoGust;
  internal float timeGustOn;
  internal float gustSpeed;

  internal float timeToGustT;
  internal float gustLengthT;
  internal float gustMaxSpeedT;
  internal float timeNoGustT;
  internal float timeGustOnT;
  internal float gustSpeedT;

  internal float timeToTurb;
  internal float turbLength;
  internal float turbMaxSpeed;
  internal float timeNoTurb;
  internal float timeTurbOn;
  internal float turbSpeed;

  internal Context ctx;

  public Wind(Context ctx) {
    this.ctx = ctx;
  }

  public WindScript ws;

  /// <summary>
  /// Wind heading in degrees about Y; getWindVect turns it into radians for rotXYZ.
  /// </summary>
  public float windDir;
  /// <summary>
  /// Scales the strength of every source at once.
  /// </summary>
  public float windCoef=1.0f;
  private Vector3 windVect_ = new Vector3(0, 0, 0);
  private Vector3 windVectAbs = new Vector3(0, 0, 0);
  /// <summary>
  /// Reloads before updating, so a script requested this frame is advanced with the same dt.
  /// </summary>
  public virtual void calcWind(float dt) {

    loadWind();

    if (ws != null) {
      ws.update(dt);

    }

  }

  /// <summary>
  /// Any nonzero value asks for one reload; loadWind clears it, so each request loads only once.
  /// </summary>
  public float loadFlag=0;
  public virtual void loadWind() {
    if (loadFlag == 0) return;
    loadFlag = 0;
    // Cleared before loading, so a missing name or a failed load leaves no script, and getWindVect
    // then returns zero.
    ws = null;
    if (windScriptName == null) return;
    ws = WindCurve.loadScript(windPath, windScriptName);
    if (ws == null) {
      return;
    }


  }

  /// <summary>
  /// Returned for NaN input, missing data or any exception.
  /// </summary>
  internal Vector3 zeroVect = new Vector3(0, 0, 0);
  internal Matrix4x4 windRot = Matrix4x4.identity;
  public virtual Vector3 getWindVect(Vector3 pos) {
    // A NaN is the only float not equal to itself.
    if (pos.x != pos.x) return zeroVect;//NaN protect
    if (pos.y != pos.y) return zeroVect;//NaN protect
    if (pos.z != pos.z) return zeroVect;//NaN protect
    if (ws == null) return zeroVect;
    if (ws.winDef == null) return zeroVect;
    try {
      windRot = Matrix4x4.identity;
      windRot = rotXYZ(windRot, new Vector3(0, oneDeg * windDir, 0));

      Vector3 currPos = new Vector3(pos.x, pos.y, pos.z);
      currPos = windRot.inverse.MultiplyPoint(currPos);

      float angleDist = 0;
      float angleGen = 0;
      float angleZ = 0;
      float angleY = 0;
      float angleDist1 = 0;

      float maskGen = 1;
      float maskGenY = 1;
      float maskGenX = 1;

      Vector3 v1 = new Vector3(0, 0, 0);
      Vector3 v2 = new Vector3(0, 0, 0);

      int k;
      for (k = 0; k < ws.winDef.Length; k++) {
        // A source whose speed is zero adds nothing, so it is skipped.
        if (ws.winDef[k].winGenSpeed == 0) continue;
        
        windRot1 = Matrix4x4.identity;
        windRot2 = Matrix4x4.identity;
        // The source's own rotation, in radians; it gives the local frame for the masks and turns
        // the source's vector back at the end.
        windRot2 = rotXYZ(windRot2, ws.winDef[k].windRotVec);

        Vector3 currPos1 = new Vector3(currPos.x, currPos.y, currPos.z);
        currPos1.x -= ws.winDef[k].windPos.x;
        currPos1.y -= ws.winDef[k].windPos.y;
        currPos1.z -= ws.winDef[k].windPos.z;
        currPos1 = windRot2.MultiplyPoint(currPos1);

        angleDist = 0;
        // The summed curves, sampled at z, shift the x at which the bend curves below are read, so
        // the bend varies with distance.
        if (ws.winDef[k].winDist != null) {
          for (int j = 0; j < ws.winDef[k].winDist.Length; j++) {
            angleDist += ws.winDef[k].winDist[j].getValue(currPos.z);
          }
        }

        angleDist *= ws.winDef[k].winDistScale;

        angleGen = 0;
        if (ws.winDef[k].winGen != null) {
          for (int j = 0; j < ws.winDef[k].winGen.Length; j++) {
            angleGen += ws.winDef[k].winGen[j].getValue(0) * ws.winDef[k].winGenSpeed;
          }
          
        }
        angleZ = 0;
        if (ws.winDef[k].winVer != null) {
          for (int j = 0; j < ws.winDef[k].winVer.Length; j++) {
            angleZ += ws.winDef[k].winVer[j].getValue(currPos.x + angleDist);
          }
        }

        // The sum is clamped to ±clip and normalised to -1..1, then scaled to winVerDeg in
        // radians. Clip 2, sum 3 gives 2, then 1, then winVerDeg 30 gives 30/180*π ≈ 0.524. A clip
        // of zero or less means no bend.
        if (ws.winDef[k].winVerClip > 0) {
          if (angleZ > ws.winDef[k].winVerClip) angleZ = ws.winDef[k].winVerClip;
          if (angleZ < -ws.winDef[k].winVerClip) angleZ = -ws.winDef[k].winVerClip;
          angleZ /= ws.winDef[k].winVerClip;
          angleZ = ws.winDef[k].winVerDeg / 180 * (angleZ * Mathf.PI);
        } else {
          angleZ = 0;
        }
        angleDist1 = angleZ;

        angleZ = 0;
        if (ws.winDef[k].winHor != null) {
          for (int j = 0; j < ws.winDef[k].winHor.Length; j++) {
            angleZ += ws.winDef[k].winHor[j].getValue(currPos.x + angleDist);
          }
        }

        if (ws.winDef[k].winHorClip > 0) {
          if (angleZ > ws.winDef[k].winHorClip) angleZ = ws.winDef[k].winHorClip;
          if (angleZ < -ws.winDef[k].winHorClip) angleZ = -ws.winDef[k].winHorClip;
          angleZ /= ws.winDef[k].winHorClip;
          angleZ = ws.winDef[k].winHorDeg / 180 * (angleZ * Mathf.PI);
        } else {
          angleZ = 0;
        }
        angleY = angleZ;

        // The horizontal bend turns about Y and the vertical bend about Z.
        Vector3 rv1 = new Vector3(0, angleY, angleDist1);

        //winMask*********************************
        maskGen = 1;
        maskGenY = 1;
        maskGenX = 1;
        // Masks 0, 1 and 2 are read along local x, y and z; a missing mask keeps its factor 1. An
        // exception is logged, and masks not yet read stay 1.
        try {
          if (ws.winDef[k].winMask != null) {

            if (ws.winDef[k].winMask.Length > 0) {
              maskGen = ws.winDef[k].winMask[0].getValue(currPos1.x);
            }
            if (ws.winDef[k].winMask.Length > 1) {
              maskGenY = ws.winDef[k].winMask[1].getValue(currPos1.y);
            }
            if (ws.winDef[k].winMask.Length > 2) {
              maskGenX = ws.winDef[k].winMask[2].getValue(currPos1.z);
            }
          }
        } catch (System.Exception ex) {
          Debug.Log(ex.ToString());
          Debug.Log(ex.StackTrace);
        }
        //***********************************WinMask


        v2.x = angleGen  * maskGen * maskGenY * maskGenX * windCoef;
        v2.y = 0;
        v2.z = 0;

        windRot1 = rotXYZ(windRot1, rv1);
        v2 = windRot1.MultiplyVector(v2);
        v2 = windRot2.MultiplyVector(v2);
        v1 += v2;
      }


      v1 = windRot.MultiplyVector(v1);
      return v1;
    } catch (System.Exception) {
      // Any failure gives no wind rather than passing an exception to the caller.
      return zeroVect;
    }
  }

  /// <summary>
  /// Scratch matrices rebuilt for each source, so after a call they hold the last source's
  /// rotations.
  /// </summary>
  internal Matrix4x4 windRot1 = Matrix4x4.identity;
  internal Matrix4x4 windRot2 = Matrix4x4.identity;

  public static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
    // Builds the rotation from the matrix's forward (column 2) and up (column 1) axes.
    return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
  }

  /// <summary>
  /// Ignores m and returns a fresh rotation with no translation and unit scale. Angles come in
  /// radians and are divided by oneDeg into degrees for Quaternion.Euler, then multiplied in X, Y,
  /// Z order.
  /// </summary>
  public Matrix4x4 rotXYZ(Matrix4x4 m, Vector3 vrot) {
    m = Matrix4x4.identity;

    Vector3 p = new Vector3();
    Quaternion q = new Quaternion();
    Vector3 vscale = new Vector3(1, 1, 1);
    q = Quaternion.Euler(vrot.x / oneDeg, 0, 0);
    q *= Quaternion.Euler(0, vrot.y / oneDeg, 0);
    q *= Quaternion.Euler(0, 0, vrot.z / oneDeg);

    Matrix4x4 m1 = Matrix4x4.TRS(p, q, vscale);
    return m1;
  }

  private Vector3 windVect11 = new Vector3(-10, -2, 0);
  public virtual void showWindArray(float x, float y, float z, float xStep, float zStep, int xInd, int zInd) {
    Vector3 v1 = new Vector3();
    // The start is moved back by half the span. x=0, xStep 2, xInd 4 gives x=-4, -2, 0, 2. Counts
    // of zero or less sample nothing.
    x -= xStep * 0.5f * xInd;
    z -= zStep * 0.5f * zInd;
    for (int i = 0; i < xInd; i++) {
      for (int j = 0; j < zInd; j++) {
        v1.x = x + i * xStep;
        v1.y = y;
        v1.z = z + j * zStep;
        showWind(v1);
      }
    }
  }

  public virtual void showWind(Vector3 p1) {
    // Any exception is dropped, so one bad point does not stop a grid pass.
    try {
      Vector3 vAbs = getWindVect(p1);
    } catch (System.Exception) {
    }
  }
}
