using UnityEngine;

public class SoundResource
{
    AudioSource asr;
    WWW www;
    string fileName = string.Empty;
    int playType;
    bool ready;
    int ind;
    int loadState = -1;
    GameObject go;
    string error = string.Empty;
    string soundObjName = string.Empty;
    float mode;
    float playState;
    public void init(float mode, string fName, int pType, GameObject g, int i)
    {
        this.mode = mode;
        this.ind = i;
        this.fileName = fName;
        this.playType = pType;
        this.go = g;

        soundObjName = "audio" + ind;

        GameObject ga = null;

        // Mode 2 takes whatever AudioSource the existing child has. A missing child leaves
        // loadState 0, which isReady never moves past.
        if (mode == 2)
        {
            Transform t1 = go.transform.Find(soundObjName);
            string strInfo1 = "Sound Object Not Found:" + soundObjName;
            if (t1 != null)
            {
                strInfo1 = "Sound Object Found !!! - " + soundObjName;
            }
            if (t1 != null)
            {
                asr = t1.gameObject.GetComponent<AudioSource>();
                ready = false;
                loadState = 2;
            }
            else
            {
                ready = false;
                loadState = 0;
            }
        }
        else if (mode == 0)
        {
            ga = new GameObject();
            ga.name = soundObjName;
            ga.transform.parent = go.transform;
            asr = ga.AddComponent<AudioSource>();
            loadState = 0;
            ready = false;
        }
        else if (mode == 1)
        {
            ga = new GameObject();
            ga.name = soundObjName;
            ga.transform.parent = go.transform;
            asr = ga.AddComponent<AudioSource>();
            // The last four characters are dropped as the extension, since Resources.Load takes a
            // path without one: blade.wav becomes blade.
            asr.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load(fName.Substring(0, fName.Length - 4));
            asr.GetComponent<AudioSource>().mute = true;
            asr.playOnAwake = false;
            if (asr.GetComponent<AudioSource>().clip != null)
            {
                Debug.Log("=================SoundResource: Init: LOADED!!");
                loadState = 2;
            }
            if (asr.GetComponent<AudioSource>().clip == null)
            {
                Debug.Log("=================SoundResource: Init: CLIP IS NULL");
            }
            // With a null clip, loadState stays -1, and isReady then reports false even though
            // ready is set here.
            ready = true;
        }
    }

    public void muteSound(bool m)
    {
        if (asr == null)
            return;
        if (asr.GetComponent<AudioSource>() == null)
            return;
        asr.GetComponent<AudioSource>().mute = m;
    }

    public void loadSound()
    {
        if (mode != 0) return;
        if (ready) return;
        // Only mode 0 reads from disk; the request runs asynchronously and isReady collects its
        // result.
        www = new WWW("file://" + fileName);
        loadState = 1;
    }

    public void loadSoundResource()
    {
    }


    public void setPitchAndGain(float p, float g)
    {
        if (asr == null)
        {
            return;
        }
        if (asr.GetComponent<AudioSource>() == null)
        {
            return;
        }
        asr.GetComponent<AudioSource>().volume = g;
        asr.GetComponent<AudioSource>().pitch = p;
        asr.spatialBlend = 1.0f;
    }

    public bool isReady()
    {
        if (loadState == 1)
        {
            if (www == null)
            {
                return false;
            }

            if (www.isDone)
            {
                error = www.error;
                if ((www.error != null) && (www.error.Length > 0))
                {
                    // A failed request counts as ready, so it does not hold back the other
                    // resources, but its -1 state makes playSource skip it.
                    ready = true;
                    loadState = -1;
                }
                else
                {
                    string infa = " clip is NULL";
                    asr.GetComponent<AudioSource>().clip = www.GetAudioClip(true);
                    if (asr.GetComponent<AudioSource>().clip != null)
                    {
                        infa = "clip is NOT NULL";
                    }
                    asr.dopplerLevel = 2.0f;
                    asr.spatialBlend = 1.0f;
                    // Priority follows the slot index, and Unity treats 0 as the highest priority,
                    // so lower slots win.
                    asr.priority = ind;
                    asr.rolloffMode = AudioRolloffMode.Linear;
                    loadState = asr.GetComponent<AudioSource>().clip != null ? 2 : -1;
                }
                www.Dispose();
            }
        }
        else if (loadState == 2)
        {

            if (asr.GetComponent<AudioSource>().clip.isReadyToPlay)
            {
                loadState = 3;
            }
            // State 2 reports not ready even on the frame it advances; ready turns true only in
            // state 3, after the loop flag is set from playType.
            ready = false;
        }
        else if (loadState == 3)
        {
            if (playType == 1)
            {
                asr.GetComponent<AudioSource>().loop = true;
            }
            else
            {
                asr.GetComponent<AudioSource>().loop = false;
            }
            loadState = 4;
            ready = true;
        }
        else if (loadState != 4)
        {
            ready = false;
        }
        if (loadState == -1)
        {
        }
        return ready;
    }

    public void playSource()
    {
        if (!ready) return;
        if (loadState < 0) return;
        // playState is never reset, so a source starts at most once, and later volume comes from
        // setPitchAndGain.
        if (playState == 0)
        {
            asr.GetComponent<AudioSource>().volume = 1f;
            asr.GetComponent<AudioSource>().Play();
            playState = 1;
        }
    }
}
