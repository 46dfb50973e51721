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

public class FieldRandomEventTests
{
    /// <summary>Raises the random event as the lottery hands it over, presses the left button and waits.</summary>
    private static string Press(GameSession s, string type, string wait = "wait 2.5")
    {
        return Field.Run(s, "call RandomEvent.RandomEventRaise " + type, "tap RandomButton_L", wait);
    }

    [Fact]
    public void PotionSellerLevelsUpThenTheWarpWindowOpens()
    {
        GameSession s = Field.Enter(37);
        string screen = Field.Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("あやしい　くすりうりが　いる。\\n「レベルが　あがる　くすりだよ。3Gで　どうだい？」", Field.Shown(screen, "MainText"));
        screen = Field.Run(s, "tap RandomButton_L", "wait 2.5");
        Assert.Equal("Heroの　レベルが　あがった！", Field.Shown(screen, "MainText"));
        Assert.Equal("27", Field.Shown(screen, "goldText"));
        Assert.Equal("2", Field.Shown(screen, "lvText"));
        screen = Field.Run(s, "wait 2");
        Assert.Equal("どうする？", Field.Shown(screen, "MainText"));
        Assert.Null(Field.Shown(screen, "RandomButton_LText"));
        screen = Field.Run(s, "tap NormalButton_R");
        Assert.Equal("はじまりの洞窟", Field.Shown(screen, "Stage_01name"));
        Assert.Equal("ワープ", Field.Shown(screen, "WarpButtonText"));
    }

    [Fact]
    public void PotionRefusedWithoutMoneyCancelledOrPaidForNothing()
    {
        GameSession s = Field.Enter(1, ("PlayerData.GoldCount", 2));
        string screen = Press(s, "Powerup", "wait 1");
        Assert.Equal("「おかねが　たりないようだね」", Field.Shown(screen, "MainText"));
        Assert.Equal("2", Field.Shown(screen, "goldText"));

        s = Field.Enter(1, ("PlayerData.GoldCount", 100));
        screen = Field.Run(s, "call RandomEvent.RandomEventRaise Powerup", "tap RandomButton_R", "wait 0.5");
        Assert.Equal("「そうかい。また　おいで」", Field.Shown(screen, "MainText"));
        Assert.Equal("100", Field.Shown(screen, "goldText"));

        // Seed 5 misses the 90% roll: the price is paid, the level stays.
        s = Field.Enter(5, ("PlayerData.GoldCount", 100));
        screen = Press(s, "Powerup");
        Assert.Equal("なにも　おこらなかった……", Field.Shown(screen, "MainText"));
        Assert.Equal("97", Field.Shown(screen, "goldText"));
        Assert.Equal("1", Field.Shown(screen, "lvText"));
    }

