using UnityEngine;

// Finds the gamepad axis the player moves: init takes the centred sticks, update samples the axes
// X1..Xn every sampleTime, check gives the axis that moved (-1 while waiting, -2 when nothing moved
// within waitTime) and setChan hands it to a control slot of ctx.cd.
public class Meter1 {
	private static int axisNum = 20;
	private static float moveLimit = 0.5f;

	private float [] center = new float[axisNum];
	private float [] move = new float[axisNum];
	private bool [] assigned = new bool[axisNum];
	private float waitTime;
	private float sampleTime;
	private float waitTimer;
	private float sampleTimer;
	private int chan = -1;
	private bool running;

	private float getAxis(int i) {
		return Input.GetAxis("X" + (i + 1));
	}

	public void init(float waitTime, float sampleTime) {
		this.waitTime = waitTime;
		this.sampleTime = sampleTime;
		for(int i=0;i<axisNum;i++) {
			center[i] = getAxis(i);
			assigned[i] = false;
		}
		running = true;
		reset();
	}

	public void update(float dt) {
		if(!running || chan != -1) {
			return;
		}
		waitTimer = waitTimer - dt;
		sampleTimer = sampleTimer - dt;
		if(sampleTimer > 0.0f) {
			return;
		}
		sampleTimer = sampleTime;

		float max = moveLimit;
		for(int i=0;i<axisNum;i++) {
			move[i] = getAxis(i) - center[i];
			if(!assigned[i] && Mathf.Abs(move[i]) > max) {
				max = Mathf.Abs(move[i]);
				chan = i;
			}
		}
		if(chan == -1 && waitTimer <= 0.0f) {
			chan = -2;
		}
	}

	public int check() {
		return chan;
	}

	// slot: 0 aileron, 1 elevator, 2 throttle, 3 rudder; the asked direction reads +1
	public void setChan(Context ctx, int slot) {
		ctx.cd.ctlChanInd[slot] = chan;
		ctx.cd.ctlChanName[slot] = "X" + (chan + 1);
		ctx.cd.ctlChanCenter[slot] = center[chan];
		ctx.cd.ctlChanDir[slot] = move[chan] > 0.0f ? 1.0f : -1.0f;
		assigned[chan] = true;
	}

	public void reset() {
		chan = -1;
		waitTimer = waitTime;
		sampleTimer = sampleTime;
	}

	public void stop() {
		running = false;
	}
}
