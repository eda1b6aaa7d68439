/*
 * Runs the game through HostRun with scripted commands (waits counted in frames, clicks, keys and
 * screen dumps) and checks the printed panels of the opening flow. The flow covers the language
 * choice, the story, the entry panel, loading into town, music, saved options and the quit prompt.
 * Runs that share a directory from HostRun.NewSave see what an earlier run stored, and runs
 * without one start from a new save. InProcess runs let a test read live game objects, such as
 * AudioManager, between scripted steps.
 */
using System.IO;
using Xunit;

// The first screens and the way into town, each run from the start through the host program.
public class StartTests
{
    /// <summary>
    /// ToEntry picks English on the language panel and waits past the story; ToTown then presses
    /// Enter and waits out the loading.
    /// </summary>
    const string ToEntry = "wait 300\nclick btn_en\nwait 300\n";
    const string ToTown = ToEntry + "click btn_enter\nwait 600\n";

    /// <summary>
    /// Returns the output from the last [panel] heading onward, and fails with the whole output and
    /// HostRun.LastErrors when that panel never appeared.
    /// </summary>
    static string After(string output, string panel)
    {
        int i = output.LastIndexOf("[" + panel + "]");
        Assert.True(i >= 0, panel + " not shown in:\n" + output + HostRun.LastErrors);
        return output.Substring(i);
    }

    [Fact]
    public void FirstStartShowsLanguageThenStoryThenEntry()
    {
        var save = HostRun.NewSave();
        // Screens are taken on the language panel, 2 frames after choosing English, and 300 frames
        // later.
        var o = HostRun.Run("wait 300\nscreen\nclick btn_en\nwait 2\nscreen\nwait 300\nscreen\n", save);
        Assert.Contains("[UILanguage]", o);
        Assert.Contains("[UILogo]", o);
        Assert.Contains("btn_enter", After(o, "UIEntry"));
        // A second run on the same save skips the language panel and opens on the entry panel.
        var again = HostRun.Run("wait 300\nscreen\n", save);
        Assert.DoesNotContain("[UILanguage]", again);
        Assert.Contains("[UIEntry]", again);
    }

    [Fact]
    public void TheStoryHoldsWhileItsLinesAreTypedOrEndsThroughTheMaskWhenSkipped()
    {
        // Screens are taken at 75, 150 and 300 frames after choosing English; the first two show
        // the story and the last shows the entry panel, so splitting on [UILogo] gives three
        // parts.
        var o = HostRun.Run("wait 300\nclick btn_en\nwait 75\nscreen\nwait 75\nscreen\nwait 150\nscreen\n");
        var held = o.Split("[UILogo]");
        Assert.Equal(3, held.Length); // still up at 150 frames, where the 1.5 s story would have ended unheld
        Assert.Contains("lb_npc: Welcome to the town!", held[1]);
        Assert.Contains("lb_npc: Match three", held[2]); // the second line, being typed
        Assert.Contains("[UIEntry]", held[2]);
        // The design: lines in LastErrors record how the story ended: StoryFinish when it is typed
        // through, StorySkip when it is skipped.
        Assert.Contains("design:StoryFinish", HostRun.LastErrors);
        Assert.DoesNotContain("design:StorySkip", HostRun.LastErrors);
        // A tap while the first line is typed does not move the story on.
        var tapped = HostRun.Run("wait 300\nclick btn_en\nwait 10\nclick btn_block\nwait 45\nscreen\n");
        Assert.Contains("lb_npc: Welcome to the", After(tapped, "UILogo"));

        // The skip is pressed 20 frames in, and the entry panel is up by the last screen, after
        // the story panel.
        var skip = HostRun.Run("wait 300\nclick btn_en\nwait 20\nclick btn_skip\nwait 2\nscreen\nwait 60\nscreen\n");
        Assert.Contains("[UIEntry]", After(skip, "UILogo"));
        Assert.Contains("design:StorySkip", HostRun.LastErrors);
        Assert.DoesNotContain("design:StoryFinish", HostRun.LastErrors);
    }

