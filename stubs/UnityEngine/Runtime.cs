// Stand-in for the Unity engine (UnityEngine): the engine's internal bookkeeping - scenes, the objects'
// lifecycle (Awake, OnEnable, OnDisable, Start), messages found by reflection, destroys
// and coroutines. Nothing here is host-facing; EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded = true;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    internal static class Runtime
    {
        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static int _serial;
        private static int _phase;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<string, bool>> _pendingLoads = new List<KeyValuePair<string, bool>>();

        internal static readonly Dictionary<string, Action> registeredScenes = new Dictionary<string, Action>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static SceneData activeScene;
        internal static SceneData buildingScene;
        internal static bool deferring;
        internal static int frameCount;
        internal static int frameStartStamp;

        static Runtime()
        {
            activeScene = new SceneData("");
            scenes.Add(activeScene);
        }

        internal static int NextSerial()
        {
            return ++_serial;
        }

        /// <summary>Where new objects go: the scene being built, else the active scene.</summary>
        internal static SceneData TargetScene
        {
            get { return buildingScene ?? activeScene; }
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.scene = scene;
            if (scene == null)
            {
                return;
            }
            int i = scene.roots.Count;
            while (i > 0 && scene.roots[i - 1].serial > go.serial)
            {
                i--;
            }
            scene.roots.Insert(i, go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.scene != null)
            {
                go.scene.roots.Remove(go);
            }
            go.scene = null;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
            }
        }

        internal static List<GameObject> AllSceneObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (SceneData s in scenes)
            {
                if (!s.loaded)
                {
                    continue;
                }
                foreach (GameObject root in s.roots)
                {
                    if (!root.destroyed)
                    {
                        CollectTree(root, result);
                    }
                }
            }
            return result;
        }

        internal static void CollectTree(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, result);
            }
        }

        private static List<Component> TreeComponents(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            List<Component> result = new List<Component>();
            foreach (GameObject g in tree)
            {
                result.AddRange(g.components);
            }
            return result;
        }

        // ---- Awake / OnEnable / OnDisable ----

        /// <summary>Brings one component's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Sync(Component c)
        {
            if (deferring || c.destroyed)
            {
                return;
            }
            Behaviour b = c as Behaviour;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.go.IsLive)
            {
                if (b != null && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Send(c, "OnDisable", null);
                }
                if (mb != null)
                {
                    StopCoroutines(mb);
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake", null);
            }
            if (b != null)
            {
                bool want = b.enabledField && !c.destroyed && c.go.IsLive;
                if (want && !b.enabledCalled)
                {
                    b.enabledCalled = true;
                    Send(c, "OnEnable", null);
                }
                else if (!want && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Send(c, "OnDisable", null);
                }
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (deferring)
            {
                return;
            }
            foreach (Component c in TreeComponents(go))
            {
                Sync(c);
            }
        }

        internal static void SyncAll()
        {
            foreach (Component c in components.ToArray())
            {
                Sync(c);
            }
        }

        // ---- messages ----

        internal static object Send(Component target, string message, object arg)
        {
            if (!(target is MonoBehaviour))
            {
                return null;
            }
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> byName;
            if (!_messages.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                _messages[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(message, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                {
                    if (m.Name == message && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[message] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && mb.enabledCalled && !mb.destroyed)
                    {
                        mb.started = true;
                        again = true;
                        Send(mb, "Start", null);
                    }
                }
            }
        }

        /// <summary>FixedUpdate or Update on every started, enabled and active behaviour.</summary>
        internal static void RunPass(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledCalled && !mb.destroyed)
                {
                    Send(mb, message, null);
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o)
        {
            if (!Object.IsNull(o))
            {
                _destroyQueue.Add(o);
            }
        }

        internal static void ProcessDestroyQueue()
        {
            while (_destroyQueue.Count > 0)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            Compact();
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (o is Transform)
            {
                Console.Error.WriteLine("Destroying the transform component is not allowed.");
                return;
            }
            Component c = o as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            o.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.destroying)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                g.destroying = true;
            }
            List<Component> comps = TreeComponents(go);
            // No OnDestroy message is sent anywhere in this teardown, unlike Unity, which calls
            // OnDestroy on each behaviour that had its Awake.
            foreach (Component c in comps)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabledCalled)
                {
                    b.enabledCalled = false;
                    Send(c, "OnDisable", null);
                }
            }
            foreach (Component c in comps)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb);
                }
            }
            Transform parent = go.transform.parentT;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            else
            {
                RemoveRoot(go);
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
            }
            foreach (Component c in comps)
            {
                c.destroyed = true;
            }
        }

        /// <summary>
        /// As with a GameObject, no OnDestroy is sent here, unlike Unity.
        /// </summary>
        private static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(c, "OnDisable", null);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb);
            }
            c.go.components.Remove(c);
            c.destroyed = true;
        }

        private static void Compact()
        {
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            _coroutines.RemoveAll(c => c.done);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            if (!owner.gameObject.IsLive)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object y = c.routine.Current;
            // Every other yield value, such as WaitForSeconds or a nested Coroutine, falls to kind
            // 0 and resumes on the next frame, unlike Unity, which waits for the time to pass or
            // for the nested coroutine to finish.
            c.kind = y is WaitForFixedUpdate ? 1 : (y is WaitForEndOfFrame ? 2 : 0);
            c.stamp = ++_phase;
        }

        internal static int NewPhase()
        {
            return ++_phase;
        }

        /// <summary>Resumes the coroutines of one kind that were waiting before this pass began.</summary>
        internal static void ResumeCoroutines(int kind)
        {
            int start = kind == 0 ? frameStartStamp : ++_phase;
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done || c.kind != kind || c.stamp > start)
                {
                    continue;
                }
                if (Object.IsNull(c.owner) || !c.owner.gameObject.IsLive)
                {
                    c.done = true;
                    continue;
                }
                Step(c);
            }
            _coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        // ---- scenes ----

        internal static void QueueLoad(string name, bool additive)
        {
            // An unknown name throws here, unlike Unity, which logs an error that the scene
            // couldn't be loaded and goes on.
            if (name == null || !registeredScenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered; register it with EngineHost.RegisterScene first.");
            }
            _pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
        }

        /// <summary>Runs the queued loads, then the deferred Awake/OnEnable of what they built.</summary>
        internal static bool RunPendingLoads()
        {
            if (_pendingLoads.Count == 0)
            {
                return false;
            }
            KeyValuePair<string, bool>[] loads = _pendingLoads.ToArray();
            _pendingLoads.Clear();
            deferring = true;
            try
            {
                foreach (KeyValuePair<string, bool> load in loads)
                {
                    if (!load.Value)
                    {
                        UnloadAll();
                    }
                    SceneData scene = new SceneData(load.Key);
                    scenes.Add(scene);
                    if (!load.Value)
                    {
                        activeScene = scene;
                    }
                    buildingScene = scene;
                    registeredScenes[load.Key]();
                    buildingScene = null;
                }
            }
            finally
            {
                deferring = false;
                buildingScene = null;
            }
            SyncAll();
            return true;
        }

        private static void UnloadAll()
        {
            foreach (SceneData s in scenes.ToArray())
            {
                foreach (GameObject root in s.roots.ToArray())
                {
                    DestroyGameObject(root);
                }
                s.loaded = false;
            }
            scenes.Clear();
            Compact();
        }

        internal static void Reset()
        {
            foreach (Component c in components)
            {
                c.destroyed = true;
                c.go.destroyed = true;
            }
            components.Clear();
            behaviours.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _pendingLoads.Clear();
            registeredScenes.Clear();
            foreach (SceneData s in scenes)
            {
                s.loaded = false;
            }
            scenes.Clear();
            activeScene = new SceneData("");
            scenes.Add(activeScene);
            buildingScene = null;
            deferring = false;
            frameCount = 0;
            frameStartStamp = 0;
        }
    }
}
