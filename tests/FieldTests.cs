using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run in GameScene's field: the title's Start with save keys, then commands; every output is checked for faults.
/// </summary>
public static class Field
{
    /// <summary>A returning player entering the field (stage 1 unless the keys say otherwise).</summary>
    public static GameSession Enter(int seed, params (string key, object value)[] keys)
    {
        GameSession s = Play.Returning(seed, keys);
        Run(s, "call TitleManager.OnClickStart", "wait 2");
        return s;
    }

    /// <summary>Carries out the commands, asserting none was refused or faulted; returns the screen after them.</summary>
    public static string Run(GameSession s, params string[] commands)
    {
        foreach (string c in commands)
        {
            string output = s.Do(c);
            Assert.True(output == "", c + " → " + output);
        }
        return s.Screen();
    }

    /// <summary>The text (or sprite) shown by the object at the end of a screen path, or null.</summary>
    public static string Shown(string screen, string name)
    {
        string line = screen.Split('\n').FirstOrDefault(l => l.Contains("/" + name + ": "));
        return line?.Substring(line.IndexOf(": ") + 2);
    }

    public static int Saved(string key) => PreviewLabs.PlayerPrefs.GetInt(key);
    public static string SavedText(string key) => PreviewLabs.PlayerPrefs.GetString(key);
}

public class FieldWalkTests
{
    [Fact]
    public void EnteringShowsStatusMessageAndButtons()
    {
        GameSession s = Field.Enter(1, ("PlayerData.GoldCount", 55));
        string screen = Field.Run(s, "wait 1");
        Assert.Equal("[Background01_3]", Field.Shown(screen, "BackGround"));
        Assert.Equal("0", Field.Shown(screen, "meterText"));
        Assert.Equal("55", Field.Shown(screen, "goldText"));
        Assert.Equal("はじまりの洞窟", Field.Shown(screen, "stagename"));
        Assert.Equal("どうする？", Field.Shown(screen, "MainText"));
        Assert.Equal("すすむ", Field.Shown(screen, "NormalButton_LText"));
        Assert.Equal("ワープ", Field.Shown(screen, "NormalButton_RText"));
    }

    [Fact]
    public void HalfwayMessageAtHalfTheStageLength()
    {
        GameSession s = Field.Enter(1, ("PlayerData.MeterCount", 50));
        Assert.Equal("ちょうど　はんぶんまで　あるいて　きた。", Field.Shown(Field.Run(s, "wait 1"), "MainText"));
    }

    [Fact]
    public void WalkingAddsTenMetresAndATurnThenHandsOverToABattle()
    {
        GameSession s = Field.Enter(3);
        string screen = Field.Run(s, "tap NormalButton_L", "wait 0.4");
        Assert.Equal("Heroは　すすんでいる……", Field.Shown(screen, "MainText"));
        Assert.Equal("10", Field.Shown(screen, "meterText"));
        Assert.StartsWith("[dugeonAnim01_", Field.Shown(screen, "Image"));
        Assert.Equal(1, Field.Saved("PlayerData.PlayerTurn"));
        screen = Field.Run(s, "wait 3");
        Assert.Equal("[Monster103]", Field.Shown(screen, "Monster"));
        Assert.Equal("洞窟ゴブリンは　こちらの　ようすを　うかがっている。", Field.Shown(screen, "MainText"));
        Assert.Equal("にげる", Field.Shown(screen, "BattleButton_RText"));
        Assert.Null(Field.Shown(screen, "NormalButton_LText"));
        Assert.Equal(100, Field.Saved("NormalEvent.oldEventIndex"));
    }

    [Fact]
    public void RepeatedEventBecomesNoEventThenBackToTheField()
    {
        // Seed 9 draws a treasure chest (index 400), the same as the last event.
        GameSession s = Field.Enter(9, ("NormalEvent.oldEventIndex", 400));
        string screen = Field.Run(s, "tap NormalButton_L", "wait 1.5");
        Assert.Equal("しずかな　どうくつだ……", Field.Shown(screen, "MainText"));
        Assert.Null(Field.Shown(screen, "TresureButton_LText"));
        Assert.Equal(0, Field.Saved("NormalEvent.oldEventIndex"));
        Assert.Equal("どうする？", Field.Shown(Field.Run(s, "wait 3"), "MainText"));
    }

    [Fact]
    public void ABattleAfterThreeInARowBecomesNoEvent()
    {
        GameSession s = Field.Enter(2, ("NormalEvent.oldEventIndex", 100), ("NormalEvent.battleContinuingCount", 3));
        Assert.Equal("しずかな　どうくつだ……", Field.Shown(Field.Run(s, "tap NormalButton_L", "wait 1.5"), "MainText"));
        Assert.Equal(0, Field.Saved("NormalEvent.oldEventIndex"));

        s = Field.Enter(2, ("NormalEvent.oldEventIndex", 100), ("NormalEvent.battleContinuingCount", 2));
        Assert.Equal("[Monster102]", Field.Shown(Field.Run(s, "tap NormalButton_L", "wait 3"), "Monster"));
        Assert.Equal(3, Field.Saved("NormalEvent.battleContinuingCount"));
    }

    [Fact]
    public void GoalWarpsToTheNextStageAndAsksForAReview()
    {
        GameSession s = Field.Enter(1, ("PlayerData.MeterCount", 100));
        string screen = Field.Run(s, "wait 1");
        Assert.Equal("ワープゾーンを　みつけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("とびこむ", Field.Shown(screen, "NormalButton_LText"));
        Assert.Equal("[Background01_4]", Field.Shown(screen, "BackGround"));
        screen = Field.Run(s, "tap NormalButton_L", "wait 4");
        Assert.Equal("しずくの地下水路に　たどりついた。", Field.Shown(screen, "MainText"));
        Assert.Equal("[Background02_3]", Field.Shown(screen, "BackGround"));
        Assert.Equal("0", Field.Shown(screen, "meterText"));
        Assert.Equal(2, Field.Saved("PlayerData.StageNumber"));
        Assert.StartsWith("1,", Field.SavedText("PlayerData.listStageClearFlag"));
        Assert.Equal("レビューする", Field.Shown(screen, "Button1/Text"));

        TextWriter console = EngineHost.Out;
        StringWriter printed = new StringWriter();
        EngineHost.Out = printed;
        try
        {
            screen = Field.Run(s, "tap UIDialog/Button1");
        }
        finally
        {
            EngineHost.Out = console;
        }
        Assert.StartsWith("OpenURL: market://details?id=", printed.ToString());
        Assert.Null(Field.Shown(screen, "Button1/Text"));
        Assert.Equal(1, Field.Saved("ReviewManager.IsReviewed"));
    }

    [Fact]
    public void ReviewIsNotAskedAgainOnceGivenNorOnOtherStages()
    {
        GameSession s = Field.Enter(1, ("PlayerData.StageNumber", 4), ("PlayerData.MeterCount", 160), ("ReviewManager.IsReviewed", 1));
        string screen = Field.Run(s, "wait 1", "tap NormalButton_L", "wait 4");
        Assert.Equal("光なき神殿に　たどりついた。", Field.Shown(screen, "MainText"));
        Assert.DoesNotContain("UIDialog", screen);

        s = Field.Enter(1, ("PlayerData.StageNumber", 2), ("PlayerData.MeterCount", 120));
        screen = Field.Run(s, "wait 1", "tap NormalButton_L", "wait 4");
        Assert.Equal(3, Field.Saved("PlayerData.StageNumber"));
        Assert.DoesNotContain("UIDialog", screen);
    }
}
