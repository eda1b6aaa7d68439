// The start: does the Unity player's part. It builds the first scene, registers the builders of the
// scenes the game loads, runs frames, and plays the game on the commands read from standard input,
// one a line. Settings: GAME_DATA (save folder, read by the engine stand-in), GAME_SEED, GAME_SERVER.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GameHost
{
    public static void Start()
    {
        string seed = Environment.GetEnvironmentVariable("GAME_SEED");
        if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.seed = int.Parse(seed);
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (!string.IsNullOrEmpty(server)) StateManager.RemoteAddress = server;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        Engine.Frame();
    }

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Execute(line, Console.Out); }
            catch (Exception e) { Console.Error.WriteLine("error: " + line + ": " + e.Message); }
        }
        if (!Engine.QuitRequested) Application.Quit();
    }

    public static void Execute(string line, TextWriter output)
    {
        string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return;
        switch (p[0])
        {
            case "wait": Engine.Run(int.Parse(p[1])); break;
            case "click": Touch(p[1], "OnClick", null); break;
            case "press": Touch(p[1], "OnPress", true); break;
            case "release": Touch(p[1], "OnPress", false); break;
            case "type":
                string[] q = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                Find(p[1]).GetComponentInChildren<UIInput>(true).value = q.Length > 2 ? q[2] : "";
                Engine.Frame();
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                Engine.Run(2);
                break;
            case "tap": Mouse(new[] { Point(p, 1) }); break;
            case "drag":
                Vector3 a = Point(p, 1), b = Point(p, 3);
                Mouse(Enumerable.Range(0, 11).Select(i => a + (b - a) * (i / 10f)).ToArray());
                break;
            case "pause": Engine.Pause(true); Engine.Frame(); break;
            case "resume": Engine.Pause(false); Engine.Frame(); break;
            case "screen": Screen(output); break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command");
        }
    }

    // The active object so named (the latest made first, so the top panel's), or the one at the end of
    // a path a/b/c through its parents.
    static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        foreach (GameObject go in Engine.AllObjects.Reverse())
        {
            if (!go.activeInHierarchy) continue;
            Transform t = go.transform;
            int i = names.Length - 1;
            while (i >= 0 && t != null && t.name == names[i]) { t = t.parent; i--; }
            if (i < 0) return go;
        }
        throw new ArgumentException("no active object " + path);
    }

    static void Touch(string path, string message, object value)
    {
        UICamera.Notify(Find(path), message, value);
        Engine.Frame();
    }

    static Vector3 Point(string[] p, int i)
    {
        return new Vector3(float.Parse(p[i], System.Globalization.CultureInfo.InvariantCulture), float.Parse(p[i + 1], System.Globalization.CultureInfo.InvariantCulture), 0f);
    }

    // The mouse goes down at the first point, moves through the others a frame each, and comes up.
    static void Mouse(Vector3[] points)
    {
        Input.SetMousePosition(points[0]);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        foreach (var pt in points.Skip(1)) { Input.SetMousePosition(pt); Engine.Frame(); }
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    // What the player sees: the loading screen, each open panel with its labels' text and its buttons,
    // and while a level runs, the board.
    static void Screen(TextWriter o)
    {
        if (UILoading.IsInitialized())
            o.WriteLine("[loading] " + string.Join(" ", UILoading.GetSingleton().GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).Where(t => t != "")));
        foreach (GameObject go in Engine.AllObjects)
        {
            UIPanelBase panel = go.GetComponent<UIPanelBase>();
            if (panel == null || !go.activeInHierarchy) continue;
            o.WriteLine("[" + panel.GetUIName() + "]");
            foreach (UILabel l in go.GetComponentsInChildren<UILabel>())
                if (l.text != "") o.WriteLine("  " + l.name + ": " + l.text.Replace("\n", "\\n"));
            o.WriteLine("  buttons: " + string.Join(" ", go.GetComponentsInChildren<UIButton>().Select(b => b.name)));
        }
        if (LevelManager.Instance != null) Board(o);
    }

    // The board while a level runs: rows of item colours with the screen point of each column and row.
    // Hook for the level issue; nothing is printed yet.
    static void Board(TextWriter o)
    {
    }
}
