// Stand-in for the engine's standard water asset (UnityStandardAssets.Water): a plain component (nothing is rendered).
namespace UnityStandardAssets.Water
{
    public class Water : UnityEngine.MonoBehaviour
    {
        public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 }
        public WaterMode waterMode = WaterMode.Refractive;
        public int textureSize = 256;
    }
}
