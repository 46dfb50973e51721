using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

/// <summary>Shared steps of the title tests.</summary>
public static class TitleRun
{
    /// <summary>Carries out the commands in turn and fails on any exception the game printed.</summary>
    public static string Do(GameSession s, params string[] commands)
    {
        string all = "";
        foreach (string c in commands)
        {
            all += Play.Do(s, c) + "\n";
        }
        Assert.DoesNotContain("! exception", all);
        return all;
    }

    /// <summary>What the engine prints on its own channel (OpenURL, the leaderboard) while the commands run.</summary>
    public static string Printed(GameSession s, params string[] commands)
    {
        TextWriter old = EngineHost.Out;
        StringWriter w = new StringWriter();
        EngineHost.Out = w;
        try
        {
            Do(s, commands);
        }
        finally
        {
            EngineHost.Out = old;
        }
        return w.ToString();
    }

    public static Text Label(string name)
    {
        return GameObject.Find(name).GetComponent<Text>();
    }
}

/// <summary>Jobs 1, 7-12: the title's own panels.</summary>
public class TitleScreenTests
{
    [Fact]
    public void StartShowsLabelsVersionAndGreysChallengesUntilTheTutorialIsPassed()
    {
        GameSession s = Play.New();
        Assert.Equal("", s.StartMessages);
        string screen = s.Screen();
        Assert.Contains("textNormal: ノーマル", screen);
        Assert.Contains("Ranking/textRanking: ランキング", screen);
        Assert.Equal(Color.gray, TitleRun.Label("textChallengeJapanStage").color);
        Assert.Equal("! not hittable: textChallengeBlackKnight", s.Do("tap textChallengeBlackKnight"));

        s = Play.Returning();
        Assert.Equal(Color.white, TitleRun.Label("textChallengeBlackKnight").color);
        TitleRun.Do(s, "tap textChallengeBlackKnight");
        Assert.Contains("textChallengeDesc: やみの　きしに", s.Screen());
    }

    [Fact]
    public void BetaSaveInTheReleaseBuildShowsTheResetPanelWhichWipesBothStores()
    {
        // With the beta box on (the default) the same save is a normal one.
        Assert.Equal("! inactive: BetaReset", Play.Returning(1, ("PlayerData.PlayerHp", 20)).Do("tap BetaReset"));
        SceneBuilder.BetaVersion = false;
        try
        {
            string dir = Play.NewSaveDir();
            EngineHost.PersistentDataPath = dir;
            UnityEngine.PlayerPrefs.SetInt("PlayerData.PlayerLv", 9);
            UnityEngine.PlayerPrefs.SetString("PlayerData.AppVersion", "0.9");
            UnityEngine.PlayerPrefs.Save();
            Prefs.SetInt("PlayerData.PlayerHp", 20);
            Prefs.SetString("PlayerData.PlayerName", "Beta");
            Prefs.Save();
            GameSession s = GameSession.Start(dir, 1);
            Assert.DoesNotContain("textNormal", s.Screen());
            TitleRun.Do(s, "tap BetaReset", "wait 1");
            Assert.Equal("TitleScene", s.Do("scene"));
            Assert.Contains("textNormal: ノーマル", s.Screen());
            Assert.False(UnityEngine.PlayerPrefs.HasKey("PlayerData.PlayerLv"));
            Assert.NotEqual("Beta", Prefs.GetString("PlayerData.PlayerName"));
            Assert.False(Prefs.HasKey("PlayerData.PlayerHp"));
        }
        finally
        {
            SceneBuilder.BetaVersion = true;
        }
    }

