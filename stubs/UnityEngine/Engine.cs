// Stand-in for the Unity engine's player loop: an engine clock that the host and the tests advance
// frame by frame (1/60 s). Each frame runs Start for new behaviours, Update, coroutines and tweens,
// then destroys what Destroy marked and loads a scene that SceneManager.LoadScene asked for.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        internal static string pendingScene;
        internal static string sceneName = "";
        internal static double clock;
        internal static int frame;

        // What scripts threw; Unity logs these and goes on.
        public static readonly List<Exception> errors = new List<Exception>();

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Keeps a built object out of the scene, as a prefab asset: it is not updated, hit or
        // awoken, and Instantiate makes live copies of it.
        public static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        // Destroys the current scene, keeping what DontDestroyOnLoad marked, and builds the named one.
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            }
            sceneName = name;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (MonoBehaviour b in behaviours.ToArray()) TryAwake(b);
            FlushDestroy();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Run(float seconds) => Step((int)Math.Ceiling(seconds / FrameTime - 1e-3));

        // Destroys every object, kept ones too, and restarts the clock and the stand-ins' state.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            toDestroy.Clear();
            errors.Clear();
            DG.Tweening.TweenManager.tweens.Clear();
            pendingScene = null;
            sceneName = "";
            clock = 0;
            frame = 0;
            Input.EndFrame();
            Advertisements.Advertisement.Reset();
            GoogleMobileAds.Api.InterstitialAd.showCount = 0;
            GoogleMobileAds.Api.InterstitialAd.liveCount = 0;
        }

        static void Frame()
        {
            frame++;
            clock += FrameTime;
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // This loop calls only Update each frame. LateUpdate and FixedUpdate methods, which
            // Unity also runs, are never called here.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && Live(b)) Call(b, "Update");
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                foreach (Coroutine c in b.coroutines.ToArray())
                {
                    if (!c.done && Live(b) && frame >= c.resumeFrame && clock >= c.resumeAt - 1e-6) Resume(c);
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            DG.Tweening.TweenManager.Update(FrameTime);
            Input.EndFrame();
            FlushDestroy();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // What a loaded scene's Awakes destroy is gone before any Start, as in Unity.
        static void FlushDestroy()
        {
            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.owner.activeInHierarchy;

        internal static void Resume(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Report(e);
                return;
            }
            c.resumeFrame = frame + 1;
            // In this stub only WaitForSeconds delays a coroutine. Any other yielded value, such
            // as WaitForEndOfFrame or a nested coroutine, resumes it on the next frame. Unity
            // waits for that event, or for the nested coroutine to finish.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? clock + w.seconds : 0;
        }

        internal static void TryAwake(MonoBehaviour b)
        {
            if (building || b.awoken || b.destroyed || b.owner.prefab || !b.owner.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) TryAwake(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
        }

        // Deactivating an object stops its coroutines, as in Unity.
        internal static void StopTree(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b) b.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children) StopTree(child.gameObject);
        }

        internal static void CheckAlive(Object o)
        {
            if (o.destroyed) throw new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.AttachTo(null);
                foreach (Component c in go.components) Kill(c);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Transform t) DestroyNow(t.owner);
            else if (o is Component c)
            {
                Kill(c);
                c.owner.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            // Destroying a behaviour here marks it and stops its coroutines without calling
            // OnDisable or OnDestroy. Unity calls both when a behaviour is destroyed.
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                behaviours.Remove(b);
            }
        }

        static void Call(MonoBehaviour b, string method)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            if (m == null) return;
            // The return value is dropped, so in this stub a Start declared as IEnumerator never
            // runs its body. Unity runs such a Start as a coroutine.
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
