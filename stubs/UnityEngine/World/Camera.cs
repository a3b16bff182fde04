// Stand-in for UnityEngine.Camera and CameraClearFlags (Unity engine): real perspective/orthographic projection between world, viewport and screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        float mAspect = -1f;
        Rect mRect = new Rect(0f, 0f, 1f, 1f);

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                {
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        static List<Camera> Live()
        {
            List<Camera> list = new List<Camera>();
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            list.Sort((a, b) => a.depth.CompareTo(b.depth));
            return list;
        }

        Vector2 TargetSize
        {
            get
            {
                return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get { return mRect; }
            set
            {
                float x = Mathf.Clamp01(value.x), y = Mathf.Clamp01(value.y);
                mRect = new Rect(x, y, Mathf.Clamp(value.xMax, x, 1f) - x, Mathf.Clamp(value.yMax, y, 1f) - y);
            }
        }

        public Rect pixelRect
        {
            get
            {
                Vector2 s = TargetSize;
                return new Rect(mRect.x * s.x, mRect.y * s.y, mRect.width * s.x, mRect.height * s.y);
            }
            set
            {
                Vector2 s = TargetSize;
                rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get
            {
                if (mAspect > 0f)
                {
                    return mAspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { mAspect = value; }
        }

        /// <summary>
        /// Render does nothing in this stub: no image is drawn and targetTexture is left unchanged,
        /// unlike Unity, which renders the camera's view at once.
        /// </summary>
        public void Render()
        {
        }

        Vector2 HalfExtentAt(float z)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtentAt(orthographic ? 1f : local.z);
            float hx = half.x != 0f ? half.x : float.Epsilon, hy = half.y != 0f ? half.y : float.Epsilon;
            return new Vector3(0.5f + 0.5f * local.x / hx, 0.5f + 0.5f * local.y / hy, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtentAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