    [Fact]
    public void InformationStaffPrivacyAndStoryFromTheTitleEndAtTheTitle()
    {
        GameSession s = Play.Returning();
        TitleRun.Do(s, "tap Info", "tap StaffButton");
        Assert.Contains("Staff/textStaffCredit: スタッフ", s.Screen());
        Assert.StartsWith("! blocked by CanvasTitle/Staff", s.Do("tap StoryButton"));
        TitleRun.Do(s, "tap BackStaff");
        Assert.DoesNotContain("textStaffCredit", s.Screen());
        Assert.Contains("Information/StoryButton/textStory: ストーリー", s.Screen());
        string url = TitleRun.Printed(s, "tap PrivacyPolicy");
        Assert.StartsWith("OpenURL: http", url);

        TitleRun.Do(s, "tap StoryButton", "wait 2");
        Assert.Equal("StoryScene", s.Do("scene"));
        for (int i = 0; i < 4; i++)
        {
            TitleRun.Do(s, "tap SkipPanel", "wait 2");
        }
        Assert.Contains("STORY_TEXT_05/StoryText: ゆけ　Hero！", s.Screen());
        // The last panel waits for its credits input instead of leaving by itself.
        TitleRun.Do(s, "wait 5");
        Assert.Equal("StoryScene", s.Do("scene"));
        TitleRun.Do(s, "tap CreditsButton", "wait 1");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Contains("textNormal: ノーマル", s.Screen());
    }

    [Fact]
    public void HowToPagesOpenOverTheTitleSwitchAndClose()
    {
        GameSession s = Play.Returning();
        TitleRun.Do(s, "tap Tutorial");
        Assert.Contains("HowTo(Clone)/tutorial01: [tutorial01]", s.Screen());
        Assert.StartsWith("! blocked by CanvasTitle/HowTo(Clone)", s.Do("tap Normal"));
        TitleRun.Do(s, "tap tutorial01/ButtonNext", "tap tutorial02/ButtonNext", "tap tutorial03/ButtonNext");
        Assert.Contains("tutorial04: [tutorial04]", s.Screen());
        Assert.DoesNotContain("tutorial03", s.Screen());
        TitleRun.Do(s, "tap tutorial04/ButtonPrev", "tap tutorial03/ButtonPrev");
        Assert.Contains("tutorial02: [tutorial02]", s.Screen());
        TitleRun.Do(s, "tap tutorial02/ButtonPrev");
        Assert.Contains("tutorial01: [tutorial01]", s.Screen());
        TitleRun.Do(s, "tap tutorial01/ButtonClose", "tap Normal");
        Assert.DoesNotContain("HowTo", s.Screen());
        Assert.Contains("StageSelect/Start/textStart: スタート", s.Screen());
    }

    [Fact]
    public void LevelResetClearsRunCardsAndChallengeKeepsGoldShowsToastThenFirstPanel()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 5), ("PlayerData.PlayerLv", 12),
            ("PlayerData.GoldCount", 500), ("JpPlayerData.PlayerLv", 4), ("CardManager.ListCardId", "1,2,3,4,5"));
        TitleRun.Do(s, "tap Info", "tap DataResetButton");
        Assert.Contains("DataReset/textDataResetDesc: データを　リセットしますか？", s.Screen());
        TitleRun.Do(s, "tap DataResetYes", "wait 1.5");
        Assert.Contains("textToastMessage: データを　リセットしました", s.Screen());
        Assert.DoesNotContain("textNormal", s.Screen());
        TitleRun.Do(s, "wait 0.5");
        Assert.DoesNotContain("textToastMessage", s.Screen());
        Assert.Contains("textNormal: ノーマル", s.Screen());
        Assert.Equal(1, Prefs.GetInt("PlayerData.PlayerLv"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
        Assert.Equal(500, Prefs.GetInt("PlayerData.GoldCount"));
        Assert.False(Prefs.HasKey("JpPlayerData.PlayerLv"));
        Assert.Equal("", Prefs.GetString("CardManager.ListCardId"));
    }

    [Fact]
    public void LanguageSwitchRewritesLabelsStageNamesAndMarksTheChoice()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 2));
        TitleRun.Do(s, "tap Language");
        Assert.Equal(Color.green, TitleRun.Label("textLanguageJapanese").color);
        TitleRun.Do(s, "tap LanguageEnglish");
        Assert.Equal(Color.green, TitleRun.Label("textLanguageEnglish").color);
        Assert.Equal(Color.white, TitleRun.Label("textLanguageJapanese").color);
        Assert.Contains("textLanguageSettingTitle: Language settings", s.Screen());
        TitleRun.Do(s, "tap BackLanguageSetting", "tap textChallengeJapanStage");
        Assert.Contains("textNormal: Normal", s.Screen());
        Assert.Contains("UIDialog/Message: Clear Scorching Mine to unlock this stage.", s.Screen());
        TitleRun.Do(s, "tap UIDialog/Button2", "tap Language", "tap LanguageJapanese");
        Assert.Contains("textLanguageSettingTitle: 言語設定", s.Screen());
        TitleRun.Do(s, "tap LanguageEnglish", "tap BackLanguageSetting", "tap Normal", "tap Start", "wait 1");
        Assert.Contains("stagename: Dripping Aqueduct", s.Screen());
    }

    [Fact]
    public void NameFilterMasksAListedWordAsItIsTyped()
    {
        GameSession s = Play.New();
        TitleRun.Do(s, "tap Normal", "tap Start", "type inputField ばかAB");
        Assert.Contains("inputField/Text: **AB", s.Screen());
        TitleRun.Do(s, "type inputField HeroX", "tap NameEntryButton");
        Assert.Equal("HeroX", Prefs.GetString("PlayerData.PlayerName"));
    }
}

