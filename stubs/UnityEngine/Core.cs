// Stand-in for Unity's runtime services: Screen, Input, Time, Application, Debug, PlayerPrefs,
// Resources and TextAsset, SceneManager, the attributes the scripts carry, Camera, SpriteRenderer
// and Sprite, 2D colliders and Physics2D.Raycast, AudioSource and AudioClip (no sound device: the
// source keeps what it played).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Set by the host.
    public static class Screen
    {
        /// <summary>
        /// In this stub the size defaults to 750 by 1334 and can be set. Unity's Screen.width and
        /// height are read-only and report the real window or display size.
        /// </summary>
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
    }

    // The host presses and releases the mouse; down and up each hold for one frame.
    public static class Input
    {
        static bool down, up;

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// In this stub only the left button (0) is ever down or up, and other buttons always give
        /// false. Unity reports every button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static void PressMouse(Vector3 position)
        {
            mousePosition = position;
            down = true;
        }

        public static void ReleaseMouse(Vector3 position)
        {
            mousePosition = position;
            up = true;
        }

        internal static void EndFrame()
        {
            down = false;
            up = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // Kept in memory and written to a file in the program's folder on Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;

        public static void SetString(string key, string value) => Values[key] = value;

        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        // Reads Resources/<path>.txt under the program's folder; null where missing.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    // Orthographic, looking down -z; one world unit spans Screen.height / (2 * orthographicSize) pixels.
    public class Camera : Component
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null) return c;
                    }
                }
                return null;
            }
        }

        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) / PixelsPerUnit, cam.y + (position.y - Screen.height / 2f) / PixelsPerUnit, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) * PixelsPerUnit + Screen.width / 2f, (position.y - cam.y) * PixelsPerUnit + Screen.height / 2f, position.z - cam.z);
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Rect rect, float pixelsPerUnit) => new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;

        // The sprite's size in units times the world scale, centred on the object.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float w = sprite == null ? 0f : sprite.rect.width / sprite.pixelsPerUnit;
                float h = sprite == null ? 0f : sprite.rect.height / sprite.pixelsPerUnit;
                // In this stub the box ignores the sprite's pivot and the object's rotation.
                // Unity's renderer bounds follow both.
                return new Bounds(transform.position, new Vector3(Math.Abs(w * scale.x), Math.Abs(h * scale.y), 0f));
            }
        }
    }

    public class Collider2D : Component { }

    // Sized by the object's sprite where it has one, as Unity fits it on adding.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Transform transform => collider == null ? null : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // A zero direction gives the collider whose bounds hold the point, topmost sorting order
        // first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // In this stub direction is never read, so a non-zero direction still tests only the
            // origin point. Unity casts a ray along the direction and returns the first collider
            // hit. Where the object has a sprite, the sprite's bounds are used instead of the
            // collider's own size.
            RaycastHit2D best = new RaycastHit2D();
            int bestOrder = int.MinValue;
            foreach (GameObject go in Engine.objects)
            {
                Collider2D col = go.GetComponent<Collider2D>();
                if (col == null || !go.activeInHierarchy) continue;
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                Bounds b;
                if (sr != null && sr.sprite != null) b = sr.bounds;
                else
                {
                    Vector2 size = col is BoxCollider2D box ? box.size : new Vector2(1f, 1f);
                    Vector3 scale = go.transform.lossyScale;
                    b = new Bounds(go.transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
                }
                int order = sr == null ? 0 : sr.sortingOrder;
                if (b.Contains(origin) && order >= bestOrder)
                {
                    bestOrder = order;
                    best.collider = col;
                }
            }
            return best;
        }
    }

    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        /// <summary>
        /// In this stub isPlaying stays true until Stop, because no clip ever ends, and PlayOneShot
        /// only records the clip. In Unity isPlaying turns false once a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes place at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
