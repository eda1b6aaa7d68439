// Example: the game's components that no code places and no scene holds, each put on an object of its
// own under an NGUI panel, as a scene would hold them. It runs frames, drags the mouse, and prints what
// each moved or set: texture offsets, camera position and rotation, object rotation, particles.
// Run: dotnet run --project examples/Components
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// The panel that every later Put parents its object under; it is still null while UIRoot
    /// itself is put, so UIRoot stays at the top.
    /// </summary>
    static Transform ui;

    // An object as a scene holds it: its components, blank serialized fields filled, the scene's
    // values set, then woken (Awake, OnEnable; Start on the next frame).
    static T Put<T>(string name, Action<T> set = null, params Type[] with) where T : Component
    {
        var go = new GameObject(name);
        // Kept inactive while components are added and filled, so the object wakes once, at
        // SetActive(true) below, with every field already set.
        go.SetActive(false);
        if (ui != null) go.transform.parent = ui;
        // Companions are added before T, so a T that needs one, such as the Camera for the orbit
        // or the MeshRenderer for the water, finds it.
        foreach (var t in with) go.AddComponent(t);
        var c = go.AddComponent<T>();
        // Blank fields are filled before set runs, so set can reach into a filled field such as
        // mAudioPrefab or SpriteTemplate, and the filling does not overwrite set's values.
        Engine.ApplySerializedDefaults(go);
        set?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Adding 0f turns a negative zero into plain zero so it prints 0, not -0. Invariant culture
    /// keeps the dot, and at most two decimals show: (1.5, -0, 2.333) prints "(1.5, 0, 2.33)".
    /// </summary>
    static string Show(Vector3 v) => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x + 0f, v.y + 0f, v.z + 0f);

    static void Main()
    {
        Input.SetMousePosition(new Vector3(400, 900, 0));   // where the drag will start, so the mouse does not jump there
        Engine.Frame();
        // Put while ui is null, so UIRoot has no parent; its transform then becomes the parent of
        // everything put after it.
        ui = Put<UIPanel>("UIRoot").transform;
        var audio = Put<AudioManager>("AudioManager", a =>
        {
            a.mAudioPrefab.AddComponent<AudioSource>();
            a.mAudioPrefab.AddComponent<GameAudioSingle>();
        }, typeof(AudioSource));

        // Each map is given a different speed so that each offset in the report can be told apart.
        var water = Put<Animate360>("water", a =>
        {
            a.texture1Speed = new Vector2(1, 0); a.texture2Speed = new Vector2(0, 2); a.bumpMap1Speed = new Vector2(0.5f, 0.5f);
            a.bumpMap2Speed = new Vector2(-1, 0); a.distortSpeed = new Vector2(0, -3);
        }, typeof(MeshRenderer));
        var planet = new GameObject("planet").transform;
        var orbit = Put<MouseOrbitImproved>("orbitCamera", o => o.target = planet, typeof(Camera));
        var spin = Put<SpinWithMouse>("spinner", s => s.target = null);
        var particles = Put<UI2DParticleSystem>("sparks", p =>
        {
            p.Loop = false; p.Duration = 1.5f; p.Emitter_Rate = 10; p.Emitter_Angle = 90;
            p.Particle_Life_Start_Const = 0.8f; p.Particle_Size_Start_Const = 1; p.Particle_Velocity_Start_Const = 100;
            p.SpriteTemplate.atlas = p.Atlas;
            p.SpriteTemplate.spriteName = "star";
        });
        // Report tests autoDestroy == null, which Unity's equality makes true once the object has
        // been destroyed.
        var autoDestroy = Put<AutoDestroy>("smoke", a => a.time = 0.5f);
        // The Receiver companion takes the "Done" completeEvent that the tween sends to its own
        // object.
        var door = Put<ITweenRotation>("door", r => { r.time = 0.5f; r.targetScale = new Vector3(0, 90, 0); r.completeEvent = "Done"; }, typeof(Receiver));
        var dial = Put<ITweenValue>("dial", r => { r.time = 0.5f; r.completeEvent = "Done"; }, typeof(Receiver));
        var canvas = Put<CanvasAdjust>("canvas", null, typeof(Canvas));
        // The SpriteRenderer exists here because companions are added before set runs.
        var sortChanger = Put<RenderSortChanger>("sortChanger", r => { r.target = r.GetComponent<SpriteRenderer>(); r.targetSort = 5; }, typeof(SpriteRenderer));
        // A particle system comes with its renderer in Unity.
        var sorting = Put<ParticleSorting>("particleSorting", p => p.sortingOrder = 7, typeof(ParticleSystem), typeof(MeshRenderer));
        var orderAdjust = Put<RenderOrderAdjust>("orderAdjust", r => r.mine = r.GetComponent<SpriteRenderer>(), typeof(SpriteRenderer));
        var shader = Put<ShaderTest>("shaderTest", s => s.mMat = new Material(Shader.Find("Unlit/Transparent")));
        Put<UISpineElement>("spineElement");
        Put<UITargetReach>("targetReach");
        // Put last before the first frame, so the Debug.Log after that frame can reach outLog.txt.
        var log = Put<OutLog>("outLog");
        // This frame runs Start for every object put above.
        Engine.Frame();
        Debug.Log("a line from the example");

        Console.WriteLine("Set once, on waking:");
        Console.WriteLine("  CanvasAdjust: canvas scale factor " + canvas.mcanvas.scaleFactor + " (screen width " + Screen.width + " / 1920)");
        Console.WriteLine("  RenderSortChanger: sorting layer " + sortChanger.target.sortingLayerName + ", order " + sortChanger.target.sortingOrder);
        Console.WriteLine("  ParticleSorting: particle renderer layer " + sorting.GetComponent<Renderer>().sortingLayerName + ", order " + sorting.GetComponent<Renderer>().sortingOrder);
        Console.WriteLine("  RenderOrderAdjust: sprite order " + orderAdjust.mine.sortingOrder);
        Console.WriteLine("  ShaderTest: shader name \"" + shader.shaderName + "\" (its OnGUI draws it; nothing is drawn here)");
        Console.WriteLine("  UISpineElement: empty, does nothing");
        // Only non-empty names are joined, so GameAudioSingle objects with no sound name drop out.
        Console.WriteLine("  UITargetReach: sound played on enable: " + string.Join(", ", audio.GetComponentsInChildren<GameAudioSingle>().Select(s => s.mAudioName).Where(n => !string.IsNullOrEmpty(n))));

        Engine.Run(60);
        Report("after 1 s, mouse still");
        Input.SetMouseButton(0, true);
        // Each frame moves the pressed mouse 10 px in x and y: i=1 gives (410, 910) and i=20 gives
        // (600, 1100).
        for (int i = 1; i <= 20; i++) { Input.SetMousePosition(new Vector3(400 + 10 * i, 900 + 10 * i, 0)); Engine.Frame(); }
        Input.SetMouseButton(0, false);
        // One frame with the button up, so the components see the release before the report.
        Engine.Frame();
        Report("after a drag from (400, 900) to (600, 1100) over 20 frames");
        Engine.Run(120);
        Report("2 s later, mouse still");

        string file = Path.Combine(Application.persistentDataPath, "outLog.txt");
        var lines = File.ReadAllLines(file);
        // Counts the file's lines that contain the Debug.Log text written earlier.
        Console.WriteLine("OutLog: " + file + " holds " + lines.Length + " line(s); the example's Debug.Log line: " + lines.Count(l => l.Contains("from the example")));

        void Report(string when)
        {
            Console.WriteLine("At " + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s, " + when + ":");
            var m = water.GetComponent<Renderer>().material;
            // Each Vector2 offset becomes a Vector3 with z 0, and the Replace drops that z: (1, 0)
            // shows as "(1, 0, 0)", then as "(1, 0)".
            Console.WriteLine("  Animate360 offsets: " + string.Join(" ", new[] { "_Texture1", "_Texture2", "_BumpMap1", "_BumpMap2", "_DistortionMap" }
                .Select(n => n + Show(m.GetTextureOffset(n)).Replace(", 0)", ")"))));
            Console.WriteLine("  MouseOrbitImproved camera: position " + Show(orbit.transform.position) + ", rotation " + Show(orbit.transform.eulerAngles));
            Console.WriteLine("  SpinWithMouse object: rotation " + Show(spin.transform.localEulerAngles));
            // Counts the particle components on the system's object and its children, and takes
            // the highest local y among them.
            var alive = particles.GetComponentsInChildren<UI2DParticle>();
            Console.WriteLine("  UI2DParticleSystem: " + (particles.IsPlaying ? "emitting" : "stopped") + ", " + alive.Length + " particles alive"
                + (alive.Length > 0 ? ", the highest at y " + alive.Max(p => p.transform.localPosition.y).ToString("0") : ""));
            // A destroyed object reads as null; otherwise activeSelf tells whether it is shown or
            // hidden.
            Console.WriteLine("  AutoDestroy object: " + (autoDestroy == null ? "destroyed" : autoDestroy.gameObject.activeSelf ? "shown" : "hidden"));
            Console.WriteLine("  ITweenRotation: rotation " + Show(door.transform.eulerAngles) + ", completeEvent " + door.GetComponent<Receiver>().got);
            Console.WriteLine("  ITweenValue: completeEvent " + dial.GetComponent<Receiver>().got + " (ValueTo needs from, to and onupdate, which it does not pass)");
        }
    }
}

// Takes the completeEvent the tween components send to their own object.
class Receiver : MonoBehaviour
{
    /// <summary>
    /// Keeps its default text until Done is called.
    /// </summary>
    public string got = "not received";
    /// <summary>
    /// Called by name through the tween's completeEvent; records the time the event arrived.
    /// </summary>
    void Done() { got = "received at " + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s"; }
}
