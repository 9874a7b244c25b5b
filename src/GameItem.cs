/*
 * GameItem holds one downloadable product: its store fields, a parameter table parsed from text
 * lines, the assets loaded from its bundle, and autopilot settings. The coroutines
 * webDownloadOrLoadFile and webDownload fetch a file from the persistentDataPath cache or from a
 * URL and reduce the outcome to a dflag code (0 cache ok, 1 cache error, 2 network error, 3
 * network ok). They pass that code to textureHandler or objHandler, which update showState or
 * state. objHandler also fills paramLines through Context. loadParams turns paramLines into
 * paramsHT and then runs getLandFlags, which derives mType and loadMethod from the table.
 * loadGameObject then expects download to hold a finished bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.evnero.loaders.ac3d;

public class GameItem
{
	/// <summary>
	/// Sentinel default: getParamNum(key) and getParamNum(key, ind) return it when a key is
	/// missing, so numeric readers must compare against it rather than against 0.
	/// </summary>
	public static float P_ERR = -99999;
	public static Vector3 vErr = new Vector3(P_ERR, P_ERR, P_ERR);
	
	public string productIdentifier;
	public string productLocation;
	public string path = string.Empty;

    public string title;
	public string description;
	public string formattedPrice;
	
	public string appDataPath = string.Empty;
	
	public float localContent;
	public float importedContent;
	
	public float purchasedState;
	
	public string modelDirName = string.Empty;
	
	public float state;
	public float loadImageTexture;
	
	public int modelType = -1;
	public float loadMethod;
	
	public float showState;
	public float showStateSave;
	
	public float landBoatFlag;
	public float landHeliFlag;
	public float landPlaneFlag;
	public float landCarFlag;
	
	public float orderState;
	public float objState;
	public float obj1State;
	
	public int level;
	public bool levelCompleted;
	
	public SectorObject curSector;
	public int curInd;
	
	public Texture texture;
	public string text;
	
	public int type;
	public int mType;
	public int lType;
	
	public int modelSubType;
	public int landObjectInd;
	
	public AssetBundle modelBundle;
	public AC3DModel model;
	public AC3DModel fmodel;
	public AC3DModel colbody;
	
	public System.Collections.Hashtable paramsHT = new System.Collections.Hashtable();
	
	public string[] paramLines;
	public string[] paramLines1;
	public string  secondParamName;
	
	public GameObject gobj;
	public GameObject gobj1;
	public Material skyMat;
	public Cubemap cubeMap;
	public GameObject intObjBase;
	public GameObject intObjAir;
	public GameObject intObjWater;
	
	public string textureFileName;
	public string assetFileName;
	
	/// <summary>
	/// Used as a once flag by getLandFlags; 1 means the land flags and types have already been
	/// derived.
	/// </summary>
	private float flagsTaken;
	
	/// <summary>
	/// Linear scan that returns the first item whose productIdentifier equals id; a null array or
	/// no match gives null.
	/// </summary>
	public static GameItem getItemById(GameItem[] items, string id) {
		if (items == null) {
			return null;
		}
		for (int i = 0; i < items.Length; i++) {
			if (items[i].productIdentifier.Equals(id)) {
				return items[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Set at the start of loadParams so that the getParamNum calls made from getLandFlags do not
	/// re-enter loadParams.
	/// </summary>
	private bool paramsLoaded;
	
	/// <summary>
	/// flagsTaken is set before any read because getParamNum can call loadParams, which calls back
	/// into here; the early return stops that loop and makes later loadParams calls skip
	/// re-deriving.
	/// </summary>
	public void getLandFlags() {
		
		if(flagsTaken == 1) {
			return;
		}
		flagsTaken = 1;
		
		landCarFlag = getParamNum(0, "landCarFlag", 0);
		landBoatFlag = getParamNum(0, "landBoatFlag", 0);
		landPlaneFlag = getParamNum(0, "landPlaneFlag", 0);
		landHeliFlag = getParamNum(0, "landHeliFlag", 0);
		
		// No landing flag set in the parameters is treated as all four allowed.
		if (landBoatFlag == 0 && landPlaneFlag == 0 && landHeliFlag == 0 && landCarFlag == 0 ) {
			landBoatFlag = 1;
			landPlaneFlag = 1;
			landHeliFlag = 1;
			landCarFlag = 1;
		}
		
		// These use the P_ERR default, so a missing key yields -99999 after the int cast; the same
		// holds for modelType and modelSubType below.
		mType = (int)getParamNum("conentType", 0);
		lType = (int)getParamNum("conentType", 0);
		landObjectInd = (int)getParamNum("landObjectInd", 0);

		// Loading Type
		modelType = (int)getParamNum("modelType", 0);
	
		// modelType 0..3 maps to mType 1..4 and forces loadMethod 2. For example, modelType 2
		// gives mType 3. With neither modelType nor conentType present, both are -99999, so the
		// fallback below sets mType 1 and loadMethod 2.
		if(modelType == 0) {
			mType = 1;
		}

		if(modelType == 1) {
			mType = 2;
		}

		if(modelType == 2) {
			mType = 3;
		}

		if(modelType == 3) {
			mType = 4;
		}

		if(modelType >= 0) {
			loadMethod = 2;
		}
		
		if(mType < 0) {
			mType = 1;
			loadMethod = 2;
		}

		modelSubType = (int)getParamNum("modelSubType", 0);
	}
	
	/// <summary>
	/// Rebuilds paramsHT from scratch on each call. Each line is trimmed, lines starting with //
	/// are skipped, and trailing // text is cut. The first space-separated token becomes the key
	/// and the rest become a string array. For example, "modelType 1 // heli" stores key modelType
	/// with ["1"]. A key with no values is dropped. A repeated key makes Hashtable.Add throw, which
	/// the catch swallows, so the first occurrence wins.
	/// </summary>
	public void loadParams() {
		paramsLoaded = true;
		paramsHT = new System.Collections.Hashtable();
		
		if(paramLines == null) {
			return;
		}
		for(int i=0; i<paramLines.Length; i++) {
			try {
				string s = paramLines[i];
				
				s = s.Trim();
				
				if(s.Length == 0) continue;
				
				int commntInd = s.IndexOf("//");
				if(commntInd == 0) { continue;}
				if(commntInd > 0) s = s.Substring(0, commntInd);
				
				char[] charSplitters = new char[] { ' ' };
				string[] l = s.Split(charSplitters, System.StringSplitOptions.RemoveEmptyEntries);
				if(l == null || l.Length < 2) continue;
				
				string[] vals = new string[l.Length-1];
				for(int j=0; j<vals.Length; j++) {
					vals[j] = l[j+1];
				}
				 
				paramsHT.Add(l[0], vals);
				
			} catch (System.Exception e) {}
		}
        
		// Has effect only on the first call because of flagsTaken.
		getLandFlags();
	}
	
	/// <summary>
	/// Delegates to the (key, ind) overload, so a missing key returns P_ERR, not 0.
	/// </summary>
	public float getParamNum(string key) {
		return getParamNum(key, 0);
	}
	
	/// <summary>
	/// Out-of-range indexes are clamped to the last value. With values ["1.5","2"] and ind 5, this
	/// returns 2. Parsing uses the invariant culture, so "1.5" is read with a dot. A parse failure
	/// or a negative index raises inside the try and yields dfl.
	/// </summary>
	public float getParamNum(float dfl, string key, int ind) {
		if(!paramsLoaded) {loadParams();}
		
		if(key == null) { return dfl;}

		string[] pS = (string[])paramsHT[key];
		
		if(pS == null) { return dfl;}
		if(pS.Length == 0) { return dfl;}
		if(ind >= pS.Length) {
			ind = pS.Length-1;
		}
		
		float f = 0;
		try {
			f = float.Parse(pS[ind], System.Globalization.CultureInfo.InvariantCulture);
		} catch(System.Exception e) {f = dfl;}
		
 		return f;
	}
	
	public float getParamNum(string key, int ind) {
        return getParamNum(GameItem.P_ERR, key, ind);
	}
	
	/// <summary>
	/// Values are read as consecutive x y z triples, and ind is clamped to the last complete
	/// triple. With 7 values and ind 4, 7/3 is 2, so ind becomes 1 and values 3, 4 and 5 are used.
	/// Fewer than three values make the index negative, and the resulting exception returns
	/// noFoundVect, as a parse failure does.
	/// </summary>
	public Vector3 getParamVect(Vector3 noFoundVect, string key, int ind) {
		if(!paramsLoaded) {loadParams();}
		
		if(key == null) { return noFoundVect;}

        string[] pS = (string[])paramsHT[key];

		if(pS == null) { return noFoundVect;}
		if(pS.Length == 0) { return noFoundVect;}
		
		if(ind >= pS.Length/3) {
			ind = pS.Length/3-1;
		}
		
		float fX = 0;
		float fY = 0;
		float fZ = 0;
		
		try {
			fX = float.Parse(pS[ind*3+0], System.Globalization.CultureInfo.InvariantCulture);
			fY = float.Parse(pS[ind*3+1], System.Globalization.CultureInfo.InvariantCulture);
			fZ = float.Parse(pS[ind*3+2], System.Globalization.CultureInfo.InvariantCulture);
		} catch(System.Exception e) {return noFoundVect;}
		
 		Vector3 v = new Vector3(fX, fY, fZ);
		
 		return v;
	}
	
	public string getParamVal(string key) {
		return getParamVal(key, 0);
	}
	
	/// <summary>
	/// Unlike the numeric readers, this does not call loadParams; before the first load it reads
	/// the initial empty table and returns def.
	/// </summary>
	public string getParamVal(string def, string key, int ind) {
		
		if(key == null) { return def;}
		
		string[] pS = (string[])paramsHT[key];
		
		if(pS == null) { return def; }
		if(pS.Length == 0) { return def; }
		if(ind >= pS.Length) {ind = pS.Length-1; }
		
 		return pS[ind];
	}
	
	public string getParamVal(string key, int ind) {
        return getParamVal(null, key, ind);
	}
	
	/// <summary>
	/// Codes 0 and 3 both mark the texture ready (showState 1, loadImageTexture 1). Code 3 first
	/// writes the downloaded bytes to the cache and records the stored file name. A cache read
	/// error sets showState 0 and any other code sets 3. The download is disposed on every path.
	/// </summary>
	private void textureHandler(WWW download, float dflag, string fileName) {
		
		if(dflag == 0 || dflag == 3) {
			
			if(dflag == 3) {
				saveToCache(Application.persistentDataPath, string.Empty, fileName, download);
				textureFileName = FileUtils.getStoredFileName(Application.persistentDataPath, string.Empty, fileName);
			}
	
			download.Dispose();
			
			showState = 1;
			loadImageTexture = 1;
			return;
		}

		if(dflag == 1) {
			showState = 0;
		} else if(dflag == 2) {
			showState = 3;
		} else {
			showState = 3;
		}
		download.Dispose();

	}

	/// <summary>
	/// dflag 1 sets state 5 and dflag 2 sets state 4. A cache hit (0) loads params.txt and the
	/// second parameter lines through Context and sets state 7 without disposing download, leaving
	/// it for loadGameObject. A network success (3) caches the bytes, disposes the download, loads
	/// the same parameter files and sets state 8. An exception in either path is only logged and
	/// leaves state as it was.
	/// </summary>
	private void objHandler(WWW download, float dflag, string fileName) {
		
		if(Context.debugFlag) {
			Debug.Log("objHandler: start: dflag="+dflag+" state="+state+" flieName="+fileName);
		}

		
		if(dflag == 1 ) {
			state = 5;
		} else if(dflag == 2 ) {
			state = 4;
			if(Context.debugFlag) {
				Debug.Log("objHandler: download is NULL ");
			}
		} else {
		
			try {
				
				if(dflag == 0) {
					Context ctx = Context.getContext();
					paramLines = 
						ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, productIdentifier, productLocation, "params.txt");
					
					paramLines1 = ctx.getSecondParamLines(2, this);
					
					state = 7;
				}
				
				if(Context.debugFlag) {
					Debug.Log("objHandler: download read for "+productIdentifier + " state= "+state+" dflag="+dflag);
				}
				
				
				if(dflag == 3) {
					saveToCache(Application.persistentDataPath, string.Empty, fileName, download);
					assetFileName = FileUtils.getStoredFileName(Application.persistentDataPath, string.Empty, fileName);
					download.Dispose();
					download = null;
					
					Context ctx = Context.getContext();
					paramLines = 
						ctx.getFile(ctx.getAPath(), ctx.webAddress, ctx.appID, productIdentifier, productLocation, "params.txt");
					
					paramLines1 = ctx.getSecondParamLines(2, this);
					
					state = 8;
				}
				
			} catch {
				
				if(Context.debugFlag) {
					Debug.Log("***objHandler: bundle exeption for "+productIdentifier);
				}
				
			}
		}
		
		if(Context.debugFlag) {
			Debug.Log("objHandler: end: dflag="+dflag+" state="+state+" flieName="+fileName);
		}

	}
	
	/// <summary>
	/// Written by both download coroutines and read by loadGameObject.
	/// </summary>
	public WWW download;
	
	/// <summary>
	/// Does nothing unless a download exists. The bundle is added to the context's bundleList, then
	/// the fixed asset names are looked up. The normal prefab's AudioSource is unmuted and the
	/// crashed one muted. loadParams runs here to re-parse paramLines, which objHandler filled.
	/// state becomes 1 once all lookups are done.
	/// </summary>
	public void loadGameObject() {
		
		Context ctx = Context.getContext();
		
		if(download == null) return; 
		
		modelBundle = download.assetBundle;
		ctx.bundleList.Add(modelBundle);
		
		gobj = (GameObject)modelBundle.LoadAsset("Prefab", typeof(GameObject));
		
		if(gobj != null) {
			gobj.name = "ModelObject";
		}
		
		if(gobj != null && gobj.gameObject.GetComponent<AudioSource>() != null) {
			gobj.gameObject.GetComponent<AudioSource>().mute = false;
		}
		
		loadParams();
		
		gobj1 = (GameObject)modelBundle.LoadAsset("PrefabCrashed", typeof(GameObject));
		
		if(gobj1 != null && gobj1.gameObject.GetComponent<AudioSource>() != null) {
            gobj1.gameObject.GetComponent<AudioSource>().mute = true;
		}
		if(gobj1 != null && Context.debugFlag) {
			Debug.Log("objHandler: crashed Object loaded ");
		}
		if(gobj1 == null && Context.debugFlag) {
			Debug.Log("objHandler: crashed Object NOT loaded - is NULL");
		}
		
		cubeMap = (Cubemap)modelBundle.LoadAsset("CubeMap", typeof(Cubemap));
		intObjBase = (GameObject)modelBundle.LoadAsset("ObjectsBase", typeof(GameObject));
		intObjAir = (GameObject)modelBundle.LoadAsset("ObjectsAir", typeof(GameObject));
		intObjWater = (GameObject)modelBundle.LoadAsset("ObjectsWater", typeof(GameObject));
			
		skyMat = (Material)modelBundle.LoadAsset("SkyMat", typeof(Material));
		
		state = 1;
		
		if(Context.debugFlag) {
			Debug.Log("objHandler: download activated for "+productIdentifier + " state= "+state);
		}

	}
	
	/// <summary>
	/// The cache name joins appID, productIdentifier and name with dots. For example, "A", "p1" and
	/// "tex.png" give "A.p1.tex.png". With deleteCache set, that file is removed first, so the
	/// request goes to the network. dStarted is raised around each yield, so it counts requests in
	/// flight. A failed cache read deletes the file so the next call downloads it again. A handler
	/// value other than 1 or 2 runs no handler and leaves the result in download.
	/// </summary>
	public IEnumerator webDownloadOrLoadFile(string url, string appID, string name, float handler) {
		download = null;
		float dflag = 0;
		
		string fileName = appID + "." + productIdentifier + "." + name;
		
		Context ctx = Context.getContext();
		if(ctx.deleteCache) {
			FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, fileName);
		}
		
		url = url + "/" + productLocation + "/" + name;
		
		if(FileUtils.FileExists(Application.persistentDataPath, string.Empty, fileName)) {
			if(Context.debugFlag) {
				Debug.Log("download: ************ File Read: " + productIdentifier + " fname=" + fileName);
			}

			download = new WWW("file://" + Application.persistentDataPath + "/" + fileName);
			ctx.dStarted++;
			yield return download;
			ctx.dStarted--;
			
			if(download.error != null) { // Read file Error
				Debug.Log("getWWW: read file error " + download.error);

				FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, fileName);
				dflag = 1;
			} else {
				if(Context.debugFlag) {
					Debug.Log("getWWW: file read with no errors ");
				}

				dflag = 0;
			}
		} else {
			if(Context.debugFlag) {
				Debug.Log("download: ######### Internet read: " + productIdentifier + " URL="+url);
			}

			download = new WWW(url);
			ctx.dStarted++;
			yield return download;
			ctx.dStarted--;
			
			if(download.error != null) { // Internet Read Error
				if(Context.debugFlag) {
					Debug.Log("download: download error=" + download.error + " id=" + productIdentifier);
				}

				dflag = 2;
			} else {
				if(Context.debugFlag) {
					Debug.Log("download: COMPLETED OK "+productIdentifier + " download bytes: " + download.bytes.Length);
				}

				dflag = 3;
			}
		}
	
		if(handler == 1) {
			textureHandler(download, dflag, fileName);
		}
		
		if(handler == 2) {
			objHandler(download, dflag, fileName);
		}
	}
	
	/// <summary>
	/// Uses the same dotted naming as the downloaders; when deleteCache is set, an existing file is
	/// deleted and reported as absent.
	/// </summary>
	public bool fileExist(string appID, string name) {
		string fileName = appID + "." + productIdentifier + "." + name;
		
		bool exist = FileUtils.FileExists(Application.persistentDataPath, string.Empty, fileName);
		if(exist && Context.getContext().deleteCache) {
			FileUtils.DeleteFile(Application.persistentDataPath, string.Empty, fileName);
			exist = false;
		}
		
		return exist;
	}
	
	/// <summary>
	/// Always goes to the network and never reads or deletes the cache, so dflag is only 2 or 3; a
	/// success still writes the cache through the handler.
	/// </summary>
	public IEnumerator webDownload(string url, string appID, string name, float handler) {
		download = null;
		float dflag = 0;
		
		string fileName = appID + "." + productIdentifier + "." + name;
		
		Context ctx = Context.getContext();
		
		url = url + "/" + productLocation + "/" + name;
		
		if(Context.debugFlag) {
			Debug.Log("download: ######### Internet read: " + productIdentifier + " URL="+url);
		}


		download = new WWW(url);
		ctx.dStarted++;
		yield return download;
		ctx.dStarted--;
		
		if(download.error != null) { // Internet Read Error
			if(Context.debugFlag) {
				Debug.Log("download: download error=" + download.error + " id=" + productIdentifier);
			}

			dflag = 2;
		} else {
			if(Context.debugFlag) {
				Debug.Log("download: COMPLETED OK "+productIdentifier + " download bytes: " + download.bytes.Length);
			}
			dflag = 3;
		}
		
	
		if(handler == 1) {
			textureHandler(download, dflag, fileName);
		}
		
		if(handler == 2) {
			objHandler(download, dflag, fileName);
		}

	}
	
	/// <summary>
	/// Write failures are swallowed, and callers record the stored file name either way.
	/// </summary>
	private void saveToCache(string appDataPath, string path, string fileName, WWW download) {
		try {
			FileUtils.WriteAllBytes(appDataPath, path, fileName, download.bytes);
        } catch {
		}
	}
	
	public float defaultPlaneAutoPilotOn = 0;
	public float defaultPlaneApLevel = 1;
	
	public float defaultHeliAutoPilotOn = 0;
	public float defaultHeliApLevel = 1;
	
	public float autoPilotOn; // 1 - on; 0 -off
	public float cyclicGyroCoef; // percentage coef
	public float apLevel; // 1..3
	public float levelCoef = 0; // percentage coef
	public float stopCoef = 0; // percentage coef
	public float autoHeight = 0; // 1 / 0
	
	public float autoAileronCoef;
	public float autoElevatorCoef;

	public float planeHoverCoef;
	public float propDampingCoef;
	
	private bool apInitFlag;
	
	/// <summary>
	/// Runs once per item. A non-empty line saved under "AutoPilot" plus productIdentifier takes
	/// precedence. Otherwise heli (modelType 0) or plane (modelType 1) defaults are chosen, with
	/// apLevel 1..3 picking a coefficient preset. Any other modelType, including the initial -1,
	/// leaves the fields unchanged. The result is saved so later runs take the saved path.
	/// </summary>
	public void initAutoPilotValues() {
		
		if(apInitFlag) return ;
		apInitFlag = true;
		
		GameItem item = this;
		
		string line = PlayerPrefs.GetString("AutoPilot"+productIdentifier);
		if(line.Length > 0) {
			loadAutoPilotValues(line);
		} else {
			if(modelType == 0) {
				Debug.Log("load heli default ap values as in the prog file");
				item.apLevel = item.defaultHeliApLevel;
				item.autoPilotOn = item.defaultHeliAutoPilotOn;
				
				if(item.apLevel == 1) {
				 	item.levelCoef = 100; // percentage coef
				 	item.stopCoef = 100; // percentage coef
				 	item.cyclicGyroCoef = 0; // percentage coef
				 	item.autoHeight = 1;
				}
				
				if(item.apLevel == 2) {
					item.levelCoef = 50; // percentage coef
					item.stopCoef = 50; // percentage coef
					item.cyclicGyroCoef = 0; // percentage coef
					item.autoHeight = 0;
				}
				
				if(item.apLevel == 3) {
					item.levelCoef = 25; // percentage coef
					item.stopCoef = 25; // percentage coef
					item.cyclicGyroCoef = 100; // percentage coef
					item.autoHeight = 0;
				}
				
			}
			
			if(modelType == 1) {
				Debug.Log("load plane default ap values as in the prog file");
				item.apLevel = item.defaultPlaneApLevel;
				item.autoPilotOn = item.defaultPlaneAutoPilotOn;
				
				if(item.apLevel == 1) {
					item.autoAileronCoef = 50;
					item.autoElevatorCoef = 100;
					item.planeHoverCoef = 0;
					item.propDampingCoef = 0;
					item.cyclicGyroCoef = 0;
				}
				
				if(item.apLevel == 2) {
					item.autoAileronCoef = 50;
					item.autoElevatorCoef = 50;
					item.planeHoverCoef = 0;
					item.propDampingCoef = 0;
					item.cyclicGyroCoef = 0;
				}
				
				if(item.apLevel == 3) {
					item.autoAileronCoef = 0;
					item.autoElevatorCoef = 0;
					item.planeHoverCoef = 25;
					item.propDampingCoef = 25;
					item.cyclicGyroCoef = 1;
				}
			}
			
			saveAutoPilotValues();
		}
	}
	
	/// <summary>
	/// Needs exactly ten tokens, in the order saveAutoPilotValues writes them; any other count
	/// leaves the fields untouched. Parsing uses the current culture, matching the current-culture
	/// formatting used when saving, and an unparseable token becomes 0.
	/// </summary>
	private void loadAutoPilotValues(string line) {
		
		char[] charSplitters = new char[] { ' '};
		string[] str = line.Split(charSplitters, System.StringSplitOptions.RemoveEmptyEntries);
		if(str == null || str.Length != 10) return; // ERROR
		
		float[] f = new float[str.Length];
		for(int i=0; i<f.Length; i++) {
			try {
				f[i] = float.Parse(str[i]);
			} catch(System.Exception e) {f[i] = 0;}
		}
		
		autoPilotOn = f[0];
		cyclicGyroCoef = f[1];
		apLevel = f[2];
		levelCoef = f[3];
		stopCoef = f[4];
		autoHeight = f[5];
	
		autoAileronCoef = f[6];
		autoElevatorCoef = f[7];
		planeHoverCoef = f[8];
		propDampingCoef = f[9];
	}	
	
	
	/// <summary>
	/// Writes the ten values space-separated in the order loadAutoPilotValues expects;
	/// PlayerPrefs.Save flushes them to storage.
	/// </summary>
	public void saveAutoPilotValues() {
		string line = string.Empty;
		
		line += autoPilotOn;
		line += " " + cyclicGyroCoef;
		line += " " + apLevel;
		line += " " + levelCoef;
		line += " " + stopCoef;
		line += " " + autoHeight;

		line += " " + autoAileronCoef;
		line += " " + autoElevatorCoef;
		line += " " + planeHoverCoef;
		line += " " + propDampingCoef;
		
		PlayerPrefs.SetString("AutoPilot"+productIdentifier, line);
		PlayerPrefs.Save();
	}	
	
}
