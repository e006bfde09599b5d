// Stand-in for UnityEngine's Transform (the engine is not on this machine): the parent/child hierarchy and the
// local and world position, rotation and scale, computed through the parents as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent/child list and a local position, rotation and scale, and works out world
    /// values by walking up the parents; nothing is drawn.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParentKeepWorld(value); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list, where Unity
        /// throws UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        // A path of child names separated by '/', searched among children whether active or not.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_Children)
                {
                    if (child.m_GameObject.m_Name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Normalized(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set
            {
                Quaternion q = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
                m_LocalRotation = Normalized(q);
            }
        }

        /// <summary>
        /// Read-only in this stub, while Unity's eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        /// <summary>
        /// Read-only in this stub, while Unity's up can also be set.
        /// </summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        /// <summary>
        /// Internal in this stub, while Unity's lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform p = m_Parent; (object)p != null; p = p.m_Parent)
                {
                    s = new Vector3(s.x * p.m_LocalScale.x, s.y * p.m_LocalScale.y, s.z * p.m_LocalScale.z);
                }
                return s;
            }
        }

        /// <summary>
        /// Private in this stub, while Unity's TransformPoint and InverseTransformPoint are public.
        /// </summary>
        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            Vector3 local = m_LocalPosition + m_LocalRotation * scaled;
            return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-10f) return;
            rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        // The parent setter keeps the world position, rotation and scale, as the engine's does.
        void SetParentKeepWorld(Transform newParent)
        {
            if ((object)newParent == (object)m_Parent) return;
            for (Transform p = newParent; (object)p != null; p = p.m_Parent)
            {
                if ((object)p == (object)this) return;
            }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if ((object)newParent != null) newParent.m_Children.Add(this);
            position = worldPos;
            rotation = worldRot;
            Vector3 ps = (object)newParent == null ? new Vector3(1f, 1f, 1f) : newParent.lossyScale;
            m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            EngineHost.OnParentChanged(m_GameObject, wasActive);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        static Quaternion Normalized(Quaternion a)
        {
            float n = (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z + a.w * a.w);
            if (n < 1e-12f) return Quaternion.identity;
            Quaternion q = new Quaternion();
            q.x = a.x / n;
            q.y = a.y / n;
            q.z = a.z / n;
            q.w = a.w / n;
            return q;
        }
    }
}
