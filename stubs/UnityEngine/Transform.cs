// Stand-in for Unity's Transform and RectTransform (hierarchy, local/world pose, path Find, UI rect maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }
        internal void Take(Transform o)
        {
            lp = o.lp; lr = o.lr; ls = o.ls; m_parent = o.m_parent; m_children = o.m_children;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(o)] = this;
            foreach (var c in m_children) c.m_parent = this;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => m_parent == null ? lp : m_parent.TransformPoint(lp);
            set => lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? lr : m_parent.rotation * lr;
            set => lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        /// <summary>
        /// Multiplies parent scales component by component and ignores rotation. Unity reads this
        /// value from the world matrix, so the two differ under rotated parents that have
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var l = lp + lr * Vector3.Scale(ls, p);
            return m_parent == null ? l : m_parent.TransformPoint(l);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(lr) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - lp);
            return new Vector3(l.x / ls.x, l.y / ls.y, l.z / ls.z);
        }

        public Transform parent => m_parent;
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        /// <summary>
        /// Iterates a copy of the children taken when the loop starts, so reparenting inside a
        /// foreach does not change that loop. Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = m_go.activeInHierarchy;
            var scene = root.m_go.sceneData;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else m_go.sceneData = scene;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var s = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ws.x / s.x, ws.y / s.y, ws.z / s.z);
            }
            Player.ActiveChanged(m_go, was);
        }
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var s in n.Split('/'))
                if ((t = t.m_children.Find(c => c.m_go.name == s)) == null) return null;
            return t;
        }
        public Transform FindChild(string n) => Find(n);
    }

    // Anchors and pivot stay at the centre (nothing sets them): the rect is centred on the pivot, anchoredPosition is localPosition.
    public partial class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
