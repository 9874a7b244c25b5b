using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMenu {

	// each menu has its own ID, that equals to a flag moved to the position (onValue)
	// If some other menu (another flag) is moved, this menu should be unloaded. The same is done, when
	// this menu activates some other menu
	private int myid = -1;
	private int curId = -1; // current flag, that is on
	public int onFlag;
	// items, that can be accessed by the user - Hashtable and/or GameObject list
	public Hashtable ht;
	public List<GameObject> goList;

	private int state;
	private create createPtr;
	private update updatePtr;
	private destroy destroyPtr;

	private float vScale = 1f;
	private float vScaleR = 1f;
	private float addScale = 0.88f;

	public UIMenu(int onValue, create c, update u, destroy d) {
		myid = onValue;
		createPtr = c;
		updatePtr = u;
		destroyPtr = d;
		ht = new Hashtable ();
		goList = new List<GameObject> ();
	}

	public void update(int f) {
		onFlag = f;
		this.update ();
	}

	/// <summary>
	/// *** Update() function  for UIMenu.
	/// It would be common to call this function 3 times in a 'parent' 
	/// </summary>
	public void update () {
		try {
			curId = onFlag;
			if (onFlag == myid) {
				if (state == 0) {
					// create menu called only once
					state = 1;
					if (createPtr != null) createPtr (this);
				} else {
					scaleUIForBanner(this, Context.getContext().addMan.bannerShown);
					if (updatePtr != null) updatePtr (this);
				}
			} else {
				if (state == 0) {
					return;
				}
				state = 0;

				// delete objects
				if (destroyPtr != null) destroyPtr (this);
				ht.Clear ();
				foreach (GameObject go in goList) {
					UnityEngine.Object.Destroy (go);
				}
				goList.Clear ();
			}
		} catch (System.Exception e) {
			Debug.Log ("UIMenu update Exeption ex=" + e.Message);
		}
	}

	public Text getTextObject(string name) {
		foreach (GameObject go in goList) {
			if (go.name == name) {
				try {
					Text t = go.GetComponentInChildren<Text> ();
					return t;
				} catch (System.Exception) {
					return null;
				}
			}
		}
		return null;
	}

	public void setTText(string tname, string btext) {
		foreach (GameObject go in goList) {
			if (go.name == tname) {
				Text t = go.GetComponentInChildren<Text> (true);
				t.text = btext;
			}
		}
	}

	public Button getButtonObject (string name) {
		foreach (GameObject go in goList) {
			if (go.name == name) {
				try {
					Button b = go.GetComponentInChildren<Button> ();
					return b;
				} catch (System.Exception) {
					return null;
				}
			}
		}
		return null;
	}

	public void setBText(string bname, string btext) {
		foreach (GameObject go in goList) {
			if (go.name == bname) {
				Text t = go.GetComponentInChildren<Text> ();
				t.text = btext;
			}
		}
	}

	public void setBColor(string bname, Color cl) {
		foreach (GameObject go in goList) {
			if (go.name == bname) {
				Text t = go.GetComponentInChildren<Text> ();
				t.color = cl;
			}
		}
	}

	public GameObject getObject (string name) {
		foreach (GameObject go in goList) {
			if (go.name == name) {
				return go;
			}
		}
		return null;
	}

	/*
	 * Roughly 'UILocator' - set panels - UI
	 * If Ad is shown, that better shifting everything up instead.. this is a PROTOTYPE only!!!
	 */
	public void scaleUIForBanner(UIMenu uim, float showAdds) {
		vScale = addScale;
		vScaleR = 1f / vScale;
		foreach (GameObject go in uim.goList) {
			RectTransform rt = go.GetComponentInChildren<RectTransform>();
			if (rt != null) {
				float pvtx = rt.pivot.x;
				if (showAdds == 1f && pvtx == 0.5f) {
					v2 = rt.anchorMin; v2.y = vScale * v2.y;
					rt.anchorMin = v2;
					v2 = rt.anchorMax; v2.y = vScale * v2.y;
					rt.anchorMax = v2;
					rt.pivot = new Vector2 (0.51f, 0.5f);
				}
				if (showAdds == 0f && pvtx == 0.51f) {
					v2 = rt.anchorMin; v2.y = vScaleR * v2.y;
					rt.anchorMin = v2;
					v2 = rt.anchorMax; v2.y = vScaleR * v2.y;
					rt.anchorMax = v2;
					rt.pivot = new Vector2 (0.5f, 0.5f);
				}
			}
		}
	}

	/*
	 * create, update and destroy UI elements
	 * freefrom - margins are set to 1% of X/Y for every axis, but defien free margin is you wish to override.
	 * if totalNumber is greater than 1 - elements would be space equally on the X-axis between margins.
	 */
	// buttons are x,ySized - stays fixed, number (index) of the button starts from position 1;
	private Vector2 v2;

	public float lMargin = 0.01f;
	public float rMargin = 0.01f;
	public float topMargin = 0.01f;
	public float botMargin = 0.01f;
	public float hbSpace = 0.02f;
	public float vbSpace = 0.005f;
	public float vbXSize = 0.14f;
	public float vbYSize = 0.07f;
	public float hbXSize = 0.1f;
	public float hbYSize = 0.05f;
	public float bXSize = 0.2f;
	public float bYSize = 0.1f;

	/* horizontal space the number 'totNum' of buttons BETWEEN left and right margins */
	public Rect getHorSpaced(int bInd, int totNum) {
		if (bInd < 1) {
			bInd = 1;
		}
		if (totNum < 1) {
			totNum = 1;
		}
		float v2x;
		if (totNum == 1) {
			v2x = lMargin + (1f - lMargin - rMargin - bXSize) / 2f;
		} else {
			v2x = lMargin + (bXSize) * (bInd - 1) + ((1f - lMargin - rMargin - totNum * bXSize)/(totNum-1)) * ((float)bInd - 1f);
		}
		float v2y = topMargin;
		Rect rt = new Rect(v2x, v2y, bXSize, bYSize);
		return rt;
	}

	/* vertical space the number 'totNum' of buttons BETWEEN top and bottom margins */
	public Rect getVerSpaced(int bInd, int totNum) {
		if (bInd < 1) {
			bInd = 1;
		}
		if (totNum < 1) {
			totNum = 1;
		}
		float v2x = (1f - bXSize) / 2f;
		float v2y;
		if (totNum == 1) {
			v2y = topMargin + (1f - topMargin - botMargin - bYSize) / 2f;
		} else {
			v2y = topMargin + (bYSize) * (bInd - 1) + ((1f - topMargin - botMargin - totNum * bYSize)/(totNum-1)) * ((float)bInd - 1f);
		}
		Rect rt = new Rect(v2x, v2y, bXSize, bYSize);
		return rt;
	}

	public Rect getVRect(int bInd, int pos) {
		float v2x = 0f;
		if (bInd < 1) {
			bInd = 1;
		}
		if (pos == 0) {	// buttons on the left
			v2x = lMargin;
		}
		if (pos == 1) {
			v2x = 1f - lMargin - vbXSize;
		}
		float v2y = topMargin + ((float)bInd-1) * (vbYSize+vbSpace);
		Rect rt = new Rect(v2x, v2y, vbXSize, vbYSize);
		return rt;
	}

	/*
	 * Horizontal buttons
	 * bInd = index of the button in a row, pos = 0 => left, 1 => right
	 */

	public Rect getHRect(int bInd, int pos) {
		float v2x = 0f;
		if (bInd < 1) {
			bInd = 1;
		}
		if (pos == 0) {	// buttons on the left
			v2x = lMargin+((float)bInd-1) * (hbXSize+hbSpace);
		}
		if (pos == 1) {
			v2x = 1f-rMargin-((float)bInd) * hbXSize-((float)bInd-1)*hbSpace;
		}
		float v2y = (1f - botMargin - hbYSize); 
		Rect rt = new Rect(v2x, v2y, hbXSize, hbYSize);
		return rt;
	}

}
