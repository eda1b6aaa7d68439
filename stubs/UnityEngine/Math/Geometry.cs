// Stand-in for UnityEngine's Rect, Ray and RaycastHit (Unity engine is not available here).
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    // Filled in by Physics.Raycast / Linecast.
    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }
}
