/*
 * Writes productId.txt files into model and landscape folders under Assets/Resources: four fixed
 * model ids first, then ids read from ProductID listings. parseLines turns each listing into a
 * key-to-path table, and update derives each target folder from the path part.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpdateProducts {

    private Context ctx = null;

    private String basePath = "Assets/Resources/";

    public UpdateProducts()
    {
    }

    /// <summary>
    /// Any exception ends the remaining writes with no report, since the whole body sits in one
    /// catch.
    /// </summary>
    public void update(Context c) {
        try {
            ctx = c;
            FileUtils.WriteAllLines(String.Empty, basePath+"models/ModelHelis/ModelCX", "productId.txt", new String[] { "heli.bladecx" });
            FileUtils.WriteAllLines(String.Empty, basePath+"models/ModelPlanes/Apprentice", "productId.txt", new String[] { "plane.apprentice" });
            FileUtils.WriteAllLines(String.Empty, basePath+"models/ModelBoats/Rebel", "productId.txt", new String[] { "com.wellafen.boat2.boat1" });
            FileUtils.WriteAllLines(String.Empty, basePath+"models/ModelCars/Rage_2WD", "productId.txt", new String[] { "car.rage" });

            Hashtable data = parseLines(FileUtils.ReadAllLines(String.Empty, basePath+"ProductID", ctx.modelList));
            if (data != null) {
                foreach (String key in data.Keys) {
                    String val = (String) data[key];
                    if (val == null) {
                        continue;
                    }
                    // Keeps what follows the first slash: a value "x/ModelCars/Rage_2WD" becomes
                    // "models/ModelCars/Rage_2WD"; with no slash, IndexOf gives -1 and the whole
                    // value is kept.
                    int pos = val.IndexOf("/");
                    val = val.Substring(pos+1);
                    val = "models/" + val;
                    FileUtils.WriteAllLines(String.Empty, basePath+val, "productId.txt", new String[] { key, "\n" });
                }
            }

            data = parseLines(FileUtils.ReadAllLines(String.Empty, basePath+"ProductID", ctx.landscapeList));
            if (data != null) {
                foreach (String key in data.Keys) {
                    String val = (String) data[key];
                    if (val == null) {
                        continue;
                    }
                    int pos = val.IndexOf("/");
                    val = val.Substring(pos+2);
                    val = "l" + val + "/productId.txt";
                    FileUtils.WriteAllLines(String.Empty, basePath+val, "productId.txt", new String[] { key, "\n" });
                }
            }

        } catch (Exception ex) {
        }

    }

    /// <summary>
    /// Reads "key value" lines into a table, or returns null for null input. Parsing stops at the
    /// first blank line, lines starting with // are skipped and trailing // text is cut. Tokens are
    /// split on spaces; lines with fewer than two are skipped and extra tokens ignored. A repeated
    /// key makes Hashtable.Add throw, which is caught, so the first entry wins.
    /// </summary>
    public Hashtable parseLines(String[] paramLines) {
        Hashtable hash = new Hashtable();
        if (paramLines == null) {
            return null;
        }
        for (int i = 0; i < paramLines.Length; i++) {
            try {
                String sLine = paramLines[i].Trim();
                if (sLine.Length == 0) {
                    break;
                }
                int ipos = sLine.IndexOf("//");
                if (ipos == 0) {
                    continue;
                }
                if (ipos > 0) {
                    sLine = sLine.Substring(0, ipos);
                }
                char[] sep = { ' ' };
                String[] data = sLine.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                if (data == null) {
                    continue;
                }
                if (data.Length < 2) {
                    continue;
                }
                hash.Add(data[0], data[1]);
            } catch (Exception ex) {
            }
        }
        return hash;
    }

}
