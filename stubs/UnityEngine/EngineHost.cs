// Stand-in for the Unity engine (UnityEngine): EngineHost, the host-facing side of the stand-in, which
// plays the engine's frame loop for the example program and the tests.
// Host-facing members (all on EngineHost):
//   void RegisterScene(string name, Action build), void RunFrame(), void Reset(),
//   string DataPath { get; set; }, string Version { get; set; }, bool QuitRequested { get; },
//   void SetKey(KeyCode key, bool held), void SetScroll(float delta),
//   GameObject CreatePrefab(string name), IEnumerable<GameObject> AllSceneObjects().
// Other host-facing members live beside what they drive: TCKInput.SetTouch (TouchControlsKit.cs),
// AndroidDialogHost.Press (Android.cs) and Rigidbody.AddedForce (Physics.cs).
using System;
using System.Collections.Generic;
using System.IO;
using TouchControlsKit;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly string DefaultDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");

        private static string _dataPath = DefaultDataPath;
        private static string _version = "1.0";
        internal static bool quitRequested;

        /// <summary>The folder Application.persistentDataPath gives (created when read).</summary>
        public static string DataPath
        {
            get { return _dataPath; }
            set { _dataPath = value; }
        }

        /// <summary>What Application.version gives; "1.0" by default.</summary>
        public static string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>Set once the game called Application.Quit.</summary>
        public static bool QuitRequested
        {
            get { return quitRequested; }
        }

        /// <summary>The builder creates the scene's objects and sets their fields; their Awake/OnEnable run after it returns.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Runtime.registeredScenes[name] = build;
        }

        /// <summary>One frame: scene loads, Start, one physics step, Update, end of frame, destroys, time and input.</summary>
        public static void RunFrame()
        {
            Runtime.frameStartStamp = Runtime.NewPhase();
            if (Runtime.RunPendingLoads())
            {
                TCKInput.InitControllers();
            }
            Runtime.RunStarts();

            Physics.ClearForces();
            Runtime.RunPass("FixedUpdate");
            Physics.Step();
            Runtime.ResumeCoroutines(1);

            Runtime.RunStarts();
            Runtime.RunPass("Update");
            Runtime.ResumeCoroutines(0);

            Runtime.ResumeCoroutines(2);
            Runtime.ProcessDestroyQueue();

            Runtime.frameCount++;
            Input.EndFrame();
            TCKInput.EndFrame();
        }

        /// <summary>Forgets all objects, scenes, registrations, queued loads, time, input and flags.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Physics.Reset();
            Input.Reset();
            TCKInput.Reset();
            AndroidDialogHost.Reset();
            quitRequested = false;
            _dataPath = DefaultDataPath;
            _version = "1.0";
        }

        public static void SetKey(KeyCode key, bool held)
        {
            Input.SetKey(key, held);
        }

        /// <summary>The mouse wheel for the next frame only.</summary>
        public static void SetScroll(float delta)
        {
            Input.SetScroll(delta);
        }

        /// <summary>A root object outside every scene: never awoken, updated or hit.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, (SceneData)null);
        }

        /// <summary>Every live object of the loaded scenes, depth-first, roots in creation order, inactive ones too.</summary>
        public static IEnumerable<GameObject> AllSceneObjects()
        {
            return Runtime.AllSceneObjects();
        }
    }
}
