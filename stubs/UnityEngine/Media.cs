// Stand-in for the Unity engine: Camera, audio (AudioSource, AudioClip, AudioListener), renderers, Material, Shader, Sprite, ParticleSystem, Animator.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        // The first active, enabled Camera tagged "MainCamera".
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        // Every Play/PlayOneShot as "objectName: clipName" (no sound device here); cleared by EngineHost.Reset.
        public static readonly List<string> PlayedClips = new List<string>();
        static AudioSource() { EngineHost.Resetting += () => PlayedClips.Clear(); }
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        void Record(AudioClip c) => PlayedClips.Add(gameObject.name + ": " + (c != null ? c.name : "(none)"));
        /// <summary>
        /// Nothing is heard: the call is only logged, and isPlaying stays true until Stop, whereas
        /// Unity clears isPlaying when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; Record(clip); }
        public void Stop() { isPlaying = false; }
    }

    public class Shader : Object
    {
        public Shader() { }
        public Shader(string name) { this.name = name; }
        /// <summary>
        /// This stub returns a new Shader for any name, while Unity's Shader.Find returns null when
        /// no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader(name);
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string prop, Color c) => colors[prop] = c;
        public Color GetColor(string prop) => colors.TryGetValue(prop, out var c) ? c : Color.white;
        public void SetFloat(string prop, float f) => floats[prop] = f;
        public float GetFloat(string prop) => floats.TryGetValue(prop, out var f) ? f : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material instance; // not copied by Instantiate: a clone makes its own
        // Like Unity: the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material("Default-Material");
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { instance = value; sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
        // A view on the system's settings, as in Unity: setting through a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        }
        float duration = 5f; bool loop; MinMaxGradient startColor = new MinMaxGradient(Color.white);
        bool playing; float startTime;
        public uint randomSeed;
        public MainModule main => new MainModule(this);
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
        /// <summary>
        /// This method does nothing in the stub; in Unity, Clear removes all particles the system
        /// has already emitted.
        /// </summary>
        public void Clear() { }
        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length;
        public bool IsName(string name) => stateName != null && (stateName == name || stateName.EndsWith("." + name));
    }

    public class Animator : Behaviour
    {
        // serializable, so a clone made by Instantiate gets its own copy of the controller
        [Serializable] class State { public string name, boolParam, eventMethod, speedParam, eventIf; public float length, eventTime; }
        [Serializable] class Layer { public List<State> states = new List<State>(); public State current; public float time; public bool fired; }
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        public float speed = 1f;

        public void SetBool(string name, bool v) => parameters[name] = v;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => parameters[name] = v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => parameters[name] = v;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        // The tiny controller: a layer's state is the first whose bool parameter is true, else its default state (boolParam null).
        // eventIf: a bool parameter that must be true for the event (the clip that carries it is playing, e.g. a zombie model's)
        public void AddLayerState(int layer, string stateName, string boolParam, float length = 0f, string eventMethod = null, float eventTime = 0f, string speedParam = null, string eventIf = null)
        {
            if (!layers.TryGetValue(layer, out var l)) layers[layer] = l = new Layer();
            l.states.Add(new State { name = stateName, boolParam = boolParam, length = length, eventMethod = eventMethod, eventTime = eventTime, speedParam = speedParam, eventIf = eventIf });
        }

        State Choose(Layer l) => l.states.FirstOrDefault(s => s.boolParam != null && GetBool(s.boolParam)) ?? l.states.FirstOrDefault(s => s.boolParam == null);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            if (!layers.TryGetValue(layer, out var l)) return default;
            var s = l.current ?? Choose(l);
            if (s == null) return default;
            return new AnimatorStateInfo { stateName = s.name, length = s.length };
        }

        // An unset speed parameter counts as 1 (a controller's default).
        float Speed(State s) => s.speedParam != null && parameters.TryGetValue(s.speedParam, out var v) && v is float f ? f : 1f;

        void Update()
        {
            foreach (var l in layers.Values.ToList())
            {
                var s = Choose(l);
                if (s != l.current) { l.current = s; l.time = 0f; l.fired = false; }
                else if (s != null) l.time += Time.deltaTime * speed * Speed(s);
                if (s != null && s.eventMethod != null && !l.fired && l.time >= s.eventTime - 1e-4f && (s.eventIf == null || GetBool(s.eventIf)))
                {
                    l.fired = true;
                    gameObject.SendMessage(s.eventMethod, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
