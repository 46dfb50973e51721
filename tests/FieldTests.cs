/*
 * Drives GameScene's field through a scripted GameSession and checks what it shows and saves.
 * Field.Enter stores save keys for a returning player and taps through the title. Field.Run then
 * sends text commands one at a time and returns the screen dump. Field.Shown reads one object's
 * text from that dump, and Saved or SavedText read the stored values. A session keeps its state
 * between Run calls, so each test is a chain of steps on one session, with seeds picked so that
 * every random roll lands on the outcome being tested.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Field;

/// <summary>
/// A run in GameScene's field: the title's Start with save keys, then commands; every output is checked for faults.
/// </summary>
public static class Field
{
    /// <summary>A returning player entering the field (stage 1 unless the keys say otherwise).</summary>
    public static GameSession Enter(int seed, params (string key, object value)[] keys)
    {
        // Play.Returning builds the session with these keys already stored, so Enter must be given
        // every key that has to be in place before the field loads.
        GameSession s = Play.Returning(seed, keys);
        // The same three commands are repeated by hand in
        // AHandFoundOnlyInTheOldStoreIsKeptOnEntering, which has to write to storage between
        // creating the session and tapping through the title.
        Run(s, "tap Normal", "tap Start", "wait 2");
        return s;
    }

    /// <summary>Carries out the commands, asserting none was refused or faulted; returns the screen after them.</summary>
    public static string Run(GameSession s, params string[] commands)
    {
        foreach (string c in commands)
        {
            // Play.Do returns an empty string on success; the refusals seen in these tests start
            // with "! blocked by" or "! not interactable:".
            string output = Play.Do(s, c);
            // The first command with non-empty output fails the test, with the command and its
            // output in the message, and the commands after it never run. Tests that expect a
            // refusal call s.Do directly for that reason.
            Assert.True(output == "", c + " → " + output);
        }
        // Only the screen after the last command is returned, so a step whose screen must be
        // checked has to end a Run call.
        return s.Screen();
    }

    /// <summary>The text (or sprite) shown by the object at the end of a screen path, or null.</summary>
    public static string Shown(string screen, string name)
    {
        // The dump has one object per line, as its path, ": " and then the shown text. The leading
        // "/" stops "goldText" from matching a longer name that ends the same way, and it lets a
        // path tail such as "Button1/Text" be used. When two objects share a name, the first line
        // wins, which is why one test asks for "EquipWindow/textItemDescription".
        string line = screen.Split('\n').FirstOrDefault(l => l.Contains("/" + name + ": "));
        // A missing object gives a null line, and ?. turns that into null, which is what the
        // Assert.Null checks rely on. "Canvas/goldText: 55" yields "55".
        return line?.Substring(line.IndexOf(": ") + 2);
    }

    /// <summary>
    /// These read PreviewLabs.PlayerPrefs. The hand test writes UnityEngine.PlayerPrefs and then
    /// expects the same values here.
    /// </summary>
    public static int Saved(string key) => PreviewLabs.PlayerPrefs.GetInt(key);
    public static string SavedText(string key) => PreviewLabs.PlayerPrefs.GetString(key);
}

/// <summary>
/// Covers a step of the walk, the event it draws, the rules that turn an event into no event, and
/// the goal warp with its dialog.
/// </summary>
public class FieldWalkTests
{
    [Fact]
    public void EnteringShowsStatusMessageAndButtons()
    {
        // No MeterCount key, so the meter shows 0, and the 55 gold appears unchanged in goldText.
        GameSession s = Enter(1, ("PlayerData.GoldCount", 55));
        string screen = Run(s, "wait 1");
        Assert.Equal("[Background01_3]", Shown(screen, "BackGround"));
        Assert.Equal("0", Shown(screen, "meterText"));
        Assert.Equal("55", Shown(screen, "goldText"));
        Assert.Equal("はじまりの洞窟", Shown(screen, "stagename"));
        Assert.Equal("どうする？", Shown(screen, "MainText"));
        Assert.Equal("すすむ", Shown(screen, "NormalButton_LText"));
        Assert.Equal("ワープ", Shown(screen, "NormalButton_RText"));
    }

    [Fact]
    public void AHandFoundOnlyInTheOldStoreIsKeptOnEntering()
    {
        // Play.Returning is used instead of Enter so the card keys can be written before the title
        // is tapped.
        GameSession s = Play.Returning(1);
        UnityEngine.PlayerPrefs.SetString("CardManager.ListCardId", "41,42,43,44,51");
        UnityEngine.PlayerPrefs.SetInt("CardManager.IsShowCardScreen", 1);
        // Save comes before the title taps, so the stored list is in place when the field loads.
        UnityEngine.PlayerPrefs.Save();
        string screen = Run(s, "tap Normal", "tap Start", "wait 2");
        // The slots follow the list order: card0 shows the first id (41) and card4 the fifth (51).
        Assert.Equal("[Card41]", Shown(screen, "card0"));
        Assert.Equal("[Card51]", Shown(screen, "card4"));
        Assert.Equal("41,42,43,44,51", SavedText("CardManager.ListCardId"));
        Assert.Equal(1, Saved("CardManager.IsShowCardScreen"));
    }

    [Fact]
    public void HalfwayMessageAtHalfTheStageLength()
    {
        // On stage 1, a meter of 50 is half of the goal distance of 100 used in
        // GoalWarpsToTheNextStageAndAsksForAReview.
        GameSession s = Enter(1, ("PlayerData.MeterCount", 50));
        Assert.Equal("ちょうど　はんぶんまで　あるいて　きた。", Shown(Run(s, "wait 1"), "MainText"));
    }

    [Fact]
    public void WalkingAddsTenMetresAndATurnThenHandsOverToABattle()
    {
        GameSession s = Enter(3);
        // The wait of 0.4 stops mid-step, while the walking text and dungeon animation still show.
        // The meter has already gone from 0 to 10, and PlayerTurn is saved as 1.
        string screen = Run(s, "tap NormalButton_L", "wait 0.4");
        Assert.Equal("Heroは　すすんでいる……", Shown(screen, "MainText"));
        Assert.Equal("10", Shown(screen, "meterText"));
        Assert.StartsWith("[dugeonAnim01_", Shown(screen, "Image"));
        Assert.Equal(1, Saved("PlayerData.PlayerTurn"));
        // The battle with Monster103 is drawn after the step. Its event index, 100, is saved as
        // the last event, and that is the index the tests below give for a battle.
        screen = Run(s, "wait 3");
        Assert.Equal("[Monster103]", Shown(screen, "Monster"));
        Assert.Equal("洞窟ゴブリンは　こちらの　ようすを　うかがっている。", Shown(screen, "MainText"));
        Assert.Equal("にげる", Shown(screen, "BattleButton_RText"));
        // During the battle the normal field buttons are gone from the screen.
        Assert.Null(Shown(screen, "NormalButton_LText"));
        Assert.Equal(100, Saved("NormalEvent.oldEventIndex"));
    }

    [Fact]
    public void RepeatedEventBecomesNoEventThenBackToTheField()
    {
        // Seed 9 draws a treasure chest (index 400), the same as the last event.
        GameSession s = Enter(9, ("NormalEvent.oldEventIndex", 400));
        // Drawing the same index as the stored last event yields the quiet-cave message instead of
        // the chest, and no treasure buttons appear.
        string screen = Run(s, "tap NormalButton_L", "wait 1.5");
        Assert.Equal("しずかな　どうくつだ……", Shown(screen, "MainText"));
        Assert.Null(Shown(screen, "TresureButton_LText"));
        // The last event is reset to 0, so a chest drawn on the next step would no longer count as
        // a repeat.
        Assert.Equal(0, Saved("NormalEvent.oldEventIndex"));
        // Three more seconds return the field to its prompt.
        Assert.Equal("どうする？", Shown(Run(s, "wait 3"), "MainText"));
    }

    [Fact]
    public void ABattleAfterThreeInARowBecomesNoEvent()
    {
        // The last event was a battle with a streak count of 3, so the battle drawn by seed 2 is
        // turned into no event.
        GameSession s = Enter(2, ("NormalEvent.oldEventIndex", 100), ("NormalEvent.battleContinuingCount", 3));
        Assert.Equal("しずかな　どうくつだ……", Shown(Run(s, "tap NormalButton_L", "wait 1.5"), "MainText"));
        Assert.Equal(0, Saved("NormalEvent.oldEventIndex"));

        // With a count of 2, the same draw stays a battle (Monster102), and the count rises to 3.
        s = Enter(2, ("NormalEvent.oldEventIndex", 100), ("NormalEvent.battleContinuingCount", 2));
        Assert.Equal("[Monster102]", Shown(Run(s, "tap NormalButton_L", "wait 3"), "Monster"));
        Assert.Equal(3, Saved("NormalEvent.battleContinuingCount"));
    }

    [Fact]
    public void GoalWarpsToTheNextStageAndAsksForAReview()
    {
        // A meter of 100 on stage 1 is already at the goal, so the warp-zone message shows on
        // entry and the left button becomes the jump.
        GameSession s = Enter(1, ("PlayerData.MeterCount", 100));
        string screen = Run(s, "wait 1");
        Assert.Equal("ワープゾーンを　みつけた！", Shown(screen, "MainText"));
        Assert.Equal("とびこむ", Shown(screen, "NormalButton_LText"));
        // The wait of 4 covers the jump. StageNumber becomes 2, and the clear-flag list starts
        // with 1 for stage 1.
        screen = Run(s, "tap NormalButton_L", "wait 4");
        Assert.Equal("しずくの地下水路に　たどりついた。", Shown(screen, "MainText"));
        Assert.Equal("[Background02_3]", Shown(screen, "BackGround"));
        Assert.Equal(2, Saved("PlayerData.StageNumber"));
        Assert.StartsWith("1,", SavedText("PlayerData.listStageClearFlag"));
        // After clearing stage 1, a UIDialog with Button1 is shown.
        Assert.Equal("レビューする", Shown(screen, "Button1/Text"));

        // EngineHost.Out is swapped for a StringWriter so the OpenURL line written by the tap can
        // be read back.
        TextWriter console = EngineHost.Out;
        StringWriter printed = new StringWriter();
        EngineHost.Out = printed;
        try
        {
            screen = Run(s, "tap UIDialog/Button1");
        }
        finally
        {
            // The finally block puts the console back even when Run's assertion throws, so a
            // failed tap does not leave the capture in place.
            EngineHost.Out = console;
        }
        Assert.StartsWith("OpenURL: market://details?id=", printed.ToString());
        Assert.Null(Shown(screen, "Button1/Text"));
        // Tapping the button closes the dialog and stores 1 under ReviewManager's flag key.
        Assert.Equal(1, Saved("ReviewManager.IsReviewed"));
    }

    [Fact]
    public void ReviewIsNotAskedAgainOnceGivenNorOnOtherStages()
    {
        // Stage 4 at 160 metres with the flag already set: the jump reaches stage 5's message with
        // no dialog.
        GameSession s = Enter(1, ("PlayerData.StageNumber", 4), ("PlayerData.MeterCount", 160), ("ReviewManager.IsReviewed", 1));
        string screen = Run(s, "wait 1", "tap NormalButton_L", "wait 4");
        Assert.Equal("光なき神殿に　たどりついた。", Shown(screen, "MainText"));
        // DoesNotContain scans the whole dump, so no object under UIDialog may be present
        // anywhere.
        Assert.DoesNotContain("UIDialog", screen);

        // The flag is unset on this stage 2 run, and no dialog shows after the jump to stage 3
        // either.
        s = Enter(1, ("PlayerData.StageNumber", 2), ("PlayerData.MeterCount", 120));
        screen = Run(s, "wait 1", "tap NormalButton_L", "wait 4");
        Assert.Equal(3, Saved("PlayerData.StageNumber"));
        Assert.DoesNotContain("UIDialog", screen);
    }
}

/// <summary>
/// Each event is raised directly with "call", which skips the walk's draw, except where a seed is
/// shown drawing it from a step.
/// </summary>
public class FieldRandomEventTests
{
    /// <summary>Raises the random event as the lottery hands it over, presses the left button and waits.</summary>
    private static string Press(GameSession s, string type, string wait = "wait 2.5")
    {
        // The type names are passed as the event code spells them (Powerup, Heal, Chase, Cemetary,
        // Devilstatue, Godstatue, Blacksmith, Floor). The wait of 2.5 is a default that callers
        // shorten to see a middle state or lengthen to see the end.
        return Run(s, "call RandomEvent.RandomEventRaise " + type, "tap RandomButton_L", wait);
    }

    [Fact]
    public void PotionSellerLevelsUpThenTheWarpWindowOpens()
    {
        // Seed 37 draws the potion seller from a real step.
        GameSession s = Enter(37);
        string screen = Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("のむ", Shown(screen, "RandomButton_LText"));
        screen = Run(s, "tap RandomButton_L", "wait 2.5");
        Assert.Equal("Heroの　レベルが　あがった！", Shown(screen, "MainText"));
        // The default purse is 30 gold; ChestHoldsAnItemOrGoldOrAMimic shows this with 30 + 10 =
        // 40. The potion costs 3, so 30 - 3 = 27, and the level goes from 1 to 2.
        Assert.Equal("27", Shown(screen, "goldText"));
        Assert.Equal("2", Shown(screen, "lvText"));
        screen = Run(s, "wait 2");
        Assert.Equal("どうする？", Shown(screen, "MainText"));
        Assert.Null(Shown(screen, "RandomButton_LText"));
        screen = Run(s, "tap NormalButton_R");
        Assert.Equal("はじまりの洞窟", Shown(screen, "Stage_01name"));
        // The stage list opens, and the warp button is greyed, shown by the dump's color suffix.
        Assert.Equal("ワープ (color #808080FF)", Shown(screen, "WarpButtonText"));
    }

    [Fact]
    public void PotionRefusedWithoutMoneyCancelledOrPaidForNothing()
    {
        // Two gold is below the price of 3, so the seller refuses and goldText stays at 2.
        GameSession s = Enter(1, ("PlayerData.GoldCount", 2));
        string screen = Press(s, "Powerup", "wait 1");
        Assert.Equal("「おかねが　たりないようだね」", Shown(screen, "MainText"));
        Assert.Equal("2", Shown(screen, "goldText"));

        s = Enter(1, ("PlayerData.GoldCount", 100));
        // The right button cancels before paying, so all 100 gold remains.
        screen = Run(s, "call RandomEvent.RandomEventRaise Powerup", "tap RandomButton_R", "wait 0.5");
        Assert.Equal("「そうかい。また　おいで」", Shown(screen, "MainText"));
        Assert.Equal("100", Shown(screen, "goldText"));

        // Seed 5 misses the 90% roll: the price is paid, the level stays.
        s = Enter(5, ("PlayerData.GoldCount", 100));
        screen = Press(s, "Powerup");
        Assert.Equal("なにも　おこらなかった……", Shown(screen, "MainText"));
        // The price is paid even though nothing happens: 100 - 3 = 97, and lvText stays at 1.
        Assert.Equal("97", Shown(screen, "goldText"));
        Assert.Equal("1", Shown(screen, "lvText"));
    }

    [Fact]
    public void InnAsksThePriceThenYesPaysAndRests()
    {
        // HP starts at 5 of a maximum of 25, so the rest shows clearly in hpRatio.
        GameSession s = Enter(1, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        string screen = Press(s, "Heal", "wait 0.5");
        Assert.Contains("20G", Shown(screen, "MainText"));
        Assert.Equal("はい", Shown(screen, "RandomButton_LText"));
        Assert.Equal("いいえ", Shown(screen, "RandomButton_RText"));
        screen = Run(s, "tap RandomButton_L", "wait 2.5");
        // Answering yes pays the 20G price (100 - 20 = 80) and refills HP to 25/25.
        Assert.Equal("80", Shown(screen, "goldText"));
        Assert.Equal("25/25", Shown(screen, "hpRatio"));
    }

    [Fact]
    public void InnNoRestsForFreeButMayLoseHalfTheGold()
    {
        GameSession s = Enter(1, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        // Opening the inn and then refusing the price gives a free rest with seed 1: gold is
        // unchanged and HP is full.
        string screen = Run(s, "call RandomEvent.RandomEventRaise Heal", "tap RandomButton_L", "tap RandomButton_R", "wait 2.5");
        Assert.Equal("100", Shown(screen, "goldText"));
        Assert.Equal("25/25", Shown(screen, "hpRatio"));

        // With seed 5, the free rest loses half the gold (100 becomes 50), and HP stays at 5/25.
        s = Enter(5, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        screen = Run(s, "call RandomEvent.RandomEventRaise Heal", "tap RandomButton_L", "tap RandomButton_R", "wait 2.5");
        Assert.Equal("ねている　あいだに　おかねを　ぬすまれた！", Shown(screen, "MainText"));
        Assert.Equal("50", Shown(screen, "goldText"));
        Assert.Equal("5/25", Shown(screen, "hpRatio"));
    }

    [Fact]
    public void ChaserAndCemeteryTurnOutBattles()
    {
        GameSession s = Enter(1);
        string screen = Press(s, "Chase", "wait 0.5");
        // Only the sprite prefix is checked, since the chaser can be any Monster13x.
        Assert.StartsWith("[Monster13", Shown(screen, "Monster"));
        Assert.Equal("にげる", Shown(screen, "BattleButton_RText"));

        s = Enter(2);
        Assert.Equal("[Monster140]", Shown(Press(s, "Cemetary"), "Monster"));
    }

    [Fact]
    public void DevilStatueTakesHalfTheHpThenLevelsCardsOrCurses()
    {
        GameSession s = Enter(1);
        // card0 is read before the statue so its level-up can be compared.
        string before = Shown(s.Screen(), "card0");
        string screen = Press(s, "Devilstatue");
        Assert.Equal("てふだの　カードが　レベルアップした！", Shown(screen, "MainText"));
        // Half of 25 by integer division is 12, so HP drops to 25 - 12 = 13.
        Assert.Equal("13/25", Shown(screen, "hpRatio"));
        // The levelled card's sprite name matches the old one, with its "[Card1" prefix replaced
        // by "[Card2".
        Assert.Equal(before.Replace("[Card1", "[Card2"), Shown(screen, "card0"));

        s = Enter(5);
        screen = Press(s, "Devilstatue");
        Assert.Equal("のろいを　うけて　しまった！", Shown(screen, "MainText"));
        // The curse flag is checked only after a further wait, once the event has finished.
        Run(s, "wait 2");
        Assert.Equal(1, Saved("PlayerData.IsCurse"));
    }

    [Fact]
    public void GodStatueCuresLevelsUpOrSendsTheGoddess()
    {
        GameSession s = Enter(1, ("PlayerData.IsPoision", 1));
        string screen = Press(s, "Godstatue");
        // A poisoned player is cured, and the field prompt returns after 3.5 seconds.
        Assert.Equal("どうする？", Shown(Run(s, "wait 3.5"), "MainText"));
        Assert.Equal(0, Saved("PlayerData.IsPoision"));

        s = Enter(5, ("PlayerData.PlayerHp", 5));
        screen = Press(s, "Godstatue");
        // Seed 5 with 5 HP gives a level-up to 2.
        Assert.Equal("2", Shown(screen, "lvText"));

        s = Enter(6);
        screen = Press(s, "Godstatue");
        // Seed 6 sends Monster181, with the same flee button as the chaser's battle.
        Assert.Equal("[Monster181]", Shown(screen, "Monster"));
        Assert.Equal("にげる", Shown(screen, "BattleButton_RText"));
        // As in the chaser's and the cemetery's battles, the right button leads back to the walk, not to the warp.
        screen = Run(s, "wait 3", "tap RandomButton_R", "wait 1");
        // No warp window text is present; the walk's own left button is back.
        Assert.Null(Shown(screen, "WarpMainText"));
        Assert.Equal("すすむ", Shown(screen, "NormalButton_LText"));
    }

    [Fact]
    public void CemeteryGivesGoldCrystalsOrAnAccessory()
    {
        GameSession s = Enter(3, ("PlayerData.GoldCount", 100));
        // Seed 3 gives 20 gold: 100 + 20 = 120.
        Assert.Equal("120", Shown(Press(s, "Cemetary"), "goldText"));

        s = Enter(5);
        // Seed 5 gives 2 crystals. The default stock is 20, as
        // FloorGivesCrystalsOrATrapThatHitsUnlessAvoided shows with 20 + 1 = 21.
        Assert.Equal("22", Shown(Press(s, "Cemetary"), "cristalText"));

        s = Enter(37);
        // The accessory takes a longer wait. Contains is used because its "241:0" entry is only
        // checked as part of the equipment list.
        string screen = Press(s, "Cemetary", "wait 5");
        Assert.Equal("木のお守りを　てに　いれた！", Shown(screen, "MainText"));
        Assert.Contains("241:0", SavedText("EquipLoad.DataList"));
    }

    [Fact]
    public void BlacksmithOpensTheEquipmentWindowToForgeOrIsLeft()
    {
        GameSession s = Enter(1);
        // The blacksmith opens the equipment window with its forge button greyed, since nothing is
        // selected.
        string screen = Press(s, "Blacksmith", "wait 0.5");
        Assert.Equal("たのむ (color #808080FF)", Shown(screen, "EquipButtonText"));
        screen = Run(s, "tap RandomButton_R", "wait 1.5");
        Assert.Equal("どうする？", Shown(screen, "MainText"));
        // The window left open is closed by its menu button; opened again it is the plain equipment window.
        Assert.Equal("すてる (color #808080FF)", Shown(Run(s, "tap ItemButton", "tap ItemButton", "tap ItemChangeButton2"), "EquipDisposeButtonText"));
    }

    [Fact]
    public void FloorGivesCrystalsOrATrapThatHitsUnlessAvoided()
    {
        GameSession s = Enter(2);
        // Seed 2 finds one crystal: 20 + 1 = 21.
        string screen = Press(s, "Floor", "wait 3");
        Assert.Equal("クリスタルを　1こ　みつけた！", Shown(screen, "MainText"));
        Assert.Equal("21", Shown(screen, "cristalText"));

        s = Enter(1);
        screen = Press(s, "Floor", "wait 3");
        // Seed 1 springs the trap for 5 damage, so 25 - 5 = 20.
        Assert.Equal("Heroは　5の　ダメージを　うけた！", Shown(screen, "MainText"));
        Assert.Equal("20/25", Shown(screen, "hpRatio"));

        s = Enter(5);
        screen = Press(s, "Floor", "wait 3");
        // Seed 5 dodges the trap, and HP stays at 25/25.
        Assert.Equal("Heroは　わなを　うまく　よけた！", Shown(screen, "MainText"));
        Assert.Equal("25/25", Shown(screen, "hpRatio"));
    }
}

/// <summary>
/// Chests are raised directly or drawn from a step (seeds 9 and 15). Each test then follows one of
/// the chest's branches.
/// </summary>
public class FieldTreasureTests
{
    /// <summary>Raises a chest as the lottery hands it over and opens it.</summary>
    private static string Open(GameSession s, string wait = "wait 0.5")
    {
        // Opening uses the left button, and the short default wait stops at the first message
        // about the contents.
        return Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", wait);
    }

    [Fact]
    public void ChestFoundWalkingGivesEquipmentIntoTheBag()
    {
        // Seed 9 draws a chest from a real step.
        GameSession s = Enter(9);
        string screen = Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("たからばこを　みつけた！", Shown(screen, "MainText"));
        Assert.Equal("むしする", Shown(screen, "TresureButton_RText"));
        screen = Run(s, "tap TresureButton_L", "wait 0.5");
        Assert.Equal("たからばこの　なかに　ショートソードが　はいっていた！", Shown(screen, "MainText"));
        Assert.Equal("[Equip102]", Shown(screen, "Equip"));
        screen = Run(s, "wait 3");
        Assert.Equal("ショートソードを　てに　いれた！", Shown(screen, "MainText"));
        // After the wait, the sword is stored as "102:0". The number after the colon is 0 here and
        // 1 for the "+1" ring in CrystalChestCostsFiveForEquipmentOneRarityUp.
        Assert.Equal("102:0", SavedText("EquipLoad.DataList"));
        Assert.Equal("どうする？", Shown(Run(s, "wait 3"), "MainText"));
    }

    [Fact]
    public void IgnoredChestIsLeftBehind()
    {
        GameSession s = Enter(2);
        // The right button ignores the chest.
        string screen = Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_R", "wait 0.5");
        Assert.Equal("たからばこを　あきらめた。", Shown(screen, "MainText"));
        Assert.Equal("どうする？", Shown(Run(s, "wait 2"), "MainText"));
        // The item list stays an empty string, so nothing was added.
        Assert.Equal("", SavedText("ItemLoad.DataList"));
    }

    [Fact]
    public void ChestHoldsAnItemOrGoldOrAMimic()
    {
        GameSession s = Enter(2);
        Assert.Equal("[Item001]", Shown(Open(s, "wait 3"), "Item"));
        // Item 001 is stored as "1" in the item list.
        Assert.Equal("1", SavedText("ItemLoad.DataList"));

        // The gold is added at once and only once; the "take" button that shows with it changes nothing.
        s = Enter(8);
        string screen = Open(s);
        Assert.Equal("10Gを　てに　いれた！", Shown(screen, "MainText"));
        // 30 + 10 = 40.
        Assert.Equal("40", Shown(screen, "goldText"));
        Assert.Equal("40", Shown(Run(s, "wait 3"), "goldText"));

        s = Enter(35);
        screen = Open(s);
        // Seed 35 makes the chest a mimic, shown as Monster190.
        Assert.Equal("[Monster190]", Shown(screen, "Monster"));
    }

    [Fact]
    public void TrapFailureExplodesOrPoisons()
    {
        GameSession s = Enter(7);
        string screen = Open(s);
        // Seed 7's chest is trapped, and the left trap button tries to disarm it.
        screen = Run(s, "tap TrapButton_L", "wait 0.5");
        // The expected "\\n" is a backslash followed by n, as the dump prints it, not a line
        // break.
        Assert.Equal("かいじょに　しっぱい！\\nたからばこが　ばくはつした！", Shown(screen, "MainText"));
        screen = Run(s, "wait 1.5");
        Assert.Equal("Heroは　10の　ダメージを　うけた！", Shown(screen, "MainText"));
        // The explosion does 10 damage, so 25 - 10 = 15.
        Assert.Equal("15/25", Shown(screen, "hpRatio"));

        s = Enter(1);
        screen = Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_L", "wait 1.5");
        Assert.Equal("Heroは　どくに　おかされた！", Shown(screen, "MainText"));
        Run(s, "wait 2");
        // The poison flag is checked only after the event's further wait.
        Assert.Equal(1, Saved("PlayerData.IsPoision"));
    }

    [Fact]
    public void TrapClearedGivesTheContentsOrIsGivenUp()
    {
        // Agi 600 with seed 16 makes the disarm succeed, and the sword then reaches the equipment
        // list.
        GameSession s = Enter(16, ("PlayerData.PlayerAgi", 600));
        string screen = Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_L", "wait 0.5");
        Assert.Equal("わなを　かいじょした！\\nショートソードが　はいっていた！", Shown(screen, "MainText"));
        Run(s, "wait 3");
        Assert.Equal("102:0", SavedText("EquipLoad.DataList"));

        s = Enter(7);
        // Giving up on the trap returns to the field with no damage.
        screen = Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_R", "wait 2");
        Assert.Equal("どうする？", Shown(screen, "MainText"));
        Assert.Equal("25/25", Shown(screen, "hpRatio"));
    }

    [Fact]
    public void CrystalChestCostsFiveForEquipmentOneRarityUp()
    {
        // Seed 15 draws a chest that opens with crystals.
        GameSession s = Enter(15);
        string screen = Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("クリスタルで　あける", Shown(screen, "TresureButton_LText"));
        screen = Run(s, "tap TresureButton_L", "wait 3");
        Assert.Equal("毒除けの指輪+1を　てに　いれた！", Shown(screen, "MainText"));
        // Opening costs 5 crystals (20 - 5 = 15). The ring is stored as "242:1", which matches the
        // "+1" in its name.
        Assert.Equal("15", Shown(screen, "cristalText"));
        Assert.Equal("242:1", SavedText("EquipLoad.DataList"));
    }

    [Fact]
    public void CrystalChestWithoutEnoughCrystalsOffersTheShopThenReturns()
    {
        // Four crystals are one fewer than the 5 needed.
        GameSession s = Enter(15, ("PlayerData.CristalCount", 4));
        string screen = Run(s, "tap NormalButton_L", "wait 3", "tap TresureButton_L", "wait 0.5");
        Assert.Equal("クリスタルが　たりない！", Shown(screen, "MainText"));
        Assert.Equal("クリスタルを　かう", Shown(screen, "ItemGetButtonText"));
        // While the shop offer shows, the chest button is blocked, so s.Do is used to read the
        // refusal.
        Assert.StartsWith("! blocked by", s.Do("tap TresureButton_L"));
        screen = Run(s, "tap ItemGetButton");
        // The 30-crystal choice is drawn in green.
        Assert.Equal("クリスタル　30こ (color #00FF00FF)", Shown(screen, "StoneBuyChoice01"));

        // Closed unpaid: the chest still waits for crystals.
        screen = Run(s, "tap StoneCancelButton", "wait 0.5");
        Assert.Equal("クリスタルが　たりない！", Shown(screen, "MainText"));

        // The purchase is paid before it starts, so the buy below adds its crystals in this test.
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchaseForTest();
        Run(s, "tap ItemGetButton", "tap StoneBuy01", "tap StoneAddButton", "wait 1");
        screen = Run(s, "tap StoneCancelButton", "wait 1");
        // 4 + 30 = 34, the offer button is gone, and the chest opens with crystals again.
        Assert.Equal("34", Shown(screen, "cristalText"));
        Assert.Equal("クリスタルで　あける", Shown(screen, "TresureButton_LText"));
        Assert.Null(Shown(screen, "ItemGetButtonText"));
        screen = Run(s, "tap TresureButton_L", "wait 3");
        // 34 - 5 = 29.
        Assert.Equal("29", Shown(screen, "cristalText"));
    }

    [Fact]
    public void FullBagIsOrganizedAndThePickUpRetried()
    {
        // Thirty copies of item 2 fill the bag, so the item from seed 2's chest cannot be taken.
        string full = string.Join(",", Enumerable.Repeat("2", 30));
        GameSession s = Enter(2, ("ItemLoad.DataList", full));
        string screen = Open(s, "wait 3");
        Assert.Equal("せいりする", Shown(screen, "ItemGetButtonText"));
        Assert.StartsWith("! blocked by", s.Do("tap TresureButton_L"));
        screen = Run(s, "tap ItemGetButton", "wait 0.5");
        // The dispose button stays greyed until a slot is chosen.
        Assert.Equal("すてる (color #808080FF)", Shown(screen, "DisposeButtonText"));

        // Closing with the bag still full keeps the item waiting.
        screen = Run(s, "tap ItemButton", "wait 0.5");
        Assert.Equal("もちものが　いっぱいだ。\\nもちものを　せいりしますか？", Shown(screen, "MainText"));

        // The first slot is chosen, disposed of and confirmed, and closing the bag retries the
        // pick-up.
        screen = Run(s, "tap ItemGetButton", "tap Item1_0", "tap DisposeButton", "tap ItemConfirmButton_L", "tap ItemButton", "wait 0.5");
        Assert.Equal("薬草を　てに　いれた！", Shown(screen, "MainText"));
        // The herb (item 1) goes to the end of the list, replacing the disposed item 2, so the bag
        // still holds 30 entries.
        Assert.EndsWith(",2,1", SavedText("ItemLoad.DataList"));
        Assert.Equal(30, SavedText("ItemLoad.DataList").Split(',').Length);
    }
}

/// <summary>
/// Covers the walk shop's stock, buying, the refusals, and selling worn equipment.
/// </summary>
public class FieldShopTests
{
    [Fact]
    public void ShopSellsSixItemsAndSixPiecesAndBuysWithEnoughGold()
    {
        // Seed 47 draws the shop from a real step.
        GameSession s = Enter(47, ("PlayerData.GoldCount", 100));
        string screen = Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("たちさる", Shown(screen, "ShopButton_RText"));
        screen = Run(s, "tap ShopButton_L", "wait 1");
        Assert.Equal("でる", Shown(screen, "ShopButton_RText"));
        // Six items sit in column 2 and six pieces of equipment in column 3.
        for (int i = 1; i <= 6; i++)
        {
            Assert.StartsWith("[Item0", Shown(screen, "Item" + i + "_2"));
            Assert.StartsWith("[Equip", Shown(screen, "Equip" + i + "_3"));
        }
        screen = Run(s, "tap Equip1_3");
        Assert.Contains("50G", Shown(screen, "textItemDescription"));
        Assert.Contains("速<color=#20ff20>1</color>", Shown(screen, "textItemDescription"));
        screen = Run(s, "tap ShopButton_L", "wait 1");
        Assert.Equal("「まいど　ありがとう！」", Shown(screen, "textItemDescription"));
        // 100 - 50 = 50, and the sold slot vanishes from the dump.
        Assert.Equal("50", Shown(screen, "goldText"));
        Assert.Null(Shown(screen, "Equip1_3"));
        Assert.Equal("240:0", SavedText("EquipLoad.DataList"));
        screen = Run(s, "tap ShopButton_R", "wait 0.5");
        Assert.Equal("「また　きておくれ」", Shown(screen, "MainText"));
        Assert.Equal("どうする？", Shown(Run(s, "wait 2"), "MainText"));
    }

    [Fact]
    public void BuyingIsRefusedWithoutGoldOrWithAFullBag()
    {
        GameSession s = Enter(1, ("PlayerData.GoldCount", 40));
        string screen = Run(s, "call ShopEvent.ShopEventRaise", "tap ShopButton_L", "tap Equip1_3");
        // With 40 gold, the buy button is not interactable for the chosen piece, so gold stays at
        // 40.
        Assert.Equal("! not interactable: ShopButton_L", s.Do("tap ShopButton_L"));
        Assert.Equal("40", Shown(s.Screen(), "goldText"));

        string full = string.Join(",", Enumerable.Repeat("2", 30));
        s = Enter(1, ("PlayerData.GoldCount", 1000), ("ItemLoad.DataList", full));
        // The bag is full, so buying an item is refused: the 1000 gold and the item both remain.
        screen = Run(s, "call ShopEvent.ShopEventRaise", "tap ShopButton_L", "tap Item1_2", "tap ShopButton_L", "wait 1");
        Assert.Equal("もちものが　いっぱいだ！", Shown(screen, "textItemDescription"));
        Assert.Equal("1000", Shown(screen, "goldText"));
        Assert.NotNull(Shown(screen, "Item1_2"));
    }

    [Fact]
    public void AnEmptyWornSlotIsNotSoldButTheWornClubIs()
    {
        GameSession s = Enter(47, ("PlayerData.GoldCount", 100));
        // In sell mode, on the second equipment page, the empty worn slot is selected.
        Run(s, "tap NormalButton_L", "wait 3", "tap ShopButton_L", "wait 1", "tap SellButton", "tap ItemChangeButton2", "tap Equip2_0");
        Assert.Equal("! not interactable: EquipButton", s.Do("tap EquipButton"));
        string screen = Run(s, "tap Equip1_0", "tap EquipButton");
        Assert.Equal("「まいど　ありがとう！」", Shown(screen, "EquipWindow/textItemDescription"));
        // Selling the worn club adds 8 gold (100 + 8 = 108).
        Assert.Equal("108", Shown(screen, "goldText"));
    }
}

/// <summary>
/// Stages 9, 11 and 8 each start differently from a normal walk.
/// </summary>
public class FieldSpecialStageTests
{
    [Fact]
    public void ArenaRaisesItsEventAtOnceWithATurnCounter()
    {
        // On stage 9, the event is raised on entry, and turn 4 is shown in the turn counter.
        GameSession s = Enter(3, ("PlayerData.StageNumber", 9), ("PlayerData.PlayerTurn", 4));
        string screen = Run(s, "wait 1");
        Assert.Equal("[Background10]", Shown(screen, "BackGround"));
        Assert.Equal("4ターン目", Shown(screen, "turnCount"));
        Assert.Equal("0", Shown(screen, "meterText"));
        Assert.StartsWith("[Monster9", Shown(screen, "Monster"));
        Assert.Equal("ワープ", Shown(screen, "BattleButton_RText"));
        // The meter shows 0 while MeterCount is already saved as 10.
        Assert.Equal(10, Saved("PlayerData.MeterCount"));
    }

    [Fact]
    public void BlackKnightStageStartsItsBattle()
    {
        GameSession s = Enter(3, ("PlayerData.StageNumber", 11));
        string screen = Run(s, "wait 1");
        Assert.Equal("[Monster999]", Shown(screen, "Monster"));
        // On stage 11, Monster999's message mentions 20 turns, and the right button becomes the
        // retreat.
        Assert.Contains("20ターン", Shown(screen, "MainText"));
        Assert.Equal("てったい", Shown(screen, "BattleButton_RText"));
        Assert.Null(Shown(screen, "NormalButton_LText"));
    }

    [Fact]
    public void JapanStageHasItsExitButtonAndPaysInKoban()
    {
        GameSession s = Enter(23, ("PlayerData.StageNumber", 8));
        string screen = Run(s, "wait 2");
        // The scene command returns the scene name rather than "", so it goes through s.Do.
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Equal("[Background08_3]", Shown(screen, "BackGround"));
        // On stage 8 the right field button is the exit instead of the warp.
        Assert.Equal("でる", Shown(screen, "NormalButton_RText"));
        screen = Run(s, "tap NormalButton_L", "wait 3");
        screen = Run(s, "tap RandomButton_L", "wait 2.5");
        Assert.Equal("こばんを　10まい　みつけた！", Shown(screen, "MainText"));
        Assert.Equal("[Koban]", Shown(screen, "Gold"));
        // Seed 23 draws an event that gives 10 koban. The Gold object shows the koban sprite, and
        // goldText reads 10.
        Assert.Equal("10", Shown(screen, "goldText"));
        // After the wait, the Gold object is removed from the dump.
        Assert.Null(Shown(Run(s, "wait 3"), "Gold"));
    }
}
