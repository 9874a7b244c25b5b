using System;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

// Imports a model off the main thread: downloads the zip at the URL, unpacks its model folder into
// the persistent data folder and adds it to the model list as the current model.
// retCode: 0 imported, 1 download failed, 2 no model archive.
public class Job {
	public int retCode = -1;

	private string url = string.Empty;
	private string dataPath;
	private Thread thread;
	private volatile bool done;

	public void setURL(string s) {
		url = s;
	}

	public void Start() {
		retCode = -1;
		done = false;
		dataPath = Application.persistentDataPath;
		thread = new Thread(Run);
		thread.Start();
	}

	public bool Finish() {
		return done;
	}

	private void Run() {
		string zipFile = dataPath + "/import.zip";
		try {
			WWW www = new WWW(url);
			while (!www.isDone) {
			}
			if (www.error != null) {
				Debug.Log("Job: download failed " + url + " " + www.error);
				retCode = 1;
				return;
			}
			System.IO.File.WriteAllBytes(zipFile, www.bytes);

			string dirName;
			using (ZipFile zf = new ZipFile(zipFile)) {
				dirName = zf[0].Name.Split('/')[0];
			}
			FastZip fz = new FastZip();
			fz.CreateEmptyDirectories = false;
			fz.ExtractZip(zipFile, dataPath, null);

			Context ctx = Context.getContext();
			ctx.loadDownloadedModels();
			retCode = 2;
			for (int i = 0; i < ctx.modelItems.Length; i++) {
				if (ctx.modelItems[i].productIdentifier == dirName) {
					ctx.curModel = i;
					retCode = 0;
				}
			}
			Debug.Log("Job: import " + dirName + " retCode=" + retCode);
		} catch (Exception ex) {
			Debug.Log("Job: import failed " + ex.Message);
			retCode = 2;
		} finally {
			System.IO.File.Delete(zipFile);
			done = true;
		}
	}
}
