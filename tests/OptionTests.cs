/*
 * Drives the option window, its paid items and the crystal shop through text commands on a running
 * GameSession, then checks the screen dump, label colours and the save file. OptionPlay holds the
 * shared steps: Run sends commands and fails on any refusal, Obj, Label and Shown look objects up
 * in the host's object list, and Saved reads one line of the save file in the current persistent
 * data folder. A purchase is declined unless UnityPurchasing.PayNextPurchaseForTest is called
 * before the tap, so the unpaid cases need no setup.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Shared steps of the option window and crystal shop tests.</summary>
public static class OptionPlay
{
    /// <summary>
    /// Expected in the main or shop text after a purchase that was not paid, which is what happens
    /// when nothing arranged payment.
    /// </summary>
    public const string Declined = "支払いが　承認されませんでした。";
    /// <summary>
    /// Expected after a purchase that PayNextPurchaseForTest arranged to succeed.
    /// </summary>
    public const string Thanks = "ご購入　ありがとうございました！";

    /// <summary>Carries out the commands; none may be refused or throw.</summary>
    public static string Run(GameSession s, params string[] commands)
    {
        // Each command's output is added followed by a newline, so two commands answering A and B
        // return "A\nB\n".
        string all = "";
        foreach (string c in commands)
        {
            string output = Play.Do(s, c);
            // Refused commands answer with "! " text such as "! not interactable" or "! blocked",
            // so any refusal fails the test; tests that expect one call s.Do directly instead.
            Assert.DoesNotContain("! ", output);
            all += output + "\n";
        }
        return all;
    }

    public static GameObject Obj(string name)
    {
        // Searches every object, shown or hidden; First throws when no object has the name, and
        // when several share it the first in the host's list wins.
        return EngineHost.AllObjects().First(o => o.name == name);
    }

    public static Text Label(string name)
    {
        // Null when the object carries no Text.
        return Obj(name).GetComponent<Text>();
    }

    public static bool Shown(string name)
    {
        // Unlike Obj, a hidden object or one under a hidden parent counts as not shown, and a
        // missing name gives false rather than throwing.
        return EngineHost.AllObjects().Any(o => o.name == name && o.activeInHierarchy);
    }

    /// <summary>The saved file's line for the key ("i\tkey\tvalue"), or null.</summary>
    public static string Saved(string key)
    {
        // Reads from whatever folder EngineHost.PersistentDataPath holds at call time;
        // Play.Returning sets a fresh one per test, and a restart on the same folder keeps it.
        string file = Path.Combine(EngineHost.PersistentDataPath, "PreviewLabsPlayerPrefs.txt");
        // Field 1 of a tab-split line is the key, so "i\tPlayerData.PlayerLv\t1" matches
        // PlayerData.PlayerLv; a line with no tab makes the index throw, and a missing file throws
        // from ReadAllLines.
        return File.ReadAllLines(file).FirstOrDefault(l => l.Split('\t')[1] == key);
    }
}

public class OptionWindowTests
{
    [Fact]
    public void OptionsOpenLightTheChosenLabelsKeepTheVolumeAndGoBackToTitle()
    {
        GameSession s = Play.InGame(1);
        // The option button toggles the window: its label changes while the window is open, and
        // tapping it again closes it.
        OptionPlay.Run(s, "tap OptionButton");
        Assert.Contains("optionWindow/textOptionText: オプション", s.Screen());
        Assert.Contains("OptionButton/textButtonOption: もどる", s.Screen());
        // The tapped choice in each group lights green while the other choices stay white.
        OptionPlay.Run(s, "tap Bgm1", "tap FontNormal");
        Assert.Equal(Color.green, OptionPlay.Label("textBgm1").color);
        Assert.Equal(Color.white, OptionPlay.Label("textBgm3").color);
        Assert.Equal(Color.green, OptionPlay.Label("textFontNormal").color);
        Assert.Equal(Color.white, OptionPlay.Label("textFontDot").color);
        // The screen dump gives a colour only for the lit button, so Bgm2 carries no colour tag.
        Assert.Contains("optionWindow/Bgm1: (button) (color #00FF00FF)\nCanvasGame/OptionWindowController/optionWindow/Bgm2: (button)\n", s.Screen());
        OptionPlay.Run(s, "tap OptionButton");
        Assert.False(OptionPlay.Shown("optionWindow"));
        Assert.Contains("OptionButton/textButtonOption: オプション", s.Screen());

        // The next flushing save (back on the field after an event) writes the volume; after a restart it is lit again.
        OptionPlay.Run(s, "tap NormalButton_L", "wait 3", "tap RandomButton_R", "wait 4");
        // A new session on the same folder reads the saved volume back from disk.
        s = GameSession.Start(EngineHost.PersistentDataPath, 1);
        OptionPlay.Run(s, "tap Normal", "tap Start", "wait 2", "tap OptionButton");
        Assert.Equal(Color.green, OptionPlay.Label("textBgm1").color);
        Assert.Equal(Color.white, OptionPlay.Label("textBgm3").color);
        OptionPlay.Run(s, "tap BackToTitle", "wait 1.5");
        Assert.Equal("TitleScene", s.Do("scene"));
    }

    [Fact]
    public void RenameCutsToSixSavesAndShowsTheName()
    {
        GameSession s = Play.InGame(1);
        OptionPlay.Run(s, "tap OptionButton", "tap NameChange");
        Assert.Contains("inputField/Text: Hero", s.Screen());
        // Ten typed letters are cut to the first six.
        OptionPlay.Run(s, "type inputField ABCDEFGHIJ");
        Assert.Contains("inputField/Text: ABCDEF", s.Screen());
        OptionPlay.Run(s, "tap NameEntryButton");
        Assert.False(OptionPlay.Shown("nameEntryWindow"));
        Assert.Contains("StatusBar/nameText: ABCDEF", s.Screen());
        // Read from PreviewLabs.PlayerPrefs, the store the save file belongs to.
        Assert.Equal("ABCDEF", PreviewLabs.PlayerPrefs.GetString("PlayerData.PlayerName"));
    }

    [Fact]
    public void AnEmptyNameCannotBeConfirmed()
    {
        GameSession s = Play.InGame(1);
        // Typing with no text leaves the field empty.
        OptionPlay.Run(s, "tap OptionButton", "tap NameChange", "type inputField");
        // s.Do rather than Run, which would fail on this expected refusal.
        Assert.Contains("! not interactable", s.Do("tap NameEntryButton"));
        Assert.Contains("StatusBar/nameText: Hero", s.Screen());
    }

    [Fact]
    public void DataResetAsksThenWipesButKeepsCrystalsAdRemovalAndBoost()
    {
        // Every value differs from a fresh save, so kept keys can be told from wiped ones.
        GameSession s = Play.InGame(1, ("PlayerData.PlayerLv", 7), ("PlayerData.CristalCount", 55),
            ("PlayerData.IsDeletedAd", 1), ("PlayerData.IsGrowthBoost", 1));
        OptionPlay.Run(s, "tap OptionButton", "tap DataResetAll");
        Assert.Contains("dialogWindow/textDialogWindow: データを　リセットしますか？", s.Screen());
        // DialogButtonL confirms the reset, which then returns to the title.
        OptionPlay.Run(s, "tap DialogButtonL", "wait 2");
        Assert.Equal("TitleScene", s.Do("scene"));
        // Level 7 goes back to 1 while crystals 55, ad removal and growth boost keep their values.
        Assert.Equal("i\tPlayerData.PlayerLv\t1", OptionPlay.Saved("PlayerData.PlayerLv"));
        Assert.Equal("i\tPlayerData.CristalCount\t55", OptionPlay.Saved("PlayerData.CristalCount"));
        Assert.Equal("i\tPlayerData.IsDeletedAd\t1", OptionPlay.Saved("PlayerData.IsDeletedAd"));
        Assert.Equal("i\tPlayerData.IsGrowthBoost\t1", OptionPlay.Saved("PlayerData.IsGrowthBoost"));
    }

    [Fact]
    public void DataResetDoesNotBringBackASaveLeftInTheOldStore()
    {
        GameSession s = Play.InGame(1, ("PlayerData.CristalCount", 55));
        // Written to Unity's own PlayerPrefs, not the PreviewLabs file store, so the reset must
        // not pick up HP or level 7 from there.
        UnityEngine.PlayerPrefs.SetInt("PlayerData.PlayerHp", 20);
        UnityEngine.PlayerPrefs.SetInt("PlayerData.PlayerLv", 7);
        UnityEngine.PlayerPrefs.Save();
        OptionPlay.Run(s, "tap OptionButton", "tap DataResetAll", "tap DialogButtonL", "wait 2");
        // Level is 1, not the 7 left in Unity's store.
        Assert.Equal("i\tPlayerData.PlayerLv\t1", OptionPlay.Saved("PlayerData.PlayerLv"));
        Assert.Equal("i\tPlayerData.CristalCount\t55", OptionPlay.Saved("PlayerData.CristalCount"));
    }

    [Fact]
    public void DataResetNoClosesTheDialogAndKeepsTheSave()
    {
        GameSession s = Play.InGame(1, ("PlayerData.PlayerLv", 7));
        // DialogButtonR declines the reset.
        OptionPlay.Run(s, "tap OptionButton", "tap DataResetAll", "tap DialogButtonR", "wait 1");
        Assert.False(OptionPlay.Shown("dialogWindow"));
        Assert.True(OptionPlay.Shown("optionWindow"));
        Assert.Equal("GameScene", s.Do("scene"));
        // Level 7 is still shown, so nothing was wiped.
        Assert.Contains("StatusBar/lvText: 7", s.Screen());
    }

    [Fact]
    public void HowToPagesOpenOverTheGameAndClose()
    {
        GameSession s = Play.InGame(1);
        OptionPlay.Run(s, "tap OptionButton", "tap TutorialButton");
        Assert.Contains("CanvasUI/HowTo(Clone)/tutorial01: [tutorial01]", s.Screen());
        // While the how-to page is open it blocks taps on the option window behind it.
        Assert.Contains("! blocked", s.Do("tap NameChange"));
        OptionPlay.Run(s, "tap HowTo(Clone)/tutorial01/ButtonClose");
        Assert.DoesNotContain("HowTo(Clone)", s.Screen());
        // After closing, the same tap goes through; Run would fail if it were still blocked.
        OptionPlay.Run(s, "tap NameChange");
    }
}

public class OptionPurchaseTests
{
    [Fact]
    public void AnUnpaidBoostShowsTheErrorAndClearsTheLockScreen()
    {
        GameSession s = Play.InGame(1);
        // No payment was arranged, so this purchase is declined.
        OptionPlay.Run(s, "tap OptionButton", "tap GrowthBoost", "wait 2");
        Assert.Contains("MainText: " + OptionPlay.Declined, s.Screen());
        Assert.False(OptionPlay.Shown("lockScreenForPurchase"));
        Assert.False(OptionPlay.Shown("optionWindow"));
        // Growth boost stays 0 in the save.
        Assert.Equal("i\tPlayerData.IsGrowthBoost\t0", OptionPlay.Saved("PlayerData.IsGrowthBoost"));
    }

    [Fact]
    public void APaidBoostThanksAndDoublesExp()
    {
        GameSession s = Play.InGame(1);
        OptionPlay.Run(s, "tap OptionButton");
        // Only the next purchase is paid.
        UnityPurchasing.PayNextPurchaseForTest();
        OptionPlay.Run(s, "tap GrowthBoost", "wait 2");
        Assert.Contains("MainText: " + OptionPlay.Thanks, s.Screen());
        // With the boost, 10 experience is still needed; adding 4 counts as 8, leaving 2.
        Assert.Contains("expText: つぎのLvまで　10", s.Screen());
        // Reaches PlayerData.AddExp on the live component, which no control on screen does.
        OptionPlay.Run(s, "call PlayerData.AddExp 4");
        Assert.Contains("expText: つぎのLvまで　2", s.Screen());
        OptionPlay.Run(s, "tap OptionButton");
        // Once bought, the boost's entry is hidden in the option window.
        Assert.False(OptionPlay.Shown("textGrowthBoost"));
    }

    [Fact]
    public void PaidAdRemovalHidesItsButtonAndWarpsWithoutAVideo()
    {
        GameSession s = Play.InGame(1);
        OptionPlay.Run(s, "tap OptionButton");
        UnityPurchasing.PayNextPurchaseForTest();
        OptionPlay.Run(s, "tap AdDelete", "wait 2");
        Assert.Contains("MainText: " + OptionPlay.Thanks, s.Screen());
        OptionPlay.Run(s, "tap OptionButton");
        Assert.False(OptionPlay.Shown("AdDelete"));
        // Closes the options, opens the warp window and picks stage 1 so WarpButton can be tapped.
        OptionPlay.Run(s, "tap OptionButton", "tap NormalButton_R", "tap Stage01Button");
        StringWriter printed = new StringWriter();
        TextWriter old = EngineHost.Out;
        // Host output is captured so a video ad would show up as "Ad: video".
        EngineHost.Out = printed;
        try
        {
            OptionPlay.Run(s, "tap WarpButton", "wait 2");
        }
        finally
        {
            // Restored in finally so later output reaches the old writer even when a command
            // fails.
            EngineHost.Out = old;
        }
        // With ad removal bought, the warp goes ahead without a video being printed.
        Assert.DoesNotContain("Ad: video", printed.ToString());
        Assert.False(OptionPlay.Shown("WarpWindow"));
    }

    [Fact]
    public void AfterGameSceneReloadsAPurchaseReachesTheNewWindowAndData()
    {
        GameSession s = Play.InGame(1);
        // Going to the title and back rebuilds GameScene, so the option window and data here are
        // new objects.
        OptionPlay.Run(s, "tap OptionButton", "tap BackToTitle", "wait 1.5", "tap Normal", "tap Start", "wait 1.5");
        Assert.Equal("GameScene", s.Do("scene"));
        OptionPlay.Run(s, "tap OptionButton");
        UnityPurchasing.PayNextPurchaseForTest();
        OptionPlay.Run(s, "tap AdDelete", "wait 2");
        // The purchase result reaches the rebuilt window: the lock screen is gone and the
        // thank-you shows.
        Assert.False(OptionPlay.Shown("lockScreenForPurchase"));
        Assert.Contains("MainText: " + OptionPlay.Thanks, s.Screen());
        OptionPlay.Run(s, "tap OptionButton");
        Assert.False(OptionPlay.Shown("AdDelete"));
        Assert.Equal("i\tPlayerData.IsDeletedAd\t1", OptionPlay.Saved("PlayerData.IsDeletedAd"));
    }
}

public class OptionStoneShopTests
{
    [Fact]
    public void ShopBuyNeedsAPackAnUnpaidBuyShowsTheErrorAndCloseCloses()
    {
        GameSession s = Play.InGame(1);
        // NormalButton_R opens the warp window, and AddStone opens the crystal shop from it.
        OptionPlay.Run(s, "tap NormalButton_R", "tap AddStone");
        Assert.Contains("StoneBuyChoice02: クリスタル　100こ", s.Screen());
        // No pack is chosen yet, so buying is refused.
        Assert.Contains("! not interactable", s.Do("tap StoneAddButton"));
        OptionPlay.Run(s, "tap StoneBuy02");
        // The chosen pack's label turns yellow.
        Assert.Equal(Color.yellow, OptionPlay.Label("StoneBuyChoice02").color);
        OptionPlay.Run(s, "tap StoneAddButton");
        Assert.Contains("StoneAddText: " + OptionPlay.Declined, s.Screen());
        Assert.False(OptionPlay.Shown("lockScreenForPurchase"));
        // Crystals stay at 20 after the declined payment.
        Assert.Contains("cristalText: 20", s.Screen());
        OptionPlay.Run(s, "tap StoneCancelButton");
        Assert.False(OptionPlay.Shown("StoneAddWindow"));
        // Cancelling the shop returns to the warp window, which stays open.
        Assert.True(OptionPlay.Shown("WarpWindow"));
    }

    [Fact]
    public void WatchingTheVideoAddsTenCrystals()
    {
        GameSession s = Play.InGame(1);
        OptionPlay.Run(s, "tap NormalButton_R", "tap AddStone", "tap StoneBuyAd");
        // A second tap while the video plays is blocked by it.
        Assert.StartsWith("! blocked by AdVideo", s.Do("tap StoneBuyAd"));
        OptionPlay.Run(s, "wait 2");
        // The video adds 10 crystals, 20 before and 30 after, and writes the count to the save.
        Assert.Contains("cristalText: 30", s.Screen());
        Assert.Equal("i\tPlayerData.CristalCount\t30", OptionPlay.Saved("PlayerData.CristalCount"));
    }
}
