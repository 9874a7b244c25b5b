// Stand-in for the Time of Day sky dome asset: a plain component (nothing is rendered).
public class TOD_Sky : UnityEngine.MonoBehaviour
{
    public float cycleHour = 12f;
}
