// Stand-in for Unity's Transform: translation and scale only, world = parent world + parent
// scale * local; the rotation is kept but not applied.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's parent link and child list in step. Find checks only direct children for
    /// an exact name, unlike Unity, where a name containing slashes is followed as a path through
    /// descendants.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Vector3.Divide(value - parent.position, parent.lossyScale);
        }

        /// <summary>Setting it keeps the world position and scale.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position, scale = lossyScale;
                SetParentLocal(value);
                position = world;
                localScale = parent == null ? scale : Vector3.Divide(scale, parent.lossyScale);
                UnityHost.Refresh(gameObject);
            }
        }

        internal void SetParentLocal(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }
}
