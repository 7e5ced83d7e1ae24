// Stand-in for the Unity engine (UnityEngine): Transform. Local pose stored, world pose computed
// through the parents; no scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only a local position and rotation per node and derives each world value by walking up
    /// parentT, so TransformPoint and InverseTransformVector ignore scale, unlike Unity, which also
    /// applies the scale of the node and its parents. Reparenting moves the node between its
    /// parent's child list and the runtime's root list before the world pose is put back.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 position
        {
            get { return parentT == null ? _localPosition : parentT.TransformPoint(_localPosition); }
            set { _localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? _localRotation : parentT.rotation * _localRotation; }
            set { _localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        /// <summary>Setting it keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentT; }
            set { SetParentInternal(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * point;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            return Quaternion.Inverse(rotation) * (point - position);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        /// <summary>No scale here, so the same as InverseTransformDirection.</summary>
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            return InverseTransformDirection(vector);
        }

        /// <summary>Axis in local space (Space.Self).</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        internal void SetParentInternal(Transform newParent, bool keepWorldPose)
        {
            if (ReferenceEquals(newParent, parentT))
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this))
                {
                    throw new InvalidOperationException("Cannot parent '" + name + "' under itself or one of its children.");
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            SceneData oldScene = gameObject.Root.scene;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            else
            {
                Runtime.RemoveRoot(gameObject);
            }
            parentT = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.scene = null;
            }
            else
            {
                // A new root keeps the scene it was in (a prefab's part stays outside every scene).
                Runtime.AddRoot(gameObject, oldScene);
            }
            if (keepWorldPose)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Runtime.SyncTree(gameObject);
        }
    }
}
