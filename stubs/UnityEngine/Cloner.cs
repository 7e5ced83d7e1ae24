// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does - clones a whole hierarchy,
// copies the components' fields and points references inside the hierarchy at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Transform parent, bool hasParent, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component sourceComponent = original as Component;
            GameObject source = sourceComponent != null ? sourceComponent.gameObject : original as GameObject;
            if (source == null)
            {
                // Unity's Instantiate also copies other Object types, such as ScriptableObjects;
                // this stub handles only GameObjects and components.
                throw new NotSupportedException("Instantiate supports GameObjects and components only.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>(map);
            foreach (KeyValuePair<Object, Object> pair in pairs)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            foreach (KeyValuePair<Object, Object> pair in pairs)
            {
                Component from = pair.Key as Component;
                if (from != null)
                {
                    ((Component)pair.Value).OnCloned(from, map);
                }
            }

            Transform t = clone.transform;
            if (hasParent && parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            else
            {
                Runtime.AddRoot(clone, Runtime.TargetScene);
                if (!hasParent && !hasPose)
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                }
            }
            if (hasPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            Runtime.SyncTree(clone);
            return sourceComponent != null ? map[sourceComponent] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Every copy keeps the source's name, whereas Unity appends "(Clone)" to the name of
            // the instantiated root.
            GameObject go = new GameObject(source.name, (SceneData)null);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfField = source.activeSelfField;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Runtime.Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentT = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and non-serialized ones too, while Unity
            // copies only serialized fields and leaves the rest at their defaults.
            foreach (FieldInfo f in FieldsOf(from.GetType()))
            {
                f.SetValue(to, Remap(f.GetValue(from), map));
            }
            Behaviour b = from as Behaviour;
            if (b != null)
            {
                ((Behaviour)to).enabledField = b.enabledField;
            }
        }

        // The component's own fields, up to but not including the engine's bookkeeping base classes.
        private static List<FieldInfo> FieldsOf(Type type)
        {
            List<FieldInfo> list;
            if (_fields.TryGetValue(type, out list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (!f.IsLiteral)
                    {
                        list.Add(f);
                    }
                }
            }
            _fields[type] = list;
            return list;
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (o != null)
            {
                Object copy;
                return map.TryGetValue(o, out copy) ? copy : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array newArray = (Array)array.Clone();
                if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < newArray.Length; i++)
                    {
                        newArray.SetValue(Remap(array.GetValue(i), map), i);
                    }
                }
                return newArray;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList newList = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    newList.Add(Remap(item, map));
                }
                return newList;
            }
            // Any other reference value is shared with the source, while Unity gives a field of a
            // serializable class its own deep copy in the clone.
            return value;
        }

        /// <summary>A listener on an object inside the cloned hierarchy is pointed at that object's clone.</summary>
        internal static T RemapListener<T>(T listener, Dictionary<Object, Object> map) where T : class
        {
            Delegate d = listener as Delegate;
            Object target = d == null ? null : d.Target as Object;
            Object copy;
            if (target != null && d.GetInvocationList().Length == 1 && map.TryGetValue(target, out copy))
            {
                return (T)(object)Delegate.CreateDelegate(d.GetType(), copy, d.Method);
            }
            return listener;
        }
    }
}
