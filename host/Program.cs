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
        paced = !string.IsNullOrEmpty(server);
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
            case "wait": Wait(int.Parse(p[1])); break;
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

    // With a game server, a wait's frame lets 1/60 s of real time pass, as on a device, while a message
    // is on its way: one the game has sent and not had answered, unless its list of them has not changed
    // for 2 s (one that fails stays on it). So replies arrive within a wait.
    static bool paced;
    static int sent;
    static readonly System.Diagnostics.Stopwatch sentChanged = System.Diagnostics.Stopwatch.StartNew();

    static void Wait(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            if (paced && InFlight()) System.Threading.Thread.Sleep(16);
        }
    }

    const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
    static readonly System.Reflection.FieldInfo netInstance = typeof(NetManager).GetField("sInstance", Hidden),
        netCenter = typeof(NetManager).GetField("mCenter", Hidden), centerSent = typeof(LanraRel.MessageCenter).GetField("mSendData", Hidden);

    static bool InFlight()
    {
        object net = netInstance.GetValue(null);
        object center = net == null ? null : netCenter.GetValue(net);
        var keys = center == null ? null : (System.Collections.ICollection)centerSent.GetValue(center);
        int n = keys == null ? 0 : keys.Count;
        if (n != sent) { sent = n; sentChanged.Restart(); }
        return n > 0 && sentChanged.ElapsedMilliseconds < 2000;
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
        var go = Find(path);
        // The event system clicks a uGUI button; NGUI's camera sends the rest.
        var button = go.GetComponent<UnityEngine.UI.Button>();
        if (button != null && message == "OnClick") button.onClick.Invoke();
        else UICamera.Notify(go, message, value);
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
        if (MapManager.Instance != null) Town(o);
    }

    // The town's planet: the camera's view and the country at the screen's centre, then each country's
    // shown stage (0 locked, then 1-3 as it is upgraded), its decoration and the screen point of its gold pile.
    static void Town(TextWriter o)
    {
        MapManager mm = MapManager.Instance;
        Camera cam = mm.scenseCamera.mCamera;
        RaycastHit hit;
        bool facing = Physics.Raycast(cam.ScreenPointToRay(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f)), out hit);
        o.WriteLine("[town] " + mm.scenseCamera.cameraState + " facing " + (facing ? hit.collider.name : "-"));
        foreach (MapData m in mm.maps)
        {
            Transform gold = m.trans_gold.childCount > 0 ? m.trans_gold.GetChild(0) : null;
            Vector3 g = gold != null ? cam.WorldToScreenPoint(gold.position) : Vector3.zero;
            o.WriteLine("  " + m.obj_ground.name + ": stage " + m.upgradeObj.FindLastIndex(x => x != null && x.activeSelf)
                + (m.obj_item3d != null ? " decoration " + m.obj_item3d.name : "") + (gold != null && gold.gameObject.activeSelf ? " gold " + (int)g.x + " " + (int)g.y : ""));
        }
    }

    // The board while a level runs: its state, moves or seconds left, coins and targets left (and the
    // colour new items leave out, if one is), the
    // screen x of each column, then a line a row: the row's screen y and its cells. A cell is its
    // obstacle (g/G grass, i/I ice, w/W chain, # box, - no cell) and its item's colour (0-5) and
    // type (+ cross, p/q/r package 1-3, * rainbow, c cup, n nut, f butterfly, e battery, t worm
    // target, T worm), or . for no item.
    static void Board(TextWriter o)
    {
        LevelManager lm = LevelManager.Instance;
        if (lm.squaresArray == null || lm.squaresArray.Length == 0 || lm.squaresArray.Any(s => s == null)) return;
        var targets = new[] { lm.target, lm.target2 }.Select((t, i) => t == Target.NONE ? "" : " " + t + " " + (
            t == Target.COLLECT || t == Target.INGREDIENT ? lm.ingrCountTarget[i] : t == Target.BLOCKS ? lm.TargetBlocks
            : t == Target.ICE ? lm.TargetIces : t == Target.HIDDEN ? lm.TargetHiddenObjs : t == Target.GEM ? lm.TargetGems : lm.TargetCars));
        o.WriteLine("[board " + lm.maxCols + "x" + lm.maxRows + "] " + lm.gameStatus + (lm.limitType == LevelManager.LIMIT.MOVES ? " moves " : " seconds ")
            + lm.Limit + " coins " + lm.LevelWinCoins + " targets" + string.Concat(targets) + (lm.ExceptColor >= 0 ? " except " + lm.ExceptColor : ""));
        Func<Square, Vector3> at = sq => Camera.main.WorldToScreenPoint(sq.transform.position);
        o.WriteLine("   x:" + string.Concat(Enumerable.Range(0, lm.maxCols).Select(c => ((int)at(lm.GetSquare(c, 0)).x).ToString().PadLeft(5))));
        const string types = " +pqr*cnfetT";
        for (int r = 0; r < lm.maxRows; r++)
        {
            var cells = Enumerable.Range(0, lm.maxCols).Select(c =>
            {
                Square sq = lm.GetSquare(c, r);
                Item it = sq.item;
                if (sq.IsNone() || (sq.IsHaveDestroybleObstacle() && it == null)) return (sq.IsNone() ? "-" : "#").PadLeft(5);
                string ob = sq.IsHaveDestroybleObstacle() ? "#" : sq.obstacleType == SquareTypes.WIREBLOCK ? "w"
                    : sq.obstacleType == SquareTypes.DOUBLEWIREBLOCK ? "W" : it != null && it.iceLayer > 0 ? (it.iceLayer > 1 ? "I" : "i")
                    : sq.type == SquareTypes.BLOCK ? (sq.block.Count > 1 ? "G" : "g") : "";
                string item = it == null ? "." : it.currentType == ItemsTypes.RAINBOWBOMB ? "*" : it.color + types.Substring((int)it.currentType, 1).Trim();
                return (ob + item).PadLeft(5);
            });
            o.WriteLine(((int)at(lm.GetSquare(0, r)).y).ToString().PadLeft(4) + ":" + string.Concat(cells));
        }
    }
}
