// Stand-in for UnityEngine's immediate-mode GUI and GUILayout (Unity engine is not available here):
// OnGUI is never called and nothing is drawn; the calls give back their input unchanged.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;

        public static string TextField(Rect position, string text) => text;
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) => false;
    }
}
