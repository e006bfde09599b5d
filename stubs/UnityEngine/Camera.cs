// Stand-in for UnityEngine's Camera (the engine is not on this machine): keeps its settings and computes the
// world/viewport/screen conversions from its transform, projection and the Screen size. Camera.main is the
// enabled camera on an active GameObject tagged "MainCamera".
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        private float m_Aspect;
        private bool m_AspectSet;

        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public float aspect
        {
            get
            {
                if (m_AspectSet) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; m_AspectSet = true; }
        }

        public void ResetAspect()
        {
            m_AspectSet = false;
        }

        /// <summary>
        /// The empty body ignores both buffers, so nothing is redirected, whereas Unity makes the
        /// camera render into them.
        /// </summary>
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
        }

        // Half the view's height and width at distance 1.
        private void HalfExtents(out float halfHeight, out float halfWidth)
        {
            halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight, halfWidth;
            HalfExtents(out halfHeight, out halfWidth);
            float scale = local.z;
            if (scale == 0f) scale = 1E-07f;
            return new Vector3(0.5f + local.x / (scale * halfWidth) * 0.5f, 0.5f + local.y / (scale * halfHeight) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float halfHeight, halfWidth;
            HalfExtents(out halfHeight, out halfWidth);
            float scale = position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth * scale, (position.y - 0.5f) * 2f * halfHeight * scale, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 v = new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
            return ViewportToWorldPoint(v);
        }
    }
}
