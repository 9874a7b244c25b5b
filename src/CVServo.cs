/*
 * Steps a servo position, held within -1 to 1, toward a stick value at one unit per servoSpeed
 * seconds, or copies the stick at once for type 6; the constructor sets type 3 and 0.17, and
 * setPosition and reset overwrite the position that getPosition moves from.
 */
using System;
using UnityEngine;

public class CVServo{
  const int NORMAL_3POLE=1;
  const int NORMAL_5POLE=2;
  const int NORMAL_CORELESS=3;
  const int DIGITAL_5POLE=4;
  const int DIGITAL_CORELESS=5;
  const int DIRECT_ULTRAFAST=6;

  float deadBand;
  float servoSpeed=0.2f; //0.230548320 秒/60度(4.8V) 0.191492536 秒/60度(6.0V)
  int servoType;
  float servoStartValue;

  float curSpeed;
  float curPos;
  float tCurrent;
  float tDist;
  float tAcc;

	public CVServo(){
    setServoType(NORMAL_CORELESS);
    setServoSpeed(0.17f);
	}
  public void setServoSpeed(float t){
    servoSpeed=t;
  }

  public void setPosition(float t){
    curPos=t;
  }
  public float getServoType(){
    return servoType;
  }

  public void setServoType(int type){
    servoType=type;
  }
  public float getPosition(float stickPos, float dt){
    if(servoType==DIRECT_ULTRAFAST){
      curPos=stickPos;
      if(curPos>1.0f) curPos=1.0f;
      if(curPos<-1.0f) curPos=-1.0f;
      return curPos;
    }
    if(dt==0) return curPos;
    float d=1.0f;
    if(curPos>stickPos) d=-1.0f;
    // Within one step of the target the step shrinks to ten times the gap: with servoSpeed 0.17
    // and dt 0.01 a full step is 0.0588, so a 0.05 gap moves 0.0294.
    if(System.Math.Abs(curPos-stickPos)<dt/servoSpeed){
      d=10.0f*d*System.Math.Abs(curPos-stickPos);
    }
    curPos=curPos + d*dt/servoSpeed;

    if(curPos>1.0f) curPos=1.0f;
    if(curPos<-1.0f) curPos=-1.0f;
    return curPos;
  }
  public void reset(){
    curSpeed=0;
    curPos=0;
  }

}
