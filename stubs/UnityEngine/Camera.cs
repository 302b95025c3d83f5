// A stand-in for the Unity engine, written for this project: cameras. Projection is real (perspective
// or orthographic, Unity's conventions: the camera looks down its +z, screen pixels from the bottom
// left of its pixel rect); rendering is inert.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public sealed class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        float m_NearClipPlane = 0.3f;
        float m_FarClipPlane = 1000f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        RenderTexture m_TargetTexture;

        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        /// <summary>
        /// The viewport: the part of the screen (or target texture) drawn to, from 0 to 1.
        /// </summary>
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        /// <summary>
        /// When set, the camera's pixels are the texture's instead of the screen's.
        /// </summary>
        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>
        /// The viewport in pixels of the screen, or of the target texture.
        /// </summary>
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                float x0 = Clamp01(m_Rect.x);
                float y0 = Clamp01(m_Rect.y);
                float x1 = Clamp01(m_Rect.x + m_Rect.width);
                float y1 = Clamp01(m_Rect.y + m_Rect.height);
                return new Rect(x0 * w, y0 * h, Mathf.Max(0f, x1 - x0) * w, Mathf.Max(0f, y1 - y0) * h);
            }
        }

        /// <summary>
        /// Width over height of the pixel rect.
        /// </summary>
        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        #region projection
        float HalfFovTangent()
        {
            return (float)Math.Tan(m_FieldOfView * 0.5 * Math.PI / 180.0);
        }

        static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        /// <summary>
        /// x and y from 0 to 1 across the viewport; z the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight, halfWidth;
            if (m_Orthographic)
            {
                halfHeight = m_OrthographicSize;
                halfWidth = halfHeight * aspect;
            }
            else
            {
                halfHeight = local.z * HalfFovTangent();
                halfWidth = halfHeight * aspect;
            }
            return new Vector3(
                (local.x / halfWidth + 1f) * 0.5f,
                (local.y / halfHeight + 1f) * 0.5f,
                local.z);
        }

        /// <summary>
        /// x and y in pixels from the bottom left of the screen (or target); z the distance in
        /// front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        /// <summary>
        /// The world point at viewport x, y and z world units in front of the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float halfHeight = m_Orthographic
                ? m_OrthographicSize
                : z * HalfFovTangent();
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(
                (position.x * 2f - 1f) * halfWidth,
                (position.y * 2f - 1f) * halfHeight,
                z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(
                r.width != 0f ? (position.x - r.x) / r.width : 0f,
                r.height != 0f ? (position.y - r.y) / r.height : 0f,
                position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        /// <summary>
        /// The ray from the near plane through a viewport point: from the camera's position outwards
        /// in perspective, along the camera's forward when orthographic.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic
                ? transform.rotation * Vector3.forward
                : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
        #endregion

        /// <summary>
        /// Inert: nothing is drawn.
        /// </summary>
        public void Render()
        {
        }
    }
}
