// Stand-in for Unity's Transform: local position/rotation/scale in a parent tree, and the world values derived from it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal List<Transform> children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() {
        }

        public Vector3 position {
            get { return m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return m_Parent is null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Get only; Unity's localEulerAngles can also be set.
        /// </summary>
        public Vector3 localEulerAngles {
            get { return localRotation.eulerAngles; }
        }

        public Vector3 lossyScale {
            get { return m_Parent is null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root {
            get { return m_Parent is null ? this : m_Parent.root; }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// Unity also has a one-argument SetParent; here the flag must be given. Nothing stops a
        /// transform becoming its own ancestor, which Unity refuses.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!(m_Parent is null)) m_Parent.children.Remove(this);
            m_Parent = p;
            if (!(p is null)) p.children.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                if (!(p is null)) {
                    Vector3 ps = p.lossyScale;
                    localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                } else {
                    localScale = ws;
                }
            }
            Engine.RefreshActivation(go);
        }

        // A direct child by name; "a/b" walks down the path.
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform c in t.children) {
                    if (c.go.name == part) { next = c; break; }
                }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index) {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public IEnumerator GetEnumerator() {
            return children.ToArray().GetEnumerator();
        }

        public void Rotate(Vector3 eulers) {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_Parent is null ? q : m_Parent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 q = m_Parent is null ? p : m_Parent.InverseTransformPoint(p);
            q = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(localScale.x != 0 ? q.x / localScale.x : q.x, localScale.y != 0 ? q.y / localScale.y : q.y, localScale.z != 0 ? q.z / localScale.z : q.z);
        }
    }

    public class UnityException : System.Exception {
        public UnityException(string message) : base(message) {
        }
    }
}
