// Stand-in for UnityEngine's Renderer, SpriteRenderer, MeshRenderer, LineRenderer and SortingLayer
// (Unity engine is not available here): nothing is drawn; each renderer keeps its state.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct SortingLayer
    {
        public int id;
        public string name;

        /// <summary>
        /// The layers are fixed to Default (id 0) and Top (id 1) in this stub, while Unity reads
        /// them from the project's sorting-layer settings.
        /// </summary>
        public static SortingLayer[] layers => new[] { new SortingLayer { id = 0, name = "Default" }, new SortingLayer { id = 1, name = "Top" } };

        public static string IDToName(int id) { foreach (var l in layers) if (l.id == id) return l.name; return ""; }
        public static int NameToID(string name) { foreach (var l in layers) if (l.name == name) return l.id; return 0; }
    }

    public class Renderer : Component
    {
        // Materials made for this renderer by reading `material(s)` (Unity gives each renderer its own copy).
        static readonly ConditionalWeakTable<Renderer, Material[]> own = new ConditionalWeakTable<Renderer, Material[]>();
        Material[] shared;

        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }

        public Material[] sharedMaterials { get => shared ??= new[] { new Material() }; set => shared = value; }
        public Material sharedMaterial { get => sharedMaterials.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }

        public Material[] materials
        {
            get
            {
                if (!own.TryGetValue(this, out Material[] m) || m != shared)
                {
                    shared = Array.ConvertAll(sharedMaterials, x => x == null ? null : new Material(x));
                    own.AddOrUpdate(this, shared);
                }
                return shared;
            }
            set { shared = value; own.AddOrUpdate(this, value); }
        }
        public Material material { get => materials.Length > 0 ? shared[0] : null; set => materials = new[] { value }; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 p) { if (index >= 0 && index < points.Length) points[index] = p; }
        public Vector3 GetPosition(int index) => points[index];
    }
}
