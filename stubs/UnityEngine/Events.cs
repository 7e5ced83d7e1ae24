// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent, plain listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        internal List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }

        /// <summary>For a clone made by Instantiate: the same listeners, pointed at the clones where they can be.</summary>
        internal void CopyListeners(UnityEvent source, Dictionary<Object, Object> map)
        {
            listeners = new List<UnityAction>();
            foreach (UnityAction call in source.listeners)
            {
                listeners.Add(Cloner.RemapListener(call, map));
            }
        }
    }

    public class UnityEvent<T0>
    {
        internal List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