    [Fact]
    public void EnterGoesThroughLoadingToTownWithThePlayersValues()
    {
        // The screen 2 frames after Enter catches the loading panel; the screen 600 frames later
        // must show town with no loading panel left.
        var o = HostRun.Run(ToEntry + "click btn_enter\nwait 2\nscreen\nwait 600\nscreen\n");
        Assert.Contains("[loading]", o);
        var main = After(o, "UIMain");
        Assert.DoesNotContain("[loading]", main);
        // Power 5, 0 gems and level 1 are checked exactly for a new save, while gold is only
        // checked to be a number.
        Assert.Contains("lb_power: 5", main);
        Assert.Contains("lb_gem: 0", main);
        Assert.Contains("lb_level: 1", main);
        Assert.Matches(@"lb_gold: \d+", main);
    }

    [Fact]
    public void TheHomeMusicPlaysInTownAndTheBattleMusicInALevel()
    {
        // InProcess gives a run callback that feeds commands to one live game, so its objects can
        // be inspected between calls.
        HostRun.InProcess(run =>
        {
            run(ToTown);
            var bg = AudioManager.Instance.mBgAudio;
            Assert.Equal(("MainTheme", true), (bg.clip?.name, bg.isPlaying));
            // Types 4 into input_level and starts that level, which should switch the background
            // clip to LevelBGM_1.
            run("click btn_next\nwait 30\nclick btn_random\nwait 30\ntype input_level 4\nclick btn_start\nwait 600\n");
            Assert.NotNull(LevelManager.Instance);
            Assert.Equal(("LevelBGM_1", true), (bg.clip?.name, bg.isPlaying));
        });
        // Music turned off stays silent after a level's win sound has lowered and restored it.
        HostRun.InProcess(run =>
        {
            // Music is turned off in the options, then a level is started and won with the W key
            // before the volume is read.
            run(ToTown + "click btn_option\nwait 30\nclick btn_music\nwait 5\nclick btn_close\nwait 30\n"
                + "click btn_next\nwait 30\nclick btn_random\nwait 30\ntype input_level 4\nclick btn_start\nwait 600\nkey W\nwait 600\n");
            Assert.Equal(0f, AudioManager.Instance.mBgAudio.volume);
        });
    }

    [Fact]
    public void ChangesInTownAreKeptAcrossStartsOfTheSameSave()
    {
        var save = HostRun.NewSave();
        // The run quits right after music is turned off, so the setting has to be stored in the
        // save by then.
        HostRun.Run(ToTown + "click btn_option\nwait 30\nclick btn_music\nwait 5\nquit\n", save);
        // A returning save goes straight to the entry panel, so this script has no language click.
        var o = HostRun.Run("wait 300\nclick btn_enter\nwait 600\nclick btn_option\nwait 30\nscreen\n", save);
        Assert.Contains("lb_music: OFF", After(o, "UIOption"));
        // A new save still shows music ON, so the OFF above comes from the shared save.
        var fresh = HostRun.Run(ToTown + "click btn_option\nwait 30\nscreen\n");
        Assert.Contains("lb_music: ON", After(fresh, "UIOption"));
    }

    [Fact]
    public void EscapeInTownAsksBeforeQuitting()
    {
        var o = HostRun.Run(ToTown + "key Escape\nwait 5\nscreen\nclick btn_cancel\nwait 30\nscreen\n");
        // The confirm box is searched for only in the output before the last town screen, which is
        // taken after Cancel.
        var box = After(o.Substring(0, o.LastIndexOf("[UIMain]")), "UIConfirmBox");
        Assert.Contains("Quit the game?", box);
        Assert.DoesNotContain("[UIConfirmBox]", After(o, "UIMain"));
        var q = HostRun.Run(ToTown + "key Escape\nwait 5\nclick btn_confirm\nwait 5\nscreen\n");
        // Confirming quits the game, so the screen command after it prints no town panel.
        Assert.DoesNotContain("[UIMain]", q);
    }
}
