using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/*
 * A curve of the wind: points (x, y) joined by straight lines, read at any x (before the first point
 * the first y, after the last the last y). A curve with a period repeats along x; one with a speed
 * moves along x as its script runs (update), so a gust curve read at 0 rises and falls in time, and
 * a bend curve read along the field travels downwind.
 *
 * loadScript reads a wind script, a text resource of one entry a line ("//" starts a comment):
 *   name TEXT         the wind's name          desc TEXT         a line of its description
 *   source            starts a wind source; the entries after it belong to it:
 *   speed V           winGenSpeed, m/s at gust value 1
 *   distScale V, verClip V, verDeg V, horClip V, horDeg V    (as Wind.getWindVect uses them)
 *   rot X Y Z         the source's rotation in degrees      pos X Y Z   its position
 *   gen|dist|ver|hor|mask PERIOD SPEED X1 Y1 X2 Y2 ...      a curve of that kind
 */
public class WindCurve
{
	public static string windPath = "wind";

	public float[] px;
	public float[] py;
	public float period;
	public float speed;
	public float shift;

	public WindCurve(float period, float speed, float[] px, float[] py) {
		this.period = period;
		this.speed = speed;
		this.px = px;
		this.py = py;
	}

	public float getValue(float x) {
		x -= shift;
		if (period > 0) {
			x = (x - px[0]) % period;
			if (x < 0) {
				x += period;
			}
			x += px[0];
		}
		if (x <= px[0]) {
			return py[0];
		}
		for (int i = 1; i < px.Length; i++) {
			if (x <= px[i]) {
				return py[i - 1] + (py[i] - py[i - 1]) * (x - px[i - 1]) / (px[i] - px[i - 1]);
			}
		}
		return py[py.Length - 1];
	}

	public void update(float dt) {
		shift += speed * dt;
		if (period > 0) {
			shift %= period;
		}
	}

	public static WindScript loadScript(string path, string name) {
		TextAsset ta = Resources.Load(path + "/" + name, typeof(TextAsset)) as TextAsset;
		if (ta == null) {
			return null;
		}
		WindScript ws = new WindScript();
		ws.name = name;
		List<string> desc = new List<string>();
		List<WindDef> defs = new List<WindDef>();
		WindDef wd = null;
		foreach (string line in ta.text.Split('\n')) {
			string s = line;
			int c = s.IndexOf("//");
			if (c >= 0) {
				s = s.Substring(0, c);
			}
			s = s.Trim();
			if (s.Length == 0) {
				continue;
			}
			string[] w = s.Split((char[])null, 2, System.StringSplitOptions.RemoveEmptyEntries);
			string key = w[0];
			string rest = w.Length > 1 ? w[1].Trim() : string.Empty;
			if (key == "name") {
				ws.name = rest;
			} else if (key == "desc") {
				desc.Add(rest);
			} else if (key == "source") {
				wd = new WindDef();
				defs.Add(wd);
			} else if (wd != null) {
				wd.set(key, numbers(rest));
			}
		}
		ws.description = desc.ToArray();
		if (defs.Count > 0) {
			ws.winDef = defs.ToArray();
		}
		return ws;
	}

	private static float[] numbers(string s) {
		string[] w = s.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
		float[] f = new float[w.Length];
		for (int i = 0; i < w.Length; i++) {
			f[i] = float.Parse(w[i], CultureInfo.InvariantCulture);
		}
		return f;
	}
}

/*
 * A loaded wind: its name, description and sources; update moves all its curves on by dt seconds.
 */
public class WindScript
{
	public string name;
	public string[] description;
	public WindDef[] winDef;

	public void update(float dt) {
		if (winDef == null) {
			return;
		}
		for (int i = 0; i < winDef.Length; i++) {
			winDef[i].update(dt);
		}
	}
}

/*
 * One source of wind and its curves (see Wind.getWindVect for what each one does).
 */
public class WindDef
{
	public float winGenSpeed, winDistScale, winVerClip, winVerDeg, winHorClip, winHorDeg;
	public Vector3 windRotVec, windPos;
	public WindCurve[] winDist, winGen, winVer, winHor, winMask;

	public void set(string key, float[] v) {
		float oneDeg = 0.017453292f;
		switch (key) {
			case "speed": winGenSpeed = v[0]; break;
			case "distScale": winDistScale = v[0]; break;
			case "verClip": winVerClip = v[0]; break;
			case "verDeg": winVerDeg = v[0]; break;
			case "horClip": winHorClip = v[0]; break;
			case "horDeg": winHorDeg = v[0]; break;
			case "rot": windRotVec = new Vector3(v[0], v[1], v[2]) * oneDeg; break;
			case "pos": windPos = new Vector3(v[0], v[1], v[2]); break;
			case "gen": winGen = add(winGen, curve(v)); break;
			case "dist": winDist = add(winDist, curve(v)); break;
			case "ver": winVer = add(winVer, curve(v)); break;
			case "hor": winHor = add(winHor, curve(v)); break;
			case "mask": winMask = add(winMask, curve(v)); break;
		}
	}

	private static WindCurve curve(float[] v) {
		int n = (v.Length - 2) / 2;
		float[] px = new float[n];
		float[] py = new float[n];
		for (int i = 0; i < n; i++) {
			px[i] = v[2 + 2 * i];
			py[i] = v[3 + 2 * i];
		}
		return new WindCurve(v[0], v[1], px, py);
	}

	private static WindCurve[] add(WindCurve[] a, WindCurve c) {
		List<WindCurve> l = a == null ? new List<WindCurve>() : new List<WindCurve>(a);
		l.Add(c);
		return l.ToArray();
	}

	public void update(float dt) {
		update(winDist, dt);
		update(winGen, dt);
		update(winVer, dt);
		update(winHor, dt);
		update(winMask, dt);
	}

	private static void update(WindCurve[] a, float dt) {
		if (a == null) {
			return;
		}
		for (int i = 0; i < a.Length; i++) {
			a[i].update(dt);
		}
	}
}
