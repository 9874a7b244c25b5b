// Stand-in for the game engine's rendering and sound components (UnityEngine). Nothing is drawn or heard:
// the components keep their settings and state (cameras, lights, renderers, meshes, particle systems,
// audio sources), and a screen capture writes a blank PNG of the screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, aspect = 16f / 9f, orthographicSize = 5f;
        public bool orthographic;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public bool useOcclusionCulling = true;
        public bool allowHDR;

        /// <summary>
        /// If no enabled camera is tagged MainCamera, this stub falls back to the lowest-depth
        /// enabled camera, unlike Unity, which returns null.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? allCameras.FirstOrDefault();
        public static Camera current => main;
        public static Camera[] allCameras => EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which renders the camera's view.
        /// </summary>
        public void Render() { }

        /// <summary>
        /// Projects by field of view only, ignoring the orthographic flag, unlike Unity, which also
        /// maps points correctly for orthographic cameras.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            float f = pixelHeight * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            return new Vector3(pixelWidth * 0.5f + l.x / l.z * f, pixelHeight * 0.5f + l.y / l.z * f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float f = pixelHeight * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.TransformPoint(new Vector3((s.x - pixelWidth * 0.5f) / f * s.z, (s.y - pixelHeight * 0.5f) / f * s.z, s.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Ray ScreenPointToRay(Vector3 s) { Vector3 w = ScreenToWorldPoint(new Vector3(s.x, s.y, 1)); return new Ray(transform.position, w - transform.position); }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour
    {
        public LightType type = LightType.Directional;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
        public LightShadows shadows;
    }

    public class Renderer : Component
    {
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        Material[] materials_ = new Material[0];
        public bool enabled = true;
        public bool receiveShadows = true;
        public int sortingOrder;
        /// <summary>
        /// True whenever the renderer is enabled and its object is active, unlike Unity, where
        /// isVisible is true only while some camera actually sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => materials_.FirstOrDefault(); set => materials_ = new[] { value }; }
        public Material[] sharedMaterials { get => materials_; set => materials_ = value ?? new Material[0]; }
        /// <summary>
        /// Hands back the shared material itself, unlike Unity, which gives this renderer its own
        /// copy on first read.
        /// </summary>
        public Material material
        {
            get
            {
                if (materials_.Length == 0) materials_ = new[] { new Material(Shader.Find("Standard")) };
                return materials_[0];
            }
            set => materials_ = new[] { value };
        }
        /// <summary>
        /// Returns the same array as sharedMaterials, unlike Unity, which gives per-renderer copies
        /// of the materials.
        /// </summary>
        public Material[] materials { get => materials_; set => materials_ = value ?? new Material[0]; }
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh m = mf != null ? mf.sharedMesh : null;
                if (m == null || m.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(transform.TransformPoint(m.vertices[0]), Vector3.zero);
                foreach (Vector3 v in m.vertices) b.Encapsulate(transform.TransformPoint(v));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer
    {
        public int positionCount;
        public float startWidth, endWidth;
        public bool useWorldSpace = true;
        /// <summary>
        /// The point is dropped in this stub, unlike Unity, which stores it in the line.
        /// </summary>
        public void SetPosition(int i, Vector3 p) { }
        /// <summary>
        /// Only the count is kept and the points are discarded, unlike Unity, which stores each
        /// position.
        /// </summary>
        public void SetPositions(Vector3[] p) { positionCount = p.Length; }
    }
    public class TrailRenderer : Renderer { public float time; }

    public class MeshFilter : Component
    {
        Mesh mesh_;
        public Mesh sharedMesh { get => mesh_; set => mesh_ = value; }
        // as the engine does: the first read of mesh gives this filter its own copy
        bool own;
        public Mesh mesh
        {
            get
            {
                if (mesh_ != null && !own) { mesh_ = (Mesh)mesh_.CloneAsset(); own = true; }
                if (mesh_ == null) { mesh_ = new Mesh(); own = true; }
                return mesh_;
            }
            set { mesh_ = value; own = true; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] vertices_ = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])vertices_.Clone(); set { vertices_ = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Color[] colors = new Color[0];
        public Vector4[] tangents = new Vector4[0];
        public Bounds bounds;
        public int subMeshCount = 1;
        readonly Dictionary<int, int[]> subMeshes = new Dictionary<int, int[]>();
        public int vertexCount => vertices_.Length;

        /// <summary>
        /// Leaves uv2, colors and tangents as they were, unlike Unity, where Clear removes all
        /// vertex data.
        /// </summary>
        public void Clear() { vertices_ = new Vector3[0]; triangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0]; subMeshes.Clear(); }
        public void SetTriangles(int[] t, int sub) { subMeshes[sub] = t; triangles = subMeshes.OrderBy(k => k.Key).SelectMany(k => k.Value).ToArray(); }
        public int[] GetTriangles(int sub) => subMeshes.TryGetValue(sub, out int[] t) ? t : sub == 0 ? triangles : new int[0];
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void RecalculateBounds()
        {
            if (vertices_.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices_[0], Vector3.zero);
            foreach (Vector3 v in vertices_) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices_.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices_[triangles[i]], b = vertices_[triangles[i + 1]], c = vertices_[triangles[i + 2]];
                Vector3 fn = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += fn; n[triangles[i + 1]] += fn; n[triangles[i + 2]] += fn;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        /// <summary>
        /// Both methods do nothing in this stub, unlike Unity, which computes tangents or reorders
        /// the mesh data.
        /// </summary>
        public void RecalculateTangents() { }
        public void Optimize() { }
        internal override Object CloneAsset()
        {
            var m = (Mesh)MemberwiseClone();
            m.vertices_ = (Vector3[])vertices_.Clone();
            m.triangles = (int[])triangles.Clone();
            return m;
        }
        /// <summary>
        /// Every primitive type gives the same unit cube, with no normals or UVs, unlike Unity,
        /// which builds a sphere, capsule, plane and so on.
        /// </summary>
        internal static Mesh Primitive(PrimitiveType t)
        {
            var m = new Mesh { name = t.ToString() };
            float h = 0.5f;
            m.vertices = new[] { new Vector3(-h, -h, -h), new Vector3(h, -h, -h), new Vector3(h, h, -h), new Vector3(-h, h, -h),
                new Vector3(-h, -h, h), new Vector3(h, -h, h), new Vector3(h, h, h), new Vector3(-h, h, h) };
            m.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
            return m;
        }
    }

    public class Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe() { }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> keys_ = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { keys_.AddRange(keys); keys_.Sort((a, b) => a.time.CompareTo(b.time)); }
        public Keyframe[] keys => keys_.ToArray();
        public int length => keys_.Count;
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        /// <summary>
        /// Adding a key at a time that already has one keeps both keys here, unlike Unity, which
        /// refuses the key and returns -1.
        /// </summary>
        public int AddKey(Keyframe k) { keys_.Add(k); keys_.Sort((a, b) => a.time.CompareTo(b.time)); return keys_.IndexOf(k); }
        /// <summary>
        /// Interpolates linearly between neighbouring keys and ignores the tangents, unlike Unity,
        /// which uses the keys' tangents to shape the curve.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys_.Count == 0) return 0;
            if (t <= keys_[0].time) return keys_[0].value;
            for (int i = 1; i < keys_.Count; i++)
                if (t <= keys_[i].time)
                {
                    Keyframe a = keys_[i - 1], b = keys_[i];
                    return Mathf.Lerp(a.value, b.value, (t - a.time) / (b.time - a.time));
                }
            return keys_[keys_.Count - 1].value;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
    }

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh }

    /// Keeps the emitter's settings; the modules write through to it as the engine's do.
    public class ParticleSystem : Component
    {
        public float startSize = 1f, startSpeed = 5f, startLifetime = 5f, startRotation, gravityModifier, playbackSpeed = 1f, emissionRate = 10f;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public ParticleSystemSimulationSpace simulationSpace;
        internal readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        /// <summary>
        /// An estimate of rate × lifetime, capped at maxParticles, rather than a count of live
        /// particles. For example, rate 10 and lifetime 5 give 50.
        /// </summary>
        public int particleCount => playing ? Math.Min(maxParticles, (int)(emission.rateValue * startLifetime)) : 0;
        public void Play() => playing = true;
        public void Play(bool children) => playing = true;
        public void Stop() => playing = false;
        public void Stop(bool children) => playing = false;
        public void Pause() => playing = false;
        /// <summary>
        /// Clear, Emit and Simulate do nothing in this stub, unlike Unity, which removes, spawns or
        /// advances particles.
        /// </summary>
        public void Clear() { }
        public void Emit(int n) { }
        public void Simulate(float t) { }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public abstract class ModuleBase
        {
            internal readonly ParticleSystem ps; readonly string prefix;
            internal ModuleBase(ParticleSystem ps, string prefix) { this.ps = ps; this.prefix = prefix; }
            internal T Get<T>(string k, T def) => ps.settings.TryGetValue(prefix + k, out object v) ? (T)v : def;
            internal void Set(string k, object v) => ps.settings[prefix + k] = v;
            public bool enabled { get => Get("enabled", false); set => Set("enabled", value); }
        }
        public class MainModule : ModuleBase
        {
            internal MainModule(ParticleSystem ps) : base(ps, "main.") { }
            /// <summary>
            /// These setters keep only the curve's constant, so ranges and curves are lost, unlike
            /// Unity, which stores the whole MinMaxCurve.
            /// </summary>
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constant; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value.constant; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
        }
        public class EmissionModule : ModuleBase
        {
            internal EmissionModule(ParticleSystem ps) : base(ps, "emission.") { }
            public MinMaxCurve rate { get => ps.emissionRate; set => ps.emissionRate = value.constant; }
            public MinMaxCurve rateOverTime { get => rate; set => rate = value; }
            public float rateValue => ps.emissionRate;
        }
        public class ShapeModule : ModuleBase
        {
            internal ShapeModule(ParticleSystem ps) : base(ps, "shape.") { }
            public float angle { get => Get("angle", 25f); set => Set("angle", value); }
            public float radius { get => Get("radius", 1f); set => Set("radius", value); }
        }
        public class ForceOverLifetimeModule : ModuleBase
        {
            internal ForceOverLifetimeModule(ParticleSystem ps) : base(ps, "force.") { }
            public MinMaxCurve x { get => Get("x", new MinMaxCurve(0)); set => Set("x", value); }
            public MinMaxCurve y { get => Get("y", new MinMaxCurve(0)); set => Set("y", value); }
            public MinMaxCurve z { get => Get("z", new MinMaxCurve(0)); set => Set("z", value); }
            public ParticleSystemSimulationSpace space { get => Get("space", ParticleSystemSimulationSpace.Local); set => Set("space", value); }
        }
        public class VelocityOverLifetimeModule : ForceOverLifetimeModule { internal VelocityOverLifetimeModule(ParticleSystem ps) : base(ps) { } }
        public class SizeOverLifetimeModule : ModuleBase
        {
            internal SizeOverLifetimeModule(ParticleSystem ps) : base(ps, "size.") { }
            public MinMaxCurve size { get => Get("size", new MinMaxCurve(1)); set => Set("size", value); }
        }
        public class RotationOverLifetimeModule : ModuleBase
        {
            internal RotationOverLifetimeModule(ParticleSystem ps) : base(ps, "rotation.") { }
            public bool separateAxes { get => Get("separateAxes", false); set => Set("separateAxes", value); }
            public MinMaxCurve z { get => Get("z", new MinMaxCurve(0)); set => Set("z", value); }
        }
        public class ColorOverLifetimeModule : ModuleBase
        {
            internal ColorOverLifetimeModule(ParticleSystem ps) : base(ps, "color.") { }
            public MinMaxGradient color { get => Get("color", new MinMaxGradient(new Gradient())); set => Set("color", value); }
        }
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;
            public MinMaxCurve(float c) { constant = constantMin = constantMax = c; curveMultiplier = 1; curve = null; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; constant = max; curveMultiplier = 1; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve c) { curveMultiplier = multiplier; curve = c; constant = constantMin = constantMax = multiplier; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
            public float Evaluate(float t) => curve != null ? curve.Evaluate(t) * curveMultiplier : constant;
        }
        public struct MinMaxGradient
        {
            public Gradient gradient;
            public Color color;
            public MinMaxGradient(Gradient g) { gradient = g; color = Color.white; }
            public MinMaxGradient(Color c) { gradient = null; color = c; }
            public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient(g);
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
    }
    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public float lengthScale = 2f, velocityScale, maxParticleSize = 0.5f, minParticleSize;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    /// Keeps its clip, pitch, volume, mute and play state; no sound is output.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, time, panStereo;
        public bool mute, loop, playOnAwake = true, bypassEffects;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        bool playing;
        /// <summary>
        /// Stays true until Stop or Pause is called, unlike Unity, where it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying => playing && clip != null;
        public void Play() => playing = true;
        public void Play(ulong delay) => playing = true;
        public void PlayDelayed(float d) => playing = true;
        /// <summary>
        /// One-shots play nothing and leave isPlaying unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float v) { }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void UnPause() => playing = true;
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
        public static Material skybox;
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        public static Light sun;
    }

    public static class ScreenCapture
    {
        /// Writes a blank PNG of the screen's size (nothing is rendered) at the path, relative to persistentDataPath.
        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize)));
        }
    }

    public class GUIElement : Behaviour { }
    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public Rect GetScreenRect() => pixelInset;
        public bool HitTest(Vector3 p) => pixelInset.Contains(p);
    }
    public class GUIText : GUIElement { public string text; public Color color; }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float nearClipPlane = 0.1f, farClipPlane = 100f, fieldOfView = 60f, aspectRatio = 1f, orthographicSize = 10f;
        public bool orthographic;
        public int ignoreLayers;
    }
    public class LensFlare : Behaviour { public float brightness; }
    public class Skybox : Behaviour { public Material material; }
    /// <summary>
    /// Play always reports success and isPlaying is always false, unlike Unity, which returns false
    /// when there is no clip to play and reports true while one runs.
    /// </summary>
    public class Animation : Behaviour { public bool Play() => true; public bool Play(string n) => true; public void Stop() { } public bool isPlaying => false; }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