    [Fact]
    public void InnAsksThePriceThenYesPaysAndRests()
    {
        GameSession s = Field.Enter(1, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        string screen = Press(s, "Heal", "wait 0.5");
        Assert.Equal("「やどだいは　20Gだ。\\nはらって　いくかい？」", Field.Shown(screen, "MainText"));
        Assert.Equal("はい", Field.Shown(screen, "RandomButton_LText"));
        Assert.Equal("いいえ", Field.Shown(screen, "RandomButton_RText"));
        screen = Field.Run(s, "tap RandomButton_L", "wait 2.5");
        Assert.Equal("ぐっすり　ねむって　HPが　かいふくした！", Field.Shown(screen, "MainText"));
        Assert.Equal("80", Field.Shown(screen, "goldText"));
        Assert.Equal("25/25", Field.Shown(screen, "hpRatio"));
    }

    [Fact]
    public void InnNoRestsForFreeButMayLoseHalfTheGold()
    {
        GameSession s = Field.Enter(1, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        string screen = Field.Run(s, "call RandomEvent.RandomEventRaise Heal", "tap RandomButton_L", "tap RandomButton_R", "wait 2.5");
        Assert.Equal("100", Field.Shown(screen, "goldText"));
        Assert.Equal("25/25", Field.Shown(screen, "hpRatio"));

        s = Field.Enter(5, ("PlayerData.GoldCount", 100), ("PlayerData.PlayerHp", 5));
        screen = Field.Run(s, "call RandomEvent.RandomEventRaise Heal", "tap RandomButton_L", "tap RandomButton_R", "wait 2.5");
        Assert.Equal("ねている　あいだに　おかねを　ぬすまれた！", Field.Shown(screen, "MainText"));
        Assert.Equal("50", Field.Shown(screen, "goldText"));
        Assert.Equal("5/25", Field.Shown(screen, "hpRatio"));
    }

    [Fact]
    public void ChaserTurnsOutABattle()
    {
        GameSession s = Field.Enter(1);
        string screen = Press(s, "Chase", "wait 0.5");
        Assert.StartsWith("[Monster12", Field.Shown(screen, "Monster"));
        Assert.Equal("にげる", Field.Shown(screen, "BattleButton_RText"));
    }

    [Fact]
    public void DevilStatueTakesHalfTheHpThenLevelsCardsOrCurses()
    {
        GameSession s = Field.Enter(1);
        string before = Field.Shown(s.Screen(), "card0");
        string screen = Press(s, "Devilstatue");
        Assert.Equal("てふだの　カードが　レベルアップした！", Field.Shown(screen, "MainText"));
        Assert.Equal("13/25", Field.Shown(screen, "hpRatio"));
        Assert.Equal(before.Replace("[Card1", "[Card2"), Field.Shown(screen, "card0"));

        s = Field.Enter(5);
        screen = Press(s, "Devilstatue");
        Assert.Equal("のろいを　うけて　しまった！", Field.Shown(screen, "MainText"));
        Field.Run(s, "wait 2");
        Assert.Equal(1, Field.Saved("PlayerData.IsCurse"));
    }

    [Fact]
    public void GodStatueCuresLevelsUpOrSendsTheGoddess()
    {
        GameSession s = Field.Enter(1, ("PlayerData.IsPoision", 1));
        string screen = Press(s, "Godstatue");
        Assert.Equal("あたたかい　ひかりに　つつまれ\\nからだが　すっかり　かいふくした！", Field.Shown(screen, "MainText"));
        Assert.Equal("どうする？", Field.Shown(Field.Run(s, "wait 3.5"), "MainText"));
        Assert.Equal(0, Field.Saved("PlayerData.IsPoision"));

        s = Field.Enter(5, ("PlayerData.PlayerHp", 5));
        screen = Press(s, "Godstatue");
        Assert.Equal("まばゆい　ひかりに　つつまれた！\\nHeroの　レベルが　あがった！", Field.Shown(screen, "MainText"));
        Assert.Equal("2", Field.Shown(screen, "lvText"));

        s = Field.Enter(6);
        screen = Press(s, "Godstatue");
        Assert.Equal("[Monster181]", Field.Shown(screen, "Monster"));
        Assert.Equal("にげる", Field.Shown(screen, "BattleButton_RText"));
    }

    [Fact]
    public void CemeteryGivesGoldCrystalsOrAnAccessory()
    {
        GameSession s = Field.Enter(3, ("PlayerData.GoldCount", 100));
        Assert.Equal("120", Field.Shown(Press(s, "Cemetary"), "goldText"));

        s = Field.Enter(5);
        Assert.Equal("22", Field.Shown(Press(s, "Cemetary"), "cristalText"));

        s = Field.Enter(37);
        string screen = Press(s, "Cemetary", "wait 5");
        Assert.Equal("木のお守りを　てに　いれた！", Field.Shown(screen, "MainText"));
        Assert.Contains("241:0", Field.SavedText("EquipLoad.DataList"));
    }

    [Fact]
    public void CemeteryCanRaiseAMonster()
    {
        GameSession s = Field.Enter(2);
        string screen = Press(s, "Cemetary");
        Assert.Equal("[Monster140]", Field.Shown(screen, "Monster"));
        Assert.Equal("はかばから　洞窟グールが　はいでてきた！", Field.Shown(screen, "MainText"));
    }

    [Fact]
    public void BlacksmithForgesInTheEquipmentWindowOrIsLeft()
    {
        GameSession s = Field.Enter(1);
        string screen = Press(s, "Blacksmith", "wait 0.5");
        Assert.Equal("たのむ", Field.Shown(screen, "EquipButtonText"));
        screen = Field.Run(s, "tap Equip1_0", "tap EquipButton", "wait 1");
        Assert.Contains("こん棒の　きょうかちが　+", Field.Shown(screen, "MainText"));
        Assert.Equal("19", Field.Shown(screen, "cristalText"));
        screen = Field.Run(s, "tap RandomButton_R", "wait 1.5");
        Assert.Equal("どうする？", Field.Shown(screen, "MainText"));
        Assert.Equal("すてる", Field.Shown(Field.Run(s, "tap ItemButton", "tap ItemChangeButton2"), "EquipDisposeButtonText"));
    }

    [Fact]
    public void FloorGivesCrystalsOrATrapThatHitsUnlessAvoided()
    {
        GameSession s = Field.Enter(2);
        string screen = Press(s, "Floor", "wait 3");
        Assert.Equal("クリスタルを　1こ　みつけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("21", Field.Shown(screen, "cristalText"));

        s = Field.Enter(1);
        screen = Press(s, "Floor", "wait 3");
        Assert.Equal("Heroは　5の　ダメージを　うけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("20/25", Field.Shown(screen, "hpRatio"));

        s = Field.Enter(5);
        screen = Press(s, "Floor", "wait 3");
        Assert.Equal("Heroは　わなを　うまく　よけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("25/25", Field.Shown(screen, "hpRatio"));
    }
}

public class FieldTreasureTests
{
    /// <summary>Raises a chest as the lottery hands it over and opens it.</summary>
    private static string Open(GameSession s, string wait = "wait 0.5")
    {
        return Field.Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", wait);
    }

    [Fact]
    public void ChestFoundWalkingGivesEquipmentIntoTheBag()
    {
        GameSession s = Field.Enter(9);
        string screen = Field.Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("たからばこを　みつけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("むしする", Field.Shown(screen, "TresureButton_RText"));
        screen = Field.Run(s, "tap TresureButton_L", "wait 0.5");
        Assert.Equal("たからばこの　なかに　ショートソードが　はいっていた！", Field.Shown(screen, "MainText"));
        Assert.Equal("[Equip102]", Field.Shown(screen, "Equip"));
        screen = Field.Run(s, "wait 3");
        Assert.Equal("ショートソードを　てに　いれた！", Field.Shown(screen, "MainText"));
        Assert.Equal("102:0", Field.SavedText("EquipLoad.DataList"));
        Assert.Equal("どうする？", Field.Shown(Field.Run(s, "wait 3"), "MainText"));
    }

    [Fact]
    public void IgnoredChestIsLeftBehind()
    {
        GameSession s = Field.Enter(2);
        string screen = Field.Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_R", "wait 0.5");
        Assert.Equal("たからばこを　あきらめた。", Field.Shown(screen, "MainText"));
        Assert.Equal("どうする？", Field.Shown(Field.Run(s, "wait 2"), "MainText"));
        Assert.Equal("", Field.SavedText("ItemLoad.DataList"));
    }

    [Fact]
    public void ChestHoldsAnItemOrGoldOrAMimic()
    {
        GameSession s = Field.Enter(2);
        Assert.Equal("[Item001]", Field.Shown(Open(s, "wait 3"), "Item"));
        Assert.Equal("1", Field.SavedText("ItemLoad.DataList"));

        // The gold is added at once and only once; the "take" button that shows with it changes nothing.
        s = Field.Enter(8);
        string screen = Open(s);
        Assert.Equal("10Gを　てに　いれた！", Field.Shown(screen, "MainText"));
        Assert.Equal("40", Field.Shown(screen, "goldText"));
        Assert.Equal("40", Field.Shown(Field.Run(s, "wait 3"), "goldText"));

        s = Field.Enter(35);
        screen = Open(s);
        Assert.Equal("[Monster190]", Field.Shown(screen, "Monster"));
        Assert.Equal("たからばこは　洞窟ミミックだった！", Field.Shown(screen, "MainText"));
    }

    [Fact]
    public void TrapFailureExplodesOrPoisons()
    {
        GameSession s = Field.Enter(7);
        string screen = Open(s);
        Assert.Equal("たからばこに　わなが　しかけられている！", Field.Shown(screen, "MainText"));
        Assert.Equal("あきらめる", Field.Shown(screen, "TrapButton_RText"));
        screen = Field.Run(s, "tap TrapButton_L", "wait 0.5");
        Assert.Equal("かいじょに　しっぱい！\\nたからばこが　ばくはつした！", Field.Shown(screen, "MainText"));
        screen = Field.Run(s, "wait 1.5");
        Assert.Equal("Heroは　10の　ダメージを　うけた！", Field.Shown(screen, "MainText"));
        Assert.Equal("15/25", Field.Shown(screen, "hpRatio"));

        s = Field.Enter(1);
        screen = Field.Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_L", "wait 1.5");
        Assert.Equal("Heroは　どくに　おかされた！", Field.Shown(screen, "MainText"));
        Field.Run(s, "wait 2");
        Assert.Equal(1, Field.Saved("PlayerData.IsPoision"));
    }

    [Fact]
    public void TrapClearedGivesTheContentsOrIsGivenUp()
    {
        GameSession s = Field.Enter(16, ("PlayerData.PlayerAgi", 600));
        string screen = Field.Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_L", "wait 0.5");
        Assert.Equal("わなを　かいじょした！\\nショートソードが　はいっていた！", Field.Shown(screen, "MainText"));
        Field.Run(s, "wait 3");
        Assert.Equal("102:0", Field.SavedText("EquipLoad.DataList"));

        s = Field.Enter(7);
        screen = Field.Run(s, "call TresureEvent.TresureEventRaise", "tap TresureButton_L", "tap TrapButton_R", "wait 2");
        Assert.Equal("どうする？", Field.Shown(screen, "MainText"));
        Assert.Equal("25/25", Field.Shown(screen, "hpRatio"));
    }

    [Fact]
    public void CrystalChestCostsFiveForEquipmentOneRarityUp()
    {
        GameSession s = Field.Enter(15);
        string screen = Field.Run(s, "tap NormalButton_L", "wait 3");
        Assert.Equal("クリスタルで　あける", Field.Shown(screen, "TresureButton_LText"));
        screen = Field.Run(s, "tap TresureButton_L", "wait 3");
        Assert.Equal("毒除けの指輪+1を　てに　いれた！", Field.Shown(screen, "MainText"));
        Assert.Equal("15", Field.Shown(screen, "cristalText"));
        Assert.Equal("242:1", Field.SavedText("EquipLoad.DataList"));
    }

    [Fact]
    public void CrystalChestWithoutEnoughCrystalsOffersTheShopThenReturns()
    {
        GameSession s = Field.Enter(15, ("PlayerData.CristalCount", 4));
        string screen = Field.Run(s, "tap NormalButton_L", "wait 3", "tap TresureButton_L", "wait 0.5");
        Assert.Equal("クリスタルが　たりない！", Field.Shown(screen, "MainText"));
        Assert.Equal("クリスタルを　かう", Field.Shown(screen, "ItemGetButtonText"));
        screen = Field.Run(s, "tap ItemGetButton");
        Assert.Equal("クリスタル　30こ", Field.Shown(screen, "StoneBuyChoice01"));

        // Closed unpaid: the chest still waits for crystals.
        screen = Field.Run(s, "tap StoneCancelButton", "wait 0.5");
        Assert.Equal("クリスタルが　たりない！", Field.Shown(screen, "MainText"));

        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchaseForTest();
        Field.Run(s, "tap ItemGetButton", "tap StoneBuy01", "tap StoneAddButton", "wait 1");
        screen = Field.Run(s, "tap StoneCancelButton", "wait 1");
        Assert.Equal("34", Field.Shown(screen, "cristalText"));
        Assert.Equal("クリスタルで　あける", Field.Shown(screen, "TresureButton_LText"));
        Assert.Null(Field.Shown(screen, "ItemGetButtonText"));
        screen = Field.Run(s, "tap TresureButton_L", "wait 3");
        Assert.Equal("29", Field.Shown(screen, "cristalText"));
    }

    [Fact]
    public void FullBagIsOrganizedAndThePickUpRetried()
    {
        string full = string.Join(",", Enumerable.Repeat("2", 30));
        GameSession s = Field.Enter(2, ("ItemLoad.DataList", full));
        string screen = Open(s, "wait 3");
        Assert.Equal("もちものが　いっぱいだ。\\nもちものを　せいりしますか？", Field.Shown(screen, "MainText"));
        Assert.Equal("せいりする", Field.Shown(screen, "ItemGetButtonText"));
        screen = Field.Run(s, "tap ItemGetButton", "wait 0.5");
        Assert.Equal("すてる", Field.Shown(screen, "DisposeButtonText"));

        // Closing with the bag still full keeps the item waiting.
        screen = Field.Run(s, "tap ItemButton", "wait 0.5");
        Assert.Equal("もちものが　いっぱいだ。\\nもちものを　せいりしますか？", Field.Shown(screen, "MainText"));

        screen = Field.Run(s, "tap ItemGetButton", "tap Item1_0", "tap DisposeButton", "tap ItemConfirmButton_L", "tap ItemButton", "wait 0.5");
        Assert.Equal("薬草を　てに　いれた！", Field.Shown(screen, "MainText"));
        Assert.EndsWith(",2,1", Field.SavedText("ItemLoad.DataList"));
        Assert.Equal(30, Field.SavedText("ItemLoad.DataList").Split(',').Length);
    }
}
