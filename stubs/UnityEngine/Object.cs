// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutine yield values and [SerializeField]. The lifecycle itself lives in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;
        internal int serial = Runtime.NextSerial();

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Runtime.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    found.Add((T)(Object)go);
                }
                foreach (Component c in go.components)
                {
                    if (c is T)
                    {
                        found.Add((T)(Object)c);
                    }
                }
            }
            return found.ToArray();
        }

        // Unity's fake null: a destroyed object equals null and is false.
        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
            {
                return true;
            }
            if (aNull)
            {
                return b.destroyed;
            }
            if (bNull)
            {
                return a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            // Unlike Unity, a destroyed object does not Equals null here; Unity's Equals treats a
            // destroyed object as equal to null, just as == does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData scene;   // only meaningful on a root; null for a prefab root
        internal bool activeSelfField = true;
        internal bool destroying;
        private readonly Transform _transform;
        private string _tag = "Untagged";

        public int layer;

        public GameObject(string name) : this(name, Runtime.TargetScene)
        {
            Runtime.AddRoot(this, scene);
        }

        internal GameObject(string name, SceneData scene)
        {
            this.name = name;
            this.scene = scene;
            _transform = new Transform();
            Runtime.Attach(this, _transform);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here, unlike Unity, which throws for a tag that is not
            // defined in the project.
            set { _tag = value; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = _transform.parentT;
                return activeSelfField && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            activeSelfField = value;
            Runtime.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Runtime.Attach(this, c);
            Runtime.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.Count > 0 ? found[0] : default(T);
        }

        // Self first, then children depth-first; inactive objects are skipped; stops at the first.
        private static bool Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                    return true;
                }
            }
            foreach (Transform child in go._transform.children)
            {
                if (Collect(child.gameObject, found))
                {
                    return true;
                }
            }
            return false;
        }

        // In a loaded scene, active in the hierarchy and not being destroyed: gets messages and physics.
        internal bool IsLive
        {
            get
            {
                if (destroyed || destroying || !activeInHierarchy)
                {
                    return false;
                }
                SceneData s = Root.scene;
                return s != null && s.loaded;
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = _transform;
                while (t.parentT != null)
                {
                    t = t.parentT;
                }
                return t.gameObject;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        /// <summary>
        /// This is read-only here, while in Unity a component's tag can also be set, which retags
        /// its GameObject.
        /// </summary>
        public string tag
        {
            get { return go.tag; }
        }

        /// <summary>
        /// Only the getter is overridden, so setting a component's name stores it in the inherited
        /// field, which this getter never reads, and the GameObject keeps its name; in Unity,
        /// setting it renames the GameObject.
        /// </summary>
        public override string name
        {
            get { return go.name; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        /// <summary>Called on a clone after Instantiate copied its fields, to fix up engine state.</summary>
        internal virtual void OnCloned(Component source, Dictionary<Object, Object> map)
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                Runtime.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int kind;    // 0: next frame after Update, 1: after the physics step, 2: end of frame
        internal int stamp;
        internal bool done;
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
