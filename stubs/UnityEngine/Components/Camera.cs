// Stand-in for Unity 4.6's Camera: Camera.main, perspective projection maths, view frustum test, targetTexture.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Components<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Always spans the whole target texture or screen; Unity's pixelRect is further narrowed
        /// by the camera's normalized viewport rect, which this stub does not have.
        /// </summary>
        public Rect pixelRect { get { return targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(0, 0, Screen.width, Screen.height); } }
        public float aspect { get { Rect r = pixelRect; return r.width / r.height; } }
        float TanY { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        /// <summary>
        /// Always uses perspective maths; Unity's camera switches to an orthographic projection
        /// when orthographic is set, which this stub has no property for.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformDirection(position - transform.position);
            float ty = TanY, tx = ty * aspect;
            return new Vector3(0.5f + 0.5f * p.x / (p.z * tx), 0.5f + 0.5f * p.y / (p.z * ty), p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float ty = TanY, tx = ty * aspect, z = position.z;
            return transform.position + transform.TransformDirection(new Vector3((position.x * 2f - 1f) * z * tx, (position.y * 2f - 1f) * z * ty, z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(p, (p - transform.position).normalized);
        }

        internal bool Sees(Vector3 min, Vector3 max)
        {
            float ty = TanY, tx = ty * aspect;
            int[] outside = new int[6];
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                Vector3 p = transform.InverseTransformDirection(c - transform.position);
                if (p.z < nearClipPlane) outside[0]++;
                if (p.z > farClipPlane) outside[1]++;
                if (p.x > p.z * tx) outside[2]++;
                if (p.x < -p.z * tx) outside[3]++;
                if (p.y > p.z * ty) outside[4]++;
                if (p.y < -p.z * ty) outside[5]++;
            }
            return Array.IndexOf(outside, 8) < 0;
        }
    }
}