/// <summary>Jobs 2 and 13: first start through the story, and the ending.</summary>
public class TitleStoryTests
{
    [Fact]
    public void FirstStartEntersANameWatchesTheStoryAndPlays()
    {
        GameSession s = Play.New();
        TitleRun.Do(s, "tap Normal", "tap Start");
        Assert.Contains("NameEntry/textNameEntryTitle", s.Screen());
        TitleRun.Do(s, "type inputField");
        Assert.Equal("! not interactable: NameEntryButton", s.Do("tap NameEntryButton"));
        TitleRun.Do(s, "type inputField ABCDEFGHIJ");
        Assert.Contains("inputField/Text: ABCDEF", s.Screen());
        TitleRun.Do(s, "tap NameEntryButton", "wait 0.7");
        Assert.Equal("StoryScene", s.Do("scene"));
        Assert.Equal("ABCDEF", Prefs.GetString("PlayerData.PlayerName"));
        // A tap during a fade-in does not skip the panel.
        TitleRun.Do(s, "tap SkipPanel", "wait 2");
        Assert.Contains("STORY_TEXT_01/StoryText", s.Screen());
        TitleRun.Do(s, "tap SkipPanel", "wait 2", "tap SkipPanel", "wait 2");
        Assert.Contains("その　なは　ABCDEF。", s.Screen());
        TitleRun.Do(s, "tap SkipPanel", "wait 2", "tap SkipPanel", "wait 2");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("StatusBar/nameText: ABCDEF", s.Screen());
    }

    [Fact]
    public void EndingLeadsBackToTheTitle()
    {
        GameSession s = Play.InGame(1, ("PlayerData.StageNumber", 6));
        TitleRun.Do(s, "call BattleEvent.DestroyedLastBoss", "wait 1");
        Assert.Equal("EndingScene", s.Do("scene"));
        Assert.Equal("CanvasEnding/EndingButton: (button)", s.Screen());
        TitleRun.Do(s, "tap EndingButton", "wait 1");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Contains("textNormal: ノーマル", s.Screen());
    }
}

/// <summary>Jobs 3-6: where the title sends the player, and the stage it saves.</summary>
public class TitleStageTests
{
    private static int Saved(string key)
    {
        return Prefs.GetInt("PlayerData." + key);
    }

