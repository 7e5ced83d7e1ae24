// Stand-in for the TouchControlsKit plug-in (on-screen touch buttons): TCKButton, TCKInput and
// EActionEvent. Touches come from the host.
// Host-facing: TCKInput.SetTouch(string identifier, bool held).
using System.Collections.Generic;
using UnityEngine;

namespace TouchControlsKit
{
    public enum EActionEvent
    {
        Down,
        Press,
        Up
    }

    public class TCKButton : MonoBehaviour
    {
        public string identifier;
    }

    public static class TCKInput
    {
        private static readonly List<TCKButton> _controllers = new List<TCKButton>();
        private static readonly HashSet<string> _held = new HashSet<string>();
        private static readonly HashSet<string> _wasHeld = new HashSet<string>();

        /// <summary>Down: first frame held; Press: held; Up: first frame after release.</summary>
        public static bool GetAction(string controllerName, EActionEvent actionEvent)
        {
            if (!HasLiveController(controllerName))
            {
                return false;
            }
            bool held = _held.Contains(controllerName);
            bool wasHeld = _wasHeld.Contains(controllerName);
            switch (actionEvent)
            {
                case EActionEvent.Down:
                    return held && !wasHeld;
                case EActionEvent.Press:
                    return held;
                default:
                    return !held && wasHeld;
            }
        }

        /// <summary>Finds the TCKButtons of the loaded scenes anew, inactive ones too.</summary>
        public static void InitControllers()
        {
            _controllers.Clear();
            foreach (GameObject go in EngineHost.AllSceneObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is TCKButton)
                    {
                        _controllers.Add((TCKButton)c);
                    }
                }
            }
        }

        /// <summary>Host-facing: holds or releases the touch control with that identifier.</summary>
        public static void SetTouch(string identifier, bool held)
        {
            if (held)
            {
                _held.Add(identifier);
            }
            else
            {
                _held.Remove(identifier);
            }
        }

        private static bool HasLiveController(string identifier)
        {
            foreach (TCKButton b in _controllers)
            {
                if (b != null && b.identifier == identifier && b.enabled && b.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void EndFrame()
        {
            _wasHeld.Clear();
            _wasHeld.UnionWith(_held);
        }

        internal static void Reset()
        {
            _controllers.Clear();
            _held.Clear();
            _wasHeld.Clear();
        }
    }
}
