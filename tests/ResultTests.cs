/*
 * Drives the result screens through GameSession commands: game over on a normal stage, the
 * stage-clear window, the stage-8 and stage-11 results, the warp window and leaving a challenge
 * stage. ResultRun.Do runs commands through Play.Do and returns their output together with
 * whatever the host printed meanwhile, which is how videos, tweet links and leaderboards are seen;
 * ResultRun.S fetches StringData text so asserts follow the string table. Every test starts from
 * Play.InGame with seed 3 and save keys that place the player, and the helpers write caller keys
 * after their own defaults so the caller's values win.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using com.norriria.gameworks;
using Prefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Runs commands, gathering what they print and what the host prints meanwhile (OpenURL, the ad, the leaderboard).
/// </summary>
public static class ResultRun
{
    public static string Do(GameSession s, params string[] commands)
    {
        // Host output is redirected while the commands run.
        StringWriter printed = new StringWriter();
        TextWriter old = EngineHost.Out;
        EngineHost.Out = printed;
        try
        {
            // The commands' outputs come first, joined by newlines in order, and the captured host
            // text follows them.
            string said = string.Join("\n", commands.Select(c => Play.Do(s, c)));
            string all = said + "\n" + printed;
            // Only a thrown exception fails here; refusals such as "! not interactable" pass
            // through, unlike OptionPlay.Run.
            Assert.DoesNotContain("! exception", all);
            return all;
        }
        finally
        {
            // Restored even when an assert throws, so the next test prints to the previous writer.
            EngineHost.Out = old;
        }
    }

    public static string S(Str id)
    {
        // Asserts compare with the table text, so a wording change in StringData does not break
        // them.
        return StringData.Get(id);
    }
}

/// <summary>Job 1: the game-over window on a normal stage.</summary>
public class ResultGameOverTests
{
    /// <summary>
    /// A dead hero, HP 0 at 30 m with 100 gold; caller keys are written after these, so
    /// Dead(("PlayerData.GoldCount", 101)) ends with 101 gold.
    /// </summary>
    private static GameSession Dead(params (string, object)[] keys)
    {
        var all = new (string, object)[] { ("PlayerData.PlayerHp", 0), ("PlayerData.MeterCount", 30), ("PlayerData.GoldCount", 100) };
        return Play.InGame(3, all.Concat(keys).ToArray());
    }

    [Fact]
    public void DeathShowsMessageThenWindowAndRecordAndRebirthRevivesForTenCrystals()
    {
        GameSession s = Dead();
        Assert.Contains("Heroは　ちからつきた", s.Screen());
        // The death message comes first; the window appears only after the wait.
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        ResultRun.Do(s, "wait 3");
        Assert.Contains("gameOverWindow/textMessage: Heroは　しんでしまった。", s.Screen());
        Assert.Contains("MainText: はじまりの洞窟を　30メートル　すすんだ！\\nしんきろく！", s.Screen());
        // 30 m is a new record, stored in the first slot of the per-stage list.
        Assert.Equal("30,0,0,0,0,0,0,0,0,0", Prefs.GetString("PlayerData.listMaxStageWalkLength"));

        // Rebirth costs 10 crystals: the 20 a fresh save holds drop to 10, HP refills to 25 and
        // the 30 m walked stay.
        ResultRun.Do(s, "tap RetryButton", "wait 2");
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        Assert.Contains("hpRatio: 25/25", s.Screen());
        Assert.Contains("cristalText: 10", s.Screen());
        Assert.Contains("meterText: 30", s.Screen());
    }

    [Fact]
    public void RebirthWithTooFewCrystalsShowsTheMessageThenTheRecordAgain()
    {
        // 9 crystals is one short of the 10 rebirth needs, and the stored record 40 beats this
        // run's 30.
        GameSession s = Dead(("PlayerData.CristalCount", 9), ("PlayerData.listMaxStageWalkLength", "40,0,0,0,0,0,0,0,0,0"));
        ResultRun.Do(s, "wait 3", "tap RetryButton", "wait 1");
        Assert.Contains("MainText: " + ResultRun.S(Str.GOWC_NO_STONE).Replace("\n", "\\n"), s.Screen());
        // A second later the shortage message gives way to the distance again, without the
        // new-record line.
        ResultRun.Do(s, "wait 1");
        Assert.Contains("MainText: はじまりの洞窟を　30メートル　すすんだ！", s.Screen());
        Assert.DoesNotContain("しんきろく", s.Screen());
        Assert.Contains("gameOverWindow/textMessage", s.Screen());
        Assert.Contains("cristalText: 9", s.Screen());
        // Nothing was spent and the hero was not revived.
        Assert.Contains("hpRatio: 0/25", s.Screen());
    }

    [Fact]
    public void RestartAfterTheVideoGoesToTheStageStartKeepingTheGold()
    {
        GameSession s = Dead();
        // RetryResetStageButton plays a video first; the window stays until it ends.
        string printed = ResultRun.Do(s, "wait 3", "tap RetryResetStageButton", "wait 0.5");
        Assert.Contains("Ad: video", printed);
        Assert.Contains("gameOverWindow", s.Screen());
        ResultRun.Do(s, "wait 1");
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        // The stage restarts at 0 m with full HP, and the 100 gold are kept on screen and in the
        // save.
        Assert.Contains("meterText: 0", s.Screen());
        Assert.Contains("goldText: 100", s.Screen());
        Assert.Contains("hpRatio: 25/25", s.Screen());
        Assert.Equal(100, Prefs.GetInt("PlayerData.GoldCount"));
    }

    [Fact]
    public void RestartWithAdRemovalSkipsTheVideo()
    {
        // With ad removal bought the restart happens on the tap, with no video and no wait.
        GameSession s = Dead(("PlayerData.IsDeletedAd", 1));
        string printed = ResultRun.Do(s, "wait 3", "tap RetryResetStageButton");
        Assert.DoesNotContain("Ad: video", printed);
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        Assert.Contains("meterText: 0", s.Screen());
        Assert.Contains("goldText: 100", s.Screen());
    }

    [Fact]
    public void FailedVideoKeepsTheWindowAndTheStage()
    {
        GameSession s = Dead();
        ResultRun.Do(s, "wait 3");
        // Only the next video fails, so the window, the message and the 30 m remain.
        GameAdManager.FailNextVideoForTest();
        ResultRun.Do(s, "tap RetryResetStageButton", "wait 3");
        Assert.Contains("gameOverWindow", s.Screen());
        Assert.Contains("MainText: はじまりの洞窟を　30メートル", s.Screen());
        Assert.Contains("meterText: 30", s.Screen());
    }

    [Fact]
    public void RestartLosesHalfTheGold()
    {
        // RetryResetStage2Button restarts without a video but halves the gold: 101 becomes 51.
        GameSession s = Dead(("PlayerData.GoldCount", 101));
        ResultRun.Do(s, "wait 3", "tap RetryResetStage2Button");
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        Assert.Contains("meterText: 0", s.Screen());
        Assert.Contains("goldText: 51", s.Screen());
        Assert.Equal(51, Prefs.GetInt("PlayerData.GoldCount"));
    }

    [Fact]
    public void BackToTitleLosesHalfTheGold()
    {
        GameSession s = Dead();
        // Going to the title halves 100 gold to 50 and refills HP to 25 in the save.
        ResultRun.Do(s, "wait 3", "tap BackTitleButton", "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Equal(50, Prefs.GetInt("PlayerData.GoldCount"));
        Assert.Equal(25, Prefs.GetInt("PlayerData.PlayerHp"));
    }

    [Fact]
    public void RebirthResumesTheInterruptedBattle()
    {
        // With 1 HP the hero walks into a battle, plays a card and dies while the monster is still
        // there.
        GameSession s = Play.InGame(3, ("PlayerData.PlayerHp", 1));
        ResultRun.Do(s, "tap NormalButton_L", "wait 4", "drag card0 0 300", "wait 11");
        Assert.Contains("gameOverWindow", s.Screen());
        ResultRun.Do(s, "tap RetryButton", "wait 2");
        Assert.DoesNotContain("gameOverWindow", s.Screen());
        // After rebirth the battle comes back with the same monster instead of the plain field.
        Assert.Contains("Field/MonsterMask/Monster: [Monster103]", s.Screen());
        Assert.Contains("BattleButton_RText: にげる", s.Screen());
        Assert.Contains("hpRatio: 25/25", s.Screen());
    }
}

/// <summary>Job 2: the stage-clear window (stage 7, the arenas).</summary>
public class ResultClearTests
{
    /// <summary>
    /// Puts the player at 100 m on the given stage with the given turn count, so the clear window
    /// is already on screen when InGame returns.
    /// </summary>
    private static GameSession AtGoal(int stage, int turn, params (string, object)[] keys)
    {
        var all = new (string, object)[] { ("PlayerData.StageNumber", stage), ("PlayerData.MeterCount", 100), ("PlayerData.PlayerTurn", turn) };
        return Play.InGame(3, all.Concat(keys).ToArray());
    }

    [Fact]
    public void StageSevenGoalShowsTheGameClearAndTitleResetsTheRun()
    {
        GameSession s = AtGoal(7, 60);
        string screen = s.Screen();
        // Stage 7 shows the game-clear title, the turn count, a new record and the message, with
        // no trophy or prize lines.
        Assert.Contains("clearWindow/textTitle: ゲームクリア", screen);
        Assert.Contains("clearWindow/textTurn: 60", screen);
        Assert.Contains("clearWindow/textNewRecord: しんきろく！", screen);
        Assert.Contains("clearWindow/textMessage: おめでとう！", screen);
        Assert.DoesNotContain("textTrophy", screen);
        Assert.DoesNotContain("textItemName", screen);
        ResultRun.Do(s, "tap ButtonR", "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        // Returning to the title resets the run to stage 1 at 0 m and sets the seventh clear flag.
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
        Assert.Equal(0, Prefs.GetInt("PlayerData.MeterCount"));
        Assert.Equal("0,0,0,0,0,0,1,0,0,0", Prefs.GetString("PlayerData.listStageClearFlag"));
    }

    [Fact]
    public void ArenaUnderTwentyTurnsGivesGoldAndThePrizeAndTweets()
    {
        // Stage 9 in 19 turns ranks gold and adds prize equipment 129 to the bag save as "129:0".
        GameSession s = AtGoal(9, 19);
        string screen = s.Screen();
        Assert.Contains("textTitle: 闘技場・初級　しょうり！", screen);
        Assert.Contains("textTrophy: " + ResultRun.S(Str.CWC_RANK_GOLD), screen);
        Assert.Contains("textItemName: 黄金の拳", screen);
        Assert.Equal("129:0", Prefs.GetString("EquipLoad.DataList"));
        // ButtonL opens a tweet link through the host, and the window stays.
        string printed = ResultRun.Do(s, "tap ButtonL");
        Assert.Contains("/intent/tweet?text=" + WWW.EscapeURL("闘技場・初級を　19ターンで　クリアした！"), printed);
        Assert.Contains("clearWindow", s.Screen());
    }

    [Fact]
    public void TwentyTurnsIsSilverAndAPrizeAlreadyGotIsNotGivenAgain()
    {
        // 20 turns drop to silver; the prize is already marked as got, and the stored best of 15
        // turns in slot 9 beats 20, so there is no new record.
        GameSession s = AtGoal(9, 20, ("PlayerData.IsGotClearItem", 1), ("PlayerData.listMinClearTurn", "0,0,0,0,0,0,0,0,15,0"));
        string screen = s.Screen();
        Assert.Contains("textTrophy: " + ResultRun.S(Str.CWC_RANK_SILVER), screen);
        Assert.Contains("textMessage: " + string.Format(ResultRun.S(Str.CWC_FMT_STAGE_CLEAR), "闘技場・初級"), screen.Replace("\\n", "\n"));
        Assert.DoesNotContain("textNewRecord", screen);
        // Nothing is added to the bag, whose key stays unset.
        Assert.Equal("", Prefs.GetString("EquipLoad.DataList", ""));
    }

    [Fact]
    public void FullBagOrganizedThenClosedGetsTheBronzePrize()
    {
        // 24 entries make a full bag, so prize 278 cannot be added yet and ButtonL becomes the
        // organize button.
        string bag = string.Join(",", Enumerable.Repeat("101:0", 24));
        GameSession s = AtGoal(10, 50, ("EquipLoad.DataList", bag));
        Assert.Contains("textTrophy: " + ResultRun.S(Str.CWC_RANK_BRONZE), s.Screen());
        Assert.Contains("ButtonL/textButtonL: " + ResultRun.S(Str.TE_BUTTON_ORGANIZE), s.Screen());
        // Organize, throw one item away, confirm and go back; the prize then lands at the end of
        // the bag and is marked as got.
        ResultRun.Do(s, "tap ButtonL", "tap ItemChangeButton2", "tap Equip1_1", "tap EquipDisposeButton", "tap EquipConfirmButton_L", "tap ItemButton");
        Assert.Contains("textMessage: ほうびとして　闘士の盾を　てにいれた！", s.Screen());
        Assert.EndsWith(",278:0", Prefs.GetString("EquipLoad.DataList"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.IsGotClearItem"));
    }

    [Fact]
    public void FullBagDeclinedLeavesThePrizeForLater()
    {
        string bag = string.Join(",", Enumerable.Repeat("101:0", 24));
        GameSession s = AtGoal(10, 50, ("EquipLoad.DataList", bag));
        // ButtonR gives the prize up: it is not stored, the got flag stays 0 and ButtonL turns
        // back into the tweet button.
        ResultRun.Do(s, "tap ButtonR");
        Assert.Contains("textMessage: 闘士の盾を　あきらめた。", s.Screen());
        Assert.Contains("ButtonL/textButtonL: " + ResultRun.S(Str.CWC_BUTTON_TWEET_YES), s.Screen());
        Assert.DoesNotContain("278", Prefs.GetString("EquipLoad.DataList"));
        Assert.Equal(0, Prefs.GetInt("PlayerData.IsGotClearItem"));
    }
}

/// <summary>Job 3: the Japan stage's result.</summary>
public class ResultJapanTests
{
    private static GameSession JapanDead()
    {
        // Stage 8 keeps its own JpPlayerData keys; HP 0 there ends the run on arrival, 40 m
        // walked, with 987654 gold.
        return Play.InGame(3, ("PlayerData.StageNumber", 8), ("JpPlayerData.PlayerHp", 0), ("JpPlayerData.MeterCount", 40),
            ("JpPlayerData.GoldCount", 987654), ("JpPlayerData.PlayerLv", 3));
    }

    [Fact]
    public void LossShowsBonusLinesScoreAndRecordThenTitleAfterTheAd()
    {
        GameSession s = JapanDead();
        // Bonus lines come one at a time: at 4.9 s the first is shown but a later one is not yet.
        ResultRun.Do(s, "wait 4.9");
        Assert.Contains("clearWindowJp/textBonus: クリアターン", s.Screen());
        Assert.DoesNotContain("どうぐ　ふしよう", s.Screen());
        ResultRun.Do(s, "wait 3");
        string screen = s.Screen();
        Assert.Contains("textResult: むねん……", screen);
        Assert.Contains("<b>しっぱい</b>", screen);
        // Both the bonus and the total equal the 987654 gold given.
        Assert.Contains("Bonus 987654pt", screen);
        Assert.Contains("textTotal: ごうけい　987654てん", screen);
        Assert.Contains("MainText: 百鬼の街道を　40メートル　すすんだ！\\nしんきろく！", screen);

        // ButtonYesJp shows the lock screen while the ad plays, then goes to the title with the
        // stage reset to 1.
        ResultRun.Do(s, "tap ButtonYesJp", "wait 0.5");
        Assert.Contains("lockScreenForPurchase/textLockScreen", s.Screen());
        ResultRun.Do(s, "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
        // The score reached the stage-8 leaderboard, printed when Ranking is tapped.
        Assert.Contains("Stage8Score: Player 987654", ResultRun.Do(s, "tap Ranking"));
    }

    [Fact]
    public void RetryStartsStageEightAgain()
    {
        GameSession s = JapanDead();
        // ButtonNoJp retries stage 8 from 0 m with full HP.
        ResultRun.Do(s, "wait 9", "tap ButtonNoJp", "wait 8");
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("stagename: 百鬼の街道", s.Screen());
        Assert.Contains("meterText: 0", s.Screen());
        Assert.Contains("hpRatio: 25/25", s.Screen());
        Assert.DoesNotContain("clearWindowJp", s.Screen());
    }

    [Fact]
    public void ClearCountsTurnsAndNoItemThenTweetsAndLeavesEvenWhenTheAdFails()
    {
        // 200 m in 100 turns clears stage 8.
        GameSession s = Play.InGame(3, ("PlayerData.StageNumber", 8), ("JpPlayerData.MeterCount", 200), ("JpPlayerData.PlayerTurn", 100),
            ("JpPlayerData.GoldCount", 50), ("JpPlayerData.PlayerLv", 3));
        ResultRun.Do(s, "wait 12");
        string screen = s.Screen();
        Assert.Contains("textResult: おめでとう！", screen);
        // The clear bonus is 18000 and the total 19050.
        Assert.Contains("Bonus 18000pt", screen);
        Assert.Contains("<b>たっせい</b>", screen);
        Assert.Contains("textTotal: ごうけい　19050てん", screen);
        Assert.Contains("/intent/tweet?text=", ResultRun.Do(s, "tap ButtonYesJp"));
        // The failed ad shows a lock-screen message, yet the title still follows.
        GameAdManager.FailNextVideoForTest();
        ResultRun.Do(s, "tap ButtonNoJp", "wait 1.2");
        Assert.Contains("textLockScreenMessage: " + ResultRun.S(Str.CWJC_SHOW_AD_FAILURE).Replace("\n", "\\n"), s.Screen());
        ResultRun.Do(s, "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
    }
}

/// <summary>Job 4: the black knight's result.</summary>
public class ResultBlackKnightTests
{
    [Fact]
    public void TurnLimitShowsDamageAndRankThenShareAndExit()
    {
        // Stage 11 with 19 turns and attack 30000; one card play reaches the turn limit.
        GameSession s = Play.InGame(3, ("PlayerData.StageNumber", 11), ("JpPlayerData.PlayerTurn", 19), ("PlayerData.PlayerAtk", 30000));
        ResultRun.Do(s, "tap ButtonNextMessage", "wait 3", "drag card0 0 300", "wait 8");
        string screen = s.Screen();
        // The 9979 damage dealt picks the rank-3 text, and the battle buttons become share and
        // exit.
        Assert.Contains("MainText: やみの　きしに　9979の　ダメージを　あたえた！\\n" + ResultRun.S(Str.CWJC_BN_RESULT_RANK3), screen);
        Assert.Contains("BattleButton_LText: " + ResultRun.S(Str.CWJC_BUTTON_SHARE), screen);
        Assert.Contains("BattleButton_RText: " + ResultRun.S(Str.CWJC_BUTTON_EXIT), screen);

        string printed = ResultRun.Do(s, "tap BattleButton_L");
        Assert.Contains("/intent/tweet?text=" + WWW.EscapeURL("黒騎士の間で　9979の　ダメージを　あたえた！"), printed);
        // Sharing opens the tweet link and leaves the skill window closed.
        Assert.DoesNotContain("SkillWindow", s.Screen());
        ResultRun.Do(s, "tap BattleButton_R", "wait 0.5");
        Assert.Contains("lockScreenForPurchase/textLockScreen", s.Screen());
        ResultRun.Do(s, "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
        // The damage score reaches the stage-11 leaderboard.
        Assert.Contains("Stage11Score: Player", ResultRun.Do(s, "tap Ranking"));
    }
}

/// <summary>Job 5: the warp window.</summary>
public class ResultWarpTests
{
    private static GameSession WarpOpen(params (string, object)[] keys)
    {
        // Stages 1, 2 and 9 are open, with 50 m walked on stage 1 and 59 m on stage 2.
        var all = new (string, object)[] { ("PlayerData.listStageOpenedFlag", "1,1,0,0,0,0,0,0,1,0"),
            ("PlayerData.listMaxStageWalkLength", "50,59,0,0,0,0,0,0,0,0") };
        GameSession s = Play.InGame(3, all.Concat(keys).ToArray());
        // NormalButton_R opens the warp window; the wait lets it finish opening.
        ResultRun.Do(s, "tap NormalButton_R", "wait 1");
        return s;
    }

    [Fact]
    public void WindowNamesOpenStagesAndWarpsToTheMiddleAfterTheVideo()
    {
        // Passing 60 for stage 2 replaces the default 59 because it is written later.
        GameSession s = WarpOpen(("PlayerData.listMaxStageWalkLength", "50,60,0,0,0,0,0,0,0,0"));
        string screen = s.Screen();
        Assert.Contains("Stage_02name: しずくの地下水路", screen);
        Assert.Contains("Stage_03name: " + ResultRun.S(Str.WWC_UNKNOWN_DUNGEON), screen);
        Assert.Contains("Stage09: 闘技場・初級", screen);
        // Stage 3 is closed, and WarpButton needs a stage picked first.
        Assert.Contains("! not interactable", s.Do("tap Stage03Button"));
        Assert.Contains("! not interactable", s.Do("tap WarpButton"));
        string printed = ResultRun.Do(s, "tap Stage02halfButton", "tap WarpButton", "wait 0.5");
        Assert.Contains("Ad: video", printed);
        // The video plays first; the meter reads 0 until the warp.
        Assert.Contains("meterText: 0", s.Screen());
        ResultRun.Do(s, "wait 5");
        Assert.DoesNotContain("WarpWindow/", s.Screen());
        Assert.Contains("stagename: しずくの地下水路", s.Screen());
        // The middle of stage 2 is at 60 m, and the new stage number is saved.
        Assert.Contains("meterText: 60", s.Screen());
        Assert.Equal(2, Prefs.GetInt("PlayerData.StageNumber"));
    }

    [Fact]
    public void MiddleNeedsHalfTheStageWalked()
    {
        GameSession s = WarpOpen();
        // 59 m walked on stage 2 is not enough for its middle at 60, while stage 1 allows it with
        // 50 m walked.
        Assert.Contains("! not interactable", s.Do("tap Stage02halfButton"));
        // The stage-1 middle answers without any "! " refusal.
        Assert.DoesNotContain("! ", s.Do("tap Stage01halfButton"));
    }

    [Fact]
    public void FailedVideoOrCancelDoesNotWarp()
    {
        GameSession s = WarpOpen();
        // The failed video leaves the player on stage 1 with the warp window still open.
        GameAdManager.FailNextVideoForTest();
        ResultRun.Do(s, "tap Stage02Button", "tap WarpButton", "wait 5");
        Assert.Contains("stagename: はじまりの洞窟", s.Screen());
        Assert.Contains("WarpWindow/WarpMainText", s.Screen());
        // Cancel closes the window, and stage 1 stays saved.
        ResultRun.Do(s, "tap WarpCancelButton");
        Assert.DoesNotContain("WarpWindow/", s.Screen());
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
    }
}

/// <summary>Job 6: leaving a challenge stage.</summary>
public class ResultChallengeExitTests
{
    private static GameSession OnStageEight()
    {
        // Stage 8 at 30 m; after arrival NormalButton_R asks whether to leave the challenge.
        GameSession s = Play.InGame(3, ("PlayerData.StageNumber", 8), ("JpPlayerData.MeterCount", 30), ("JpPlayerData.PlayerLv", 3));
        ResultRun.Do(s, "wait 4", "tap NormalButton_R");
        return s;
    }

    [Fact]
    public void YesResetsTheChallengeAndGoesToTheTitleAfterTheAd()
    {
        GameSession s = OnStageEight();
        Assert.Contains("UIDialog/Message: " + ResultRun.S(Str.WWC_DIALOG_CHALLENGE_EXIT).Replace("\n", "\\n"), s.Screen());
        // Button1 agrees: an ad plays behind the lock screen, then the title follows.
        string printed = ResultRun.Do(s, "tap Button1", "wait 0.5");
        Assert.Contains("Ad: video", printed);
        Assert.Contains("lockScreenForPurchase/textLockScreen", s.Screen());
        ResultRun.Do(s, "wait 3");
        Assert.Equal("TitleScene", s.Do("scene"));
        Assert.Equal(1, Prefs.GetInt("PlayerData.StageNumber"));
        // Leaving removes the challenge's meter key.
        Assert.False(Prefs.HasKey("JpPlayerData.MeterCount"));
    }

    [Fact]
    public void NoKeepsTheChallenge()
    {
        GameSession s = OnStageEight();
        // Button2 closes the dialog, and the run stays at 30 m.
        ResultRun.Do(s, "tap Button2", "wait 3");
        Assert.DoesNotContain("UIDialog", s.Screen());
        Assert.Equal("GameScene", s.Do("scene"));
        Assert.Contains("meterText: 30", s.Screen());
    }
}
