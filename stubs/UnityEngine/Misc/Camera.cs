// Stand-in for UnityEngine's Camera and RenderingPath (Unity engine is not available here): nothing is
// drawn; the camera keeps its settings and converts between world and screen points
// (Screen.width x Screen.height pixels, screen centre = camera position).
using System;

namespace UnityEngine
{
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

        // The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.AllObjects)
                {
                    if (!go || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (!c || !c.enabled) continue;
                    if (go.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // World units per screen pixel at distance d in front of the camera.
        float UnitsPerPixel(float d) =>
            orthographic ? 2f * orthographicSize / Screen.height
                         : 2f * d * (float)Math.Tan(fieldOfView * Math.PI / 360.0) / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float u = UnitsPerPixel(l.z);
            if (u == 0) u = 1E-06f;
            return new Vector3(Screen.width / 2f + l.x / u, Screen.height / 2f + l.y / u, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float u = UnitsPerPixel(p.z);
            Vector3 l = new Vector3((p.x - Screen.width / 2f) * u, (p.y - Screen.height / 2f) * u, p.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic)
                return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward);
            Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
