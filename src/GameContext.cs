using UnityEngine;

/*
 * The state of the game being played: its mode (0 free flight, 1 a track game), where the sticks come
 * from (0 touch sticks, 2 the phone's tilt with rudder and throttle on the sticks), the world control
 * of a field built from tiles, and the water object found below the car.
 */
public class GameContext
{
	public WorldControl wc;
	private float controlSource;
	private float gameMode;
	private GameObject watObject;

	public float getControlSource() {
		return controlSource;
	}

	public void setControlSource(float s) {
		controlSource = s;
	}

	public float getGameMode() {
		return gameMode;
	}

	public void setGameMode(float m) {
		gameMode = m;
	}

	// the world of the field in play, made from the tile manager the field put in the scene; none without one
	public WorldControl getWorldControl() {
		if (wc != null && wc.tileManager != null) {
			return wc;
		}
		wc = null;
		GameObject tm = GameObject.Find(WorldControl.tileManagerName);
		if (tm != null) {
			Context ctx = Context.getContext();
			wc = new WorldControl(ctx.getLandGameItem(ctx.curLandscape), tm);
		}
		return wc;
	}

	public void setWatObject(GameObject go) {
		watObject = go;
	}
}
