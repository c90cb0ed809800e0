// Stand-in for Unity's run-time services (UnityEngine, UnityEngine.SceneManagement): Time, Screen, Input,
// Application, Debug, Handheld, Resources, LayerMask, Shader, SceneManager, and the plain components the
// scripts use (Camera, Canvas, Renderer, MeshFilter, Animator, AudioSource) with their assets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Time, Screen and Application hold plain static values, while Input, Resources and
    /// SceneManager read or feed lists held by Engine (held keys, registered assets, pending scene
    /// loads). Resources.Load&lt;T&gt; looks first at registered assets, then at a cache keyed by
    /// type and path, then at a JSON file, and last builds a blank object.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen is fixed at 1080 by 1920 pixels and 320 dpi here, whereas Unity reports the
        /// actual display.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 320f; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        /// <summary>True on each frame the key is held (Engine.PressKey holds it for one frame).</summary>
        public static bool GetKey(KeyCode key)
        {
            return Engine.keys.Contains(key);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// The platform is always Android and the identifier never changes here; Unity reports the
        /// running platform and the build's own identifier.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            get { return "com.example.cubepuzzle"; }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Settable here (the start program and the tests choose the save folder).</summary>
        public static string persistentDataPath { get; set; } = "savedata";

        /// <summary>False while everything is being torn down (Engine.Reset, quit).</summary>
        public static bool isPlaying { get; internal set; } = true;

        /// <summary>Raised by Quit; the start program ends on it.</summary>
        public static event Action quitting;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        /// <summary>
        /// This only raises quitting; Unity's Quit also ends the player.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("Vibrate");
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Cube", "Mode", "Stage", "Magic", "MainCameraEffect" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }
    }

    public static class Shader
    {
        static readonly List<string> ids = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name))
            {
                ids.Add(name);
            }
            return ids.IndexOf(name);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>
        /// Unlike the generic overload, this finds only assets registered with Engine and gives
        /// null otherwise; Unity loads from the Resources folders.
        /// </summary>
        public static Object Load(string path)
        {
            return Engine.assets.TryGetValue(path, out var asset) ? asset : null;
        }

        /// <summary>
        /// A registered asset; else a ScriptableObject read from Resources/path.json beside the
        /// program; else a blank placeholder named after the last part of the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            // Never returns null here, unlike Unity, which gives null for a path it cannot find; a
            // result is cached per type and path, so later calls return the same object.
            if (Engine.assets.TryGetValue(path, out var asset) && asset is T registered)
            {
                return registered;
            }
            var key = typeof(T).Name + ":" + path;
            if (cache.TryGetValue(key, out var cached))
            {
                return (T)cached;
            }
            T result;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file))
            {
                result = JsonConvert.DeserializeObject<T>(File.ReadAllText(file), new JsonSerializerSettings { ContractResolver = new UnityContract() });
            }
            else if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
            {
                var placeholder = new GameObject(path.Split('/').Last());
                placeholder.isAsset = true;
                Engine.live.Remove(placeholder);
                result = placeholder as T;
            }
            else
            {
                result = (T)Activator.CreateInstance(typeof(T), true);
            }
            result.name = path.Split('/').Last();
            cache[key] = result;
            return result;
        }

        /// <summary>
        /// This does nothing here; Unity's unloads assets no longer referenced and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        /// <summary>Reads and writes the fields Unity serializes: public ones and [SerializeField] ones.</summary>
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            floats = new Dictionary<int, float>(source.floats);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            return floats.TryGetValue(nameID, out var value) ? value : 0f;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        Material m_Material;
        bool ownMaterial;

        /// <summary>This renderer's own material, copied from the shared one on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    ownMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownMaterial = true;
            }
        }
    }

    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3
    }

    public class Mesh : Object
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector2> uv = new List<Vector2>();
        public int[] indices = new int[0];

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = new List<Vector3>(inVertices);
        }

        public void SetNormals(List<Vector3> inNormals)
        {
            normals = new List<Vector3>(inNormals);
        }

        /// <summary>
        /// The channel is ignored here: every call replaces the one uv list, whereas Unity keeps a
        /// separate set per channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            uv = new List<Vector2>(uvs);
        }

        /// <summary>
        /// Topology and submesh are ignored here, so a mesh holds one index list; Unity stores
        /// indices per submesh with their topology.
        /// </summary>
        public void SetIndices(int[] inIndices, MeshTopology topology, int submesh)
        {
            indices = (int[])inIndices.Clone();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>Stand-in only: the triggers set so far, in order.</summary>
        public readonly List<string> Triggers = new List<string>();

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>A plain orthographic mapping: the camera's centre is the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var pixelsPerUnit = Screen.height / (2f * orthographicSize);
            return new Vector3(Screen.width / 2f + local.x * pixelsPerUnit, Screen.height / 2f + local.y * pixelsPerUnit, local.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, even for a clip that is not looping; Unity clears
            // it when playback ends.
            isPlaying = clip != null;
            Heard(clip, volume, loop);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            Heard(oneShot, volume * volumeScale, false);
        }

        /// <summary>Stand-in only: prints the clip started and the volume heard through the listener.</summary>
        static void Heard(AudioClip started, float sourceVolume, bool looping)
        {
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "Sound: {0}{1} volume {2:0.##}", started.name, looping ? " (loop)" : "", sourceVolume * AudioListener.volume));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        /// <summary>Progress rises to 0.9, then waits for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { sceneName = sceneName, mode = mode };
            Engine.loads.Add(op);
            return op;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
