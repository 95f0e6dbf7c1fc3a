// Stand-in for Unity's UnityEngine.Object, GameObject, Component, MonoBehaviour, Transform and
// RectTransform: only the members the game, the host and the tests call. No engine runs here; the
// objects live in Engine's lists and Engine drives their Awake, Start, Update and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null and is false in a condition.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        /// <summary>
        /// Compares references only. Unity's Equals, like its ==, treats a destroyed object as
        /// equal to null, so here Equals and == can disagree.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Returns the name alone; Unity appends the type in brackets.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            // The rotation argument is ignored and only the position is set, whereas Unity applies
            // the rotation to the clone.
            clone.transform.position = position;
            Engine.AwakeTree(clone);
            return (T)(original is GameObject ? clone : map[original]);
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.tag = source.tag;
            clone.activeSelf = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyLocal(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.AttachTo(clone.transform);
            }
            return clone;
        }

        // Copies what Unity serializes (public fields and [SerializeField] ones) and points
        // references into the original hierarchy at the matching parts of the clone.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true);
                    if (serialized) f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            // Listeners added at run time stay with the original.
            if (value is Events.UnityEvent) return Activator.CreateInstance(value.GetType());
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        internal bool prefab;
        string objectName;
        /// <summary>
        /// A plain field with no check: Unity rejects a tag that is not defined, while this stub
        /// accepts any string.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform)) AddComponent(t);
            }
        }

        public override string name { get => objectName; set => objectName = value; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !prefab) Engine.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Only the first type named in each RequireComponent is added; Unity also adds the
            // second and third.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b) Engine.TryAwake(b);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            Engine.CheckAlive(this);
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        // Searches this object and then its children, depth first, inactive ones included.
        public T GetComponentInChildren<T>()
        {
            // Unity's overload without includeInactive skips inactive objects, and this search
            // does not.
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            if (value) Engine.AwakeTree(this);
            else Engine.StopTree(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { Engine.CheckAlive(this); return owner; } internal set => owner = value; }

        public Transform transform => gameObject.transform;

        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Runs the routine at once up to its first yield, then on the engine clock.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return c;
            }
            coroutines.Add(c);
            Engine.Resume(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        internal bool done;
        internal double resumeAt;
        internal int resumeFrame;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // No rotation: world values are the parents' positions and scales applied in turn.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return localScale;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null) return localPosition;
                Vector3 p = parentTransform.position;
                Vector3 s = parentTransform.lossyScale;
                return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
            }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 p = parentTransform.position;
                Vector3 s = parentTransform.lossyScale;
                localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
            }
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        // Keeps the world position and scale, as Unity does by default.
        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (!worldPositionStays)
            {
                AttachTo(newParent);
                return;
            }
            Vector3 worldPos = position;
            Vector3 worldScale = lossyScale;
            AttachTo(newParent);
            position = worldPos;
            if (newParent != null)
            {
                Vector3 s = newParent.lossyScale;
                localScale = new Vector3(Div(worldScale.x, s.x), Div(worldScale.y, s.y), Div(worldScale.z, s.z));
            }
            else localScale = worldScale;
        }

        internal void AttachTo(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        internal virtual void CopyLocal(Transform from)
        {
            localPosition = from.localPosition;
            localScale = from.localScale;
            localEulerAngles = from.localEulerAngles;
        }
    }

    // A centred rectangle of sizeDelta; anchoredPosition is the local position.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (from is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
