// Stand-in for UnityEngine's LightmapData and LightmapSettings (Unity engine is not available here):
// the scene's lightmap list is kept; setting null leaves it empty, as in Unity.
namespace UnityEngine
{
    public class LightmapData
    {
        public Texture2D lightmapLight;
        public Texture2D lightmapDir;
    }

    public static class LightmapSettings
    {
        static LightmapData[] maps = new LightmapData[0];

        public static LightmapData[] lightmaps { get => (LightmapData[])maps.Clone(); set => maps = value ?? new LightmapData[0]; }
    }
}
