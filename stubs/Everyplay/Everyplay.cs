// Stand-in for the Everyplay video recording SDK: it keeps the recording state; nothing is recorded or shared.
public static class Everyplay
{
    public static bool recording { get; private set; }
    public static int sharingModalShown { get; private set; }
    public static void StartRecording() { recording = true; UnityEngine.Debug.Log("Everyplay: recording started"); }
    public static void StopRecording() { recording = false; }
    public static bool IsRecording() => recording;
    public static void ShowSharingModal() { recording = false; sharingModalShown++; UnityEngine.Debug.Log("Everyplay: sharing modal"); }
}
