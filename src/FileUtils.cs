using System.Collections.Generic;
using System.IO;
using UnityEngine;

/*
 * Files named by a base path, a folder below it and a file name (any of them may be empty, and a name
 * may be a whole path), and text files read from the web through WWW.
 */
public class FileUtils
{
	// the path with forward slashes and one at its end; empty stays empty
	public static string cPath1(string path) {
		if (path == null || path.Length == 0) {
			return string.Empty;
		}
		path = path.Replace('\\', '/');
		if (!path.EndsWith("/")) {
			path = path + "/";
		}
		return path;
	}

	public static string getStoredFileName(string basePath, string path, string name) {
		return cPath1(basePath) + cPath1(path) + name;
	}

	public static bool FileExists(string basePath, string path, string name) {
		return File.Exists(getStoredFileName(basePath, path, name));
	}

	// the file's lines, or null when there is no such file
	public static string[] ReadAllLines(string basePath, string path, string name) {
		string fname = getStoredFileName(basePath, path, name);
		if (!File.Exists(fname)) {
			return null;
		}
		return File.ReadAllLines(fname);
	}

	public static byte[] ReadAllBytes(string fullName) {
		return File.ReadAllBytes(fullName);
	}

	// writes nothing for no lines, so that a failed read is not kept as an empty file
	public static void WriteAllLines(string basePath, string path, string name, string[] lines) {
		if (lines == null) {
			return;
		}
		string fname = getStoredFileName(basePath, path, name);
		makeDir(fname);
		File.WriteAllLines(fname, lines);
	}

	public static void WriteAllBytes(string basePath, string path, string name, byte[] bytes) {
		string fname = getStoredFileName(basePath, path, name);
		makeDir(fname);
		File.WriteAllBytes(fname, bytes);
	}

	private static void makeDir(string fname) {
		string dir = Path.GetDirectoryName(fname);
		if (dir != null && dir.Length > 0) {
			Directory.CreateDirectory(dir);
		}
	}

	public static void DeleteFile(string basePath, string path, string name) {
		string fname = getStoredFileName(basePath, path, name);
		if (File.Exists(fname)) {
			File.Delete(fname);
		}
	}

	// the folder (and what it holds) path/sub
	public static void DeleteDir(string path, string sub) {
		string dir = cPath1(path) + sub;
		if (Directory.Exists(dir)) {
			Directory.Delete(dir, true);
		}
	}

	// the folders in path, with forward slashes; none when it doesn't exist
	public static string[] GetDirectories(string path) {
		if (!Directory.Exists(path)) {
			return new string[0];
		}
		string[] dirs = Directory.GetDirectories(path);
		for (int i = 0; i < dirs.Length; i++) {
			dirs[i] = dirs[i].Replace('\\', '/');
		}
		return dirs;
	}

	// the lines of the text at url (file:// or http(s)://), or null when it can't be read
	public static string[] readWebFileLines(string url) {
		WWW www = new WWW(url);
		while (!www.isDone) {
		}
		if (www.error != null) {
			return null;
		}
		List<string> lines = new List<string>();
		StringReader sr = new StringReader(www.text);
		string s;
		while ((s = sr.ReadLine()) != null) {
			lines.Add(s);
		}
		return lines.ToArray();
	}
}
