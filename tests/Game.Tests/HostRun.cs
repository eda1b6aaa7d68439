using System;
using System.Diagnostics;
using System.IO;

// Runs the start program (host/) on a command script, as a player would, and returns what it printed.
public static class HostRun
{
    public static string Root
    {
        get
        {
            var d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Game.csproj"))) d = d.Parent;
            return d.FullName;
        }
    }

    public static string NewSave()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string script, string save = null, string server = null, string device = null, string seed = "7")
    {
        var dll = Path.Combine(Root, "host", "bin", "Debug", "net10.0", "Host.dll");
        var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = Root,
        };
        psi.Environment["GAME_DATA"] = save ?? NewSave();
        psi.Environment["GAME_SEED"] = seed;
        if (server != null) psi.Environment["GAME_SERVER"] = server;
        if (device != null) psi.Environment["GAME_DEVICE_ID"] = device;
        using (var p = Process.Start(psi))
        {
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(script.Replace("\r", ""));
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException(script); }
            LastErrors = err.Result;
            return output.Result;
        }
    }

    public static string LastErrors;

    // The start run in this process (the host's GameHost, loaded from its build), for what only code
    // sees or does here (the game's clock, a paid purchase, a board set up, each move chosen on the
    // board the last printed), with Run's seed, in a new save folder or the one given: `run` runs
    // script lines and returns what they printed.
    public static void InProcess(Action<Func<string, string>> test, string server = null, string save = null)
    {
        var host = System.Reflection.Assembly.LoadFrom(Path.Combine(Root, "host", "bin", "Debug", "net10.0", "Host.dll")).GetType("GameHost");
        Environment.SetEnvironmentVariable("GAME_DATA", save ?? NewSave());
        Environment.SetEnvironmentVariable("GAME_SERVER", server);
        Environment.SetEnvironmentVariable("GAME_SEED", "7");
        try
        {
            UnityEngine.Engine.Reset();
            StateTown.SetStateCreated(false); // kept statically from a start before in this process
            host.GetMethod("Start").Invoke(null, null);
            test(script =>
            {
                var o = new StringWriter();
                foreach (var line in script.Split('\n'))
                    host.GetMethod("Execute").Invoke(null, new object[] { line, o });
                return o.ToString();
            });
        }
        finally
        {
            host.GetMethod("Execute").Invoke(null, new object[] { "quit", TextWriter.Null });
            UnityEngine.Engine.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA", null);
            Environment.SetEnvironmentVariable("GAME_SERVER", null);
            Environment.SetEnvironmentVariable("GAME_SEED", null);
        }
    }

    // One of the game's binary save strings (Data.Player, Data.Cottage, ...) read, changed and written back.
    public static string Edit<T>(object saved, Action<T> change)
    {
        var s = BinarySerializeFactory.GetSerilizer();
        T value = s.Deserialize<T>(saved.ToString());
        change(value);
        string hex = null;
        s.Serialize(value, ref hex);
        return hex;
    }
}
