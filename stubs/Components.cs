// Stand-in for the Unity engine (UnityEngine): renderers and materials, audio, particle systems, animators and line
// renderers, written from how the game calls them.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material shared;
        [NonSerialized] private bool ownsMaterial;

        // As in Unity: reading gives this renderer its own copy of the material it shares with others.
        public Material material
        {
            get
            {
                if (!ownsMaterial) shared = shared == null ? new Material() : new Material(shared);
                ownsMaterial = true;
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            shader = source.shader;
        }
    }

    public class Shader : Object
    {
        private Shader(string name) { this.name = name; }

        public static Shader Find(string name) { return new Shader(name); }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; }

        public void Stop() { playing = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            EngineLoop.addSound(clip.name + " (" + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")");
        }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public int maxParticles = 1000;
        [NonSerialized] private double lastPlay = double.NaN;
        [NonSerialized] private double awakeTime = double.NaN;

        internal override void onAdded()
        {
            if (!gameObject.isPrefab) awakeTime = Time.exactTime;
        }

        public void Play() { lastPlay = Time.exactTime; }

        public void Emit(int count) { lastPlay = Time.exactTime; }

        // Particles live 1 s: alive until 1 s after the last play or emit (or the start, when it plays on awake).
        public bool IsAlive()
        {
            double last = lastPlay;
            if (playOnAwake && !(last >= awakeTime)) last = awakeTime;
            return Time.exactTime - last < 1.0 - 1e-6;
        }
    }

    public struct AnimatorStateInfo
    {
        internal float time;

        public float normalizedTime { get { return time; } }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool animatePhysics;
        [NonSerialized] private float time;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            time = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.time = time;
            return info;
        }

        // Called once a frame by the engine loop: a state's normalized time grows by time x speed.
        internal static void advanceAll()
        {
            foreach (GameObject go in GameObject.scene)
                if (go.activeInHierarchy)
                    foreach (Animator a in go.GetComponents<Animator>())
                        if (a.enabled) a.time += Time.deltaTime * a.speed;
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }
}
