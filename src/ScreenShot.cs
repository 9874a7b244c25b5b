/*
 * When SnapPicture has been called or L is pressed, renders the attached camera into an off-screen
 * texture of resWidth by resHeight. It reads the pixels back, encodes them as PNG and writes the
 * file to a screenshots folder next to the data path. The request flag is checked in LateUpdate
 * and cleared after a single capture.
 */
using UnityEngine;
using System;

// attached to camera to take screesnhots
public class ScreenShot : MonoBehaviour
{

    public int resWidth = 2550;
    public int resHeight = 3300;

    private bool takeHiResShot = false;

    public static string ScreenShotName(int width, int height)
    {
        // For example, 2550 by 3300 gives screen_2550x3300_ plus a timestamp to the second, so two
        // shots taken within the same second get the same name.
        return string.Format("{0}/../screenshots/screen_{1}x{2}_{3}.png",
                             Application.dataPath,
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public void SnapPicture()
    {
        takeHiResShot = true;
    }

    void LateUpdate()
    {
        takeHiResShot |= Input.GetKeyDown("l");
        if (takeHiResShot)
        {
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            GetComponent<Camera>().targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            GetComponent<Camera>().Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            GetComponent<Camera>().targetTexture = null;
            RenderTexture.active = null; // added to avoid errors
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName(resWidth, resHeight);
            
            FileUtils.WriteAllBytes("", "", filename, bytes);
            
            if (Context.debugFlag) Debug.Log(string.Format("Took screenshot to: {0}", filename));
            takeHiResShot = false;
        }
    }
}
