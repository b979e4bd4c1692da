// Stand-in for the Unity engine's rendering, animation and audio side (UnityEngine: Camera, renderers,
// Material, Shader, Sprite, Texture, ParticleSystem, Animator, AudioSource, Cloth, Canvas, Gizmos).
// Not Unity and not a renderer: these keep the state the game's scripts set and read, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Materials, animators, particle systems and audio sources record calls and counts that
    /// scripts and tests read back. Camera converts points as an orthographic camera whatever its
    /// settings, where a Unity camera set to perspective maps through its field of view.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // An orthographic camera looking along its forward axis.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var local = new Vector3((p.x / Screen.width * 2 - 1) * m_OrthographicSize * aspect, (p.y / Screen.height * 2 - 1) * m_OrthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (m_OrthographicSize * aspect) + 1) / 2 * Screen.width, (local.y / m_OrthographicSize + 1) / 2 * Screen.height, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
    }

    public class Shader : Object
    {
        static readonly List<string> ids = new List<string>();
        public static int PropertyToID(string name)
        {
            int i = ids.IndexOf(name);
            if (i < 0) { ids.Add(name); i = ids.Count - 1; }
            return i + 1;
        }
        internal static string NameOf(int id) => ids[id - 1];
        /// <summary>
        /// Any name gives a new Shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
                                           new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        // pivot is given as a fraction of the rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    // Keeps the properties set on it, by name, for the scripts (and tests) that read them back.
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            props = new Dictionary<string, object>(source.props);
            shader = source.shader;
            name = source.name;
        }

        T Get<T>(string n, T fallback) => props.TryGetValue(n, out var v) && v is T t ? t : fallback;
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.NameOf(id), v);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string n, int v) => props[n] = v;
        public int GetInt(string n) => Get(n, 0);
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetColorArray(string n, List<Color> values) => props[n] = values.ToArray();
        public void SetColorArray(string n, Color[] values) => props[n] = (Color[])values.Clone();
        public Color[] GetColorArray(string n) => Get<Color[]>(n, null);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 offset) => props[n + "_Offset"] = offset;
        public Vector2 GetTextureOffset(string n) => Get(n + "_Offset", Vector2.zero);
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        bool ownsMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; ownsMaterial = false; } }
        // The first read gives this renderer its own copy, as in Unity.
        public Material material
        {
            get
            {
                if (!ownsMaterial) { m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material((Shader)null); ownsMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownsMaterial = false; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        [SerializeField] float m_StartWidth = 1, m_EndWidth = 1;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent { get; internal set; }
    }

    // Counts what it is asked to emit; there is no particle simulation.
    public class ParticleSystem : Component
    {
        [SerializeField] float m_StartSize = 1, m_ShapeRadius = 1;
        internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisionEvents = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        /// <summary>
        /// Starts stopped, whereas a Unity particle system with play on awake set begins playing by
        /// itself.
        /// </summary>
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The count only grows: nothing caps it at a maximum or lets particles die, and Stop
        /// leaves it as it is, unlike Unity.
        /// </summary>
        public void Emit(int count) => particleCount += count;
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            if (collisionEvents.TryGetValue(go, out var list)) events.AddRange(list);
            return events.Count;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float radius { get => ps.m_ShapeRadius; set => ps.m_ShapeRadius = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    // Keeps its parameters and current state; no animation is played.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> triggers = new Dictionary<string, int>();
        int stateHash = StringToHash("Base Layer.Idle");
        float normalizedTime;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// Each call adds one here; in Unity a trigger is a single flag, so setting it twice before
        /// it is consumed still fires once.
        /// </summary>
        public void SetTrigger(string name) => triggers[name] = TriggerCount(name) + 1;
        // The stand-in's record of how often a trigger was set.
        public int TriggerCount(string name) => triggers.TryGetValue(name, out var n) ? n : 0;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash != 0) stateHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) this.normalizedTime = normalizedTime;
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { fullPathHash = stateHash, normalizedTime = normalizedTime };

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Plays nothing; a played clip counts as playing for its length.
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1;
        [SerializeField] bool m_Loop;
        bool playing;
        float endTime;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying => playing && m_Clip != null && (m_Loop || Time.unscaledTime < endTime);
        /// <summary>
        /// The end time ignores pitch; in Unity a pitch other than 1 changes how long the clip
        /// plays.
        /// </summary>
        public void Play() { playing = true; endTime = Time.unscaledTime + (m_Clip != null ? m_Clip.length : 0); }
        public void Stop() => playing = false;
    }

    public class Cloth : Component
    {
        // The stand-in's record of how often the motion was cleared.
        public int motionClears { get; private set; }
        public void ClearTransformMotion() => motionClears++;
    }

    public class Canvas : Behaviour { }

    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
