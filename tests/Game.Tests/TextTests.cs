/*
 * Checks the bad-word filter and text lookup after an engine reset. The filter flags a listed word
 * found inside longer text, and Utility.GetString looks up text by number or by key in the loaded
 * text set, returning a Text[...] placeholder with the request when nothing matches.
 */
using UnityEngine;
using Xunit;

public class TextTests
{
    [Fact]
    public void BadWordFilterMatchesListedWordsInsideTextOnly()
    {
        Engine.Reset();
        BadWordFilter.Instance.Init();
        Assert.True(BadWordFilter.Instance.Check("the idiot king"));
        Assert.False(BadWordFilter.Instance.Check("Friendly Name"));
        // Empty text is not flagged.
        Assert.False(BadWordFilter.Instance.Check(""));
    }

    [Fact]
    public void TextIndexIsReadByPositionAndByKeyInTheChosenLanguage()
    {
        Engine.Reset();
        new GameObject("Localization").AddComponent<LocalizationManager>();
        Engine.Frame();
        LocalizationManager.Instance.LoadLocalization(SystemLanguage.French);
        ExternalTextManager.GetSingleton().LoadBaseTextSet(1);
        Assert.Equal("Quit the game?", Utility.GetString(168));
        // Number 9999 is not in the set, so the placeholder holds the number asked for.
        Assert.Equal("Text[0][9999]", Utility.GetString(9999));
        ExternalTextManager.GetSingleton().LoadBaseTextSet(0);
        Assert.Equal("Text[0][no_such_key]", Utility.GetString("no_such_key"));
        // A key that exists returns real text, not the placeholder.
        Assert.DoesNotContain("Text[", Utility.GetString("scene_1_name"));
        Engine.Reset();
    }
}
