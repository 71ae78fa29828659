// Stand-in for UnityEngine's Transform and RectTransform (the Unity engine cannot run here): a hierarchy
// with positions only; no rotation or scale is applied to children.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Rotation is a plain stored value in this stub, not linked to localEulerAngles or the
        /// parent, whereas Unity's rotation is the world rotation derived from both.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Keeps the world position, as Unity does.
        public void SetParent(Transform newParent)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            for (Transform t = newParent; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            }
            Vector3 world = position;
            Player.ChangeHierarchy(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            position = world;
        }

        // A direct child's name, or a path "a/b" down the hierarchy.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(child => child.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            rotation = old.rotation;
            localEulerAngles = old.localEulerAngles;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        // With anchors together (the plain case) the rect is exactly sizeDelta, centred on the pivot.
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// Just localPosition in this stub; Unity measures anchoredPosition3D from the anchor
        /// reference point, so the two differ when the anchors lie away from the parent's pivot.
        /// </summary>
        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