    [Fact]
    public void ContinueGoesToTheGameOrThroughTheJapanTitleOnStage8()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 3));
        TitleRun.Do(s, "tap Normal", "tap Start", "wait 1");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 灼熱の坑道", s.Screen());

        s = Play.Returning(1, ("PlayerData.StageNumber", 8));
        TitleRun.Do(s, "tap Normal", "tap Continue", "wait 1");
        Assert.Equal("JapanTitleScene", s.Do("scene"));
        TitleRun.Do(s, "wait 3.5");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 百鬼の街道", s.Screen());
    }

    [Fact]
    public void StageSelectBackAndArenaRememberTheCurrentStage()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 3));
        TitleRun.Do(s, "tap Normal");
        Assert.Contains("StageSelect/Start/textStart: スタート", s.Screen());
        Assert.Contains("StageSelect/Coloseum2: (button)", s.Screen());
        TitleRun.Do(s, "tap BackStageSelect");
        Assert.Contains("textNormal: ノーマル", s.Screen());
        TitleRun.Do(s, "tap Normal", "tap Coloseum2", "wait 1");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 闘技場・上級", s.Screen());
        Assert.Equal(10, Saved("StageNumber"));
        Assert.Equal(3, Saved("OldStageNumber"));
    }

    [Fact]
    public void ExtraStagesLandOnStage7AndThroughTheJapanTitleOnStage8()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 3));
        TitleRun.Do(s, "tap Normal", "tap ExtraStage1", "wait 1");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 深淵の迷宮", s.Screen());

        s = Play.Returning(1, ("PlayerData.StageNumber", 3));
        TitleRun.Do(s, "tap Normal", "tap ExtraStage2", "wait 1");
        Assert.Equal("JapanTitleScene", s.Do("scene"));
        Assert.Equal(8, Saved("StageNumber"));
        Assert.Equal(3, Saved("OldStageNumber"));
    }

    [Fact]
    public void JapanChallengeIsLockedUntilStage3ThenConfirmsAndStartsStage8()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 4), ("PlayerData.listStageClearFlag", "1,1,0,0,0,0,0,0,0,0"));
        TitleRun.Do(s, "tap textChallengeJapanStage");
        Assert.Contains("UIDialog/Message: このステージは　灼熱の坑道を　クリアすると　あそべます。", s.Screen());
        Assert.DoesNotContain("textChallengeJpDesc", s.Screen());

        s = Play.Returning(1, ("PlayerData.StageNumber", 4), ("PlayerData.listStageClearFlag", "1,1,1,0,0,0,0,0,0,0"));
        TitleRun.Do(s, "tap textChallengeJapanStage");
        Assert.Contains("ChallengeJapanStage/textChallengeJpDesc: わふうダンジョンに", s.Screen());
        TitleRun.Do(s, "tap ChallengeJpNo");
        Assert.Contains("StageSelect/Start/textStart", s.Screen());
        TitleRun.Do(s, "tap BackStageSelect", "tap textChallengeJapanStage", "tap ChallengeJpYes", "wait 1");
        Assert.Equal("JapanTitleScene", s.Do("scene"));
        TitleRun.Do(s, "wait 3.5");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 百鬼の街道", s.Screen());
        Assert.Equal(4, Saved("OldStageNumber"));
    }

    [Fact]
    public void BlackKnightFromTheJapanStageGoesStraightToTheGameOnStage11()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 4));
        TitleRun.Do(s, "tap textChallengeBlackKnight", "tap ChallengeNo");
        Assert.Contains("StageSelect/Start/textStart", s.Screen());

        s = Play.Returning(1, ("PlayerData.StageNumber", 8), ("PlayerData.OldStageNumber", 5));
        TitleRun.Do(s, "tap textChallengeBlackKnight", "tap ChallengeYes", "wait 0.7");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 黒騎士の間", s.Screen());
        Assert.Equal(11, Saved("StageNumber"));
        Assert.Equal(5, Saved("OldStageNumber"));
    }

    [Fact]
    public void ChallengeWithNoNormalStageToReturnToRemembersStage1()
    {
        GameSession s = Play.Returning(1, ("PlayerData.StageNumber", 11), ("PlayerData.OldStageNumber", 8));
        TitleRun.Do(s, "tap textChallengeBlackKnight", "tap ChallengeYes", "wait 0.7");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Equal(1, Saved("OldStageNumber"));
    }
}
