/*
 * Drives whole battles through a GameSession built from a seed and save keys, feeding it the same
 * text commands that stand for a player's taps, drags and waits. It checks both the printed screen
 * and live game objects after each step. BattleRun wraps one session: Do runs commands and fails
 * the test when any output so far carries "! exception", while Until, ShuffleUntil and NextUntil
 * let time pass in half-second steps until an expected text shows. The test classes cover
 * encounters, cards, merges, skills, escape, monster turns, wins, bosses, resuming, items, spell
 * effects and monster actions. The exact texts and numbers each test expects hold only for the
 * seed and keys it passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starts the battles of GameScene from the title, the way the player reaches them, and keeps every command's output.
/// </summary>
public class BattleRun
{
    /// <summary>
    /// The session every helper acts on; tests also use it directly for Quit and the scene command.
    /// </summary>
    public readonly GameSession S;
    /// <summary>
    /// Output of every command run through Do in this run, kept whole so each later Do checks all
    /// of it.
    /// </summary>
    private readonly List<string> log = new List<string>();

    /// <summary>A returning player past the tutorial with these save keys, in GameScene.</summary>
    public BattleRun(int seed, params (string key, object value)[] keys)
    {
        // Each key is a (save name, value) pair, such as ("PlayerData.MeterCount", 90) in the boss
        // tests, and the seed fixes every roll that follows.
        S = Play.InGame(seed, keys);
    }

    /// <summary>Carries out the commands; returns the screen after the last one.</summary>
    public string Do(params string[] commands)
    {
        foreach (string c in commands)
        {
            log.Add(Play.Do(S, c));
        }
        // The joined log covers every earlier command too, so once an exception has been printed,
        // each later Do in the same run fails as well.
        Assert.DoesNotContain("! exception", string.Join("\n", log));
        // Returns a fresh Screen rather than the last command's own output, so callers always get
        // the whole current state.
        return S.Screen();
    }

    /// <summary>One step forward from the field (NormalButton_L), then the encounter's first seconds.</summary>
    public string Advance(float seconds = 3f)
    {
        // The tests pass 1 or 1.5 seconds to catch the appearance message, and 5 to be past it and
        // ready to play a card.
        return Do("tap NormalButton_L", "wait " + seconds);
    }

    /// <summary>Runs the frames half a second at a time until the screen shows TEXT (at most SECONDS); returns the screen.</summary>
    public string Until(string text, float seconds = 10f)
    {
        string screen = S.Screen();
        // The text is checked before any wait, so no time passes when it is already shown; with
        // the default 10 seconds this makes at most 20 waits of 0.5.
        for (float t = 0f; t < seconds && !screen.Contains(text); t += 0.5f)
        {
            screen = Do("wait 0.5");
        }
        // Fails the test when the time ran out before the text appeared.
        Assert.Contains(text, screen);
        return screen;
    }

    /// <summary>Passes turns with the shuffle button (no skill in hand) until the screen shows TEXT, at most TURNS times.</summary>
    public string ShuffleUntil(string text, int turns)
    {
        // Each pass taps the shuffle button once and then waits up to 10 seconds (20 half-second
        // steps) for the text before tapping again, so TURNS 1 allows exactly one turn.
        for (int i = 0; i < turns; i++)
        {
            Do("tap BattleButton_L");
            for (float t = 0f; t < 10f; t += 0.5f)
            {
                string screen = Do("wait 0.5");
                if (screen.Contains(text))
                {
                    return screen;
                }
            }
        }
        // Assert.Fail throws, so the null return after it is never reached.
        Assert.Fail("never shown: " + text);
        return null;
    }

    /// <summary>Taps ButtonNextMessage (when shown) every half second until the screen shows TEXT, at most SECONDS.</summary>
    public string NextUntil(string text, float seconds = 30f)
    {
        string screen = S.Screen();
        for (float t = 0f; t < seconds && !screen.Contains(text); t += 0.5f)
        {
            // Taps only while the next-message button's text is on screen; stretches with no
            // message to page just wait.
            if (screen.Contains("textButtonNextMessage"))
            {
                Do("tap ButtonNextMessage");
            }
            screen = Do("wait 0.5");
        }
        Assert.Contains(text, screen);
        return screen;
    }

    /// <summary>
    /// These four look their object up on every read rather than keeping it, and the resume test
    /// reads them after starting a second session.
    /// </summary>
    public static BattleEvent Battle => BattleEvent.GetInstance();
    public static PlayerData Player => GameObject.Find("GameData").GetComponent<PlayerData>();
    /// <summary>
    /// The fill of the EnemyGauge image, which the tests compare with monster HP over max HP, for
    /// example 4/11 after a 7-damage hit on 11 HP.
    /// </summary>
    public static float Gauge => GameObject.Find("EnemyGauge").GetComponent<Image>().fillAmount;
    public static SoundManager.BGM Bgm => SoundManager.GetInstance().GetCurrentBGM();
}

public class BattleEncounterTests
{
    [Fact]
    public void RareRollBringsTheStagesRareMonster()
    {
        // With seed 18, the first step's encounter roll brings the stage's rare monster,
        // Monster120.
        BattleRun r = new BattleRun(18);
        string screen = r.Advance(1.5f);
        Assert.Contains("[Monster120]", screen);
        Assert.Contains("洞窟金色スライムが　あらわれた！", screen);
    }

    [Fact]
    public void BossLengthBringsTheBossWithBossMusic()
    {
        // A MeterCount of 90 is the boss length here: the next step brings Monster151 and switches
        // the music to BossBattle.
        BattleRun r = new BattleRun(3, ("PlayerData.MeterCount", 90));
        string screen = r.Advance(1.5f);
        Assert.Contains("[Monster151]", screen);
        Assert.Contains("洞窟の主オーガが　あらわれた！", screen);
        Assert.Equal(SoundManager.BGM.BossBattle, BattleRun.Bgm);
    }

    [Fact]
    public void FasterMonsterMayStrikeFirst()
    {
        // On stage 2 with seed 2, the monster acts before the player; six more seconds are enough
        // for its strike to take HP below the full 25.
        BattleRun r = new BattleRun(2, ("PlayerData.StageNumber", 2));
        string screen = r.Advance(3f);
        Assert.Contains("水路ネズミの　せんせいこうげき！", screen);
        screen = r.Do("wait 6");
        Assert.DoesNotContain("hpRatio: 25/25", screen);
    }
}

public class BattleCardTests
{
    [Fact]
    public void DraggingACardUpAttacksRedealsAndPassesTheTurn()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // A drag 300 up plays the card: 7 damage takes the goblin from 11 to 4 HP, which the gauge
        // then shows as 4/11.
        string screen = r.Do("drag card0 0 300", "wait 1");
        Assert.Contains("MainText: 洞窟ゴブリンに7のダメージ！", screen);
        Assert.Equal(4, BattleRun.Battle._MonsterData.Monsterhp);
        screen = r.Do("wait 1.5");
        Assert.Equal(4f / 11f, BattleRun.Gauge, 3);
        // After the play, a new card fills the slot and the monster's counter reaches 0, so the
        // next wait shows its attack: 25 − 4 = 21 HP, with the counter back at 1.
        Assert.Contains("card0: [Card15]", screen);
        Assert.Contains("textEnemyTurn: 0", screen);
        screen = r.Do("wait 6");
        Assert.Contains("hpRatio: 21/25", screen);
        Assert.Contains("textEnemyTurn: 1", screen);
    }

    [Fact]
    public void HealCardHealsAndGuardCardRaisesDefence()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // Playing card0 and waiting out the monster's 4-damage attack (25 to 21) first gives the
        // heal card in card1 HP to restore: 21 + 4 = 25.
        r.Do("drag card0 0 300", "wait 9");
        r.Do("drag card1 0 300");
        string screen = r.Until("HPが4回復した！");
        Assert.Contains("hpRatio: 25/25", screen);
        r.Until("うかがっている。");
        // Defence is checked at 0 before the guard card so that the rise after card2 can only come
        // from that card.
        Assert.Equal(0f, BattleRun.Player.SkillUpPercentDef, 3);
        r.Do("drag card2 0 300");
        r.Until("守備力が10%上がった！");
        Assert.True(BattleRun.Player.SkillUpPercentDef > 0f);
    }

    [Fact]
    public void ShortDragShowsCardInfoAndReturnsAtNoCost()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // A 50-unit drag is too short to play the card: its info shows, card0 stays Card12, the
        // monster's counter stays 1 and its HP stays 11.
        string screen = r.Do("drag card0 0 50", "wait 1");
        Assert.Contains("【刺突Lv1】\\nダメージ7　命中率100%", screen);
        Assert.Contains("card0: [Card12]", screen);
        Assert.Contains("textEnemyTurn: 1", screen);
        Assert.Equal(11, BattleRun.Battle._MonsterData.Monsterhp);
    }
}

public class BattleMergeTests
{
    [Fact]
    public void DroppingOnTheSameCardLevelsItUpAndCostsATurn()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // 648 is three slots of 216, so card0 lands on card3, which holds the same card; card3
        // becomes Card22, card0 gets a new Card13, and the merge uses the turn (counter 0).
        string screen = r.Do("drag card0 648 0", "wait 1");
        Assert.Contains("カードが　レベルアップした！", screen);
        Assert.Contains("card3: [Card22]", screen);
        Assert.Contains("card0: [Card13]", screen);
        Assert.Contains("textEnemyTurn: 0", screen);
    }

    [Fact]
    public void TopLevelOrDifferentCardsDoNotMerge()
    {
        // card0 is dropped one slot right on its twin Card51, and card2 (13) on card3 (14);
        // neither merges, the hand stays as dealt and no turn passes.
        BattleRun r = new BattleRun(3, ("CardManager.ListCardId", "51,51,13,14,15"));
        r.Advance(5f);
        string screen = r.Do("drag card0 216 0", "wait 1", "drag card2 216 0", "wait 1");
        Assert.Contains("card0: [Card51]", screen);
        Assert.Contains("card1: [Card51]", screen);
        Assert.Contains("card2: [Card13]", screen);
        Assert.Contains("card3: [Card14]", screen);
        Assert.Contains("textEnemyTurn: 1", screen);
        Assert.DoesNotContain("レベルアップ", screen);
    }
}

public class BattleSkillTests
{
    [Fact]
    public void SkillWindowNamesTheSkillAndUseBuffsAndRedeals()
    {
        // Four Card11 make a skill: BattleButton_L opens the window on the four-card skill, and
        // tapping card3 switches it to the three-card one before use.
        BattleRun r = new BattleRun(3, ("CardManager.ListCardId", "11,11,11,11,15"));
        r.Advance(5f);
        string screen = r.Do("tap BattleButton_L");
        Assert.Contains("SkillMainText: 斬撃の極意\\n攻撃力が一時的に50%上がる", screen);
        screen = r.Do("tap card3");
        Assert.Contains("SkillMainText: 斬撃の構え\\n攻撃力が一時的に30%上がる", screen);
        screen = r.Do("tap SkillUseButton", "wait 1");
        Assert.Contains("MainText: 武器に力がみなぎる！", screen);
        Assert.DoesNotContain("SkillMainText", screen);
        // The test checks the attack buff of 0.4 right after use, while the status line later
        // reads +20%.
        Assert.Equal(0.4f, BattleRun.Player.SkillUpPercentAtk, 3);
        screen = r.Until("うかがっている。");
        Assert.Contains("card3: [Card11]", screen);
        Assert.Contains("card0: [Card14]", screen);
        Assert.Contains("textStatusUpInfo: 攻撃＋20％", screen);
    }

    [Fact]
    public void SameSkillTypeTwiceInARowIsRefusedAndTheButtonShuffles()
    {
        // With five Card11 and seed 5, the skill is used once; the redealt hand still holds Card11
        // in card2 to card4, yet the button reads シャッフル and tapping it passes the turn without a
        // skill window.
        BattleRun r = new BattleRun(5, ("CardManager.ListCardId", "11,11,11,11,11"));
        r.Advance(5f);
        r.Do("tap BattleButton_L", "tap card3", "tap card4", "tap SkillUseButton");
        string screen = r.Until("うかがっている。");
        Assert.Contains("card2: [Card11]", screen);
        Assert.Contains("card3: [Card11]", screen);
        Assert.Contains("card4: [Card11]", screen);
        Assert.Contains("BattleButton_LText: シャッフル", screen);
        screen = r.Do("tap BattleButton_L", "wait 0.5");
        Assert.DoesNotContain("SkillMainText", screen);
        Assert.Contains("textEnemyTurn: 0", r.Until("textEnemyTurn: 0", 3f));
    }

    [Fact]
    public void ChaseBattleStartsWithNoBlockedSkillType()
    {
        // SkillOldType 1 marks a skill type as the last one used; the chase battle, raised through
        // RandomEventRaise, still shows スキル on the button.
        BattleRun r = new BattleRun(3, ("Battle.SkillOldType", 1), ("CardManager.ListCardId", "11,11,11,14,15"));
        string screen = r.Do("call RandomEvent.RandomEventRaise Chase", "tap RandomButton_L", "wait 1");
        Assert.Contains("あやしい　かげの　しょうたいは　洞窟盗賊だった！", screen);
        Assert.Contains("BattleButton_LText: スキル", screen);
    }

    [Fact]
    public void HealSkillOfFourCuresPoison()
    {
        // IsPoision 1 starts the player poisoned; four Card15 make the healing skill, and using it
        // clears the poison.
        BattleRun r = new BattleRun(3, ("CardManager.ListCardId", "15,15,15,15,11"), ("PlayerData.IsPoision", 1));
        r.Advance(5f);
        Assert.True(BattleRun.Player.IsPoison);
        string screen = r.Do("tap BattleButton_L");
        Assert.Contains("SkillMainText: ", screen);
        r.Do("tap SkillUseButton", "wait 1");
        Assert.False(BattleRun.Player.IsPoison);
    }
}

public class BattleEscapeTests
{
    [Fact]
    public void EscapeSucceedsBackToTheField()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // With seed 3 the escape succeeds; the field comes back with すすむ and without the monster
        // image.
        string screen = r.Do("tap BattleButton_R", "wait 0.5");
        Assert.Contains("MainText: Heroは　にげだした！", screen);
        screen = r.Until("どうする？");
        Assert.DoesNotContain("[Monster103]", screen);
        Assert.Contains("NormalButton_LText: すすむ", screen);
        Assert.False(BattleRun.Battle.IsInBattle);
    }

    [Fact]
    public void FailedEscapeLetsTheMonsterAttack()
    {
        // With seed 12 on stage 2 the escape fails and the monster strikes for 11: 25 − 11 = 14
        // HP, with the battle still going.
        BattleRun r = new BattleRun(12, ("PlayerData.StageNumber", 2));
        r.Advance(5f);
        r.Do("tap BattleButton_R");
        r.Until("しかし　まわりこまれてしまった！", 3f);
        string screen = r.Until("Heroは　11の　ダメージを　うけた！");
        Assert.Contains("hpRatio: 14/25", screen);
        Assert.True(BattleRun.Battle.IsInBattle);
    }

    [Fact]
    public void BossCannotBeEscaped()
    {
        // At the boss length the escape is refused, and three seconds later the boss is still
        // shown and HP is still full.
        BattleRun r = new BattleRun(3, ("PlayerData.MeterCount", 90));
        r.Advance(5f);
        string screen = r.Do("tap BattleButton_R", "wait 3");
        Assert.Contains("MainText: この　てきからは　にげられない！", screen);
        Assert.Contains("[Monster151]", screen);
        Assert.Contains("hpRatio: 25/25", screen);
    }

    [Fact]
    public void InTheArenaTheButtonOpensTheWarpWindow()
    {
        // On stage 9, BattleButton_R reads ワープ and opens the warp window instead of trying to
        // escape.
        BattleRun r = new BattleRun(3, ("PlayerData.StageNumber", 9));
        string screen = r.Advance(5f);
        Assert.Contains("BattleButton_RText: ワープ", screen);
        screen = r.Do("tap BattleButton_R", "wait 1");
        Assert.Contains("WarpMainText: どこへ　ワープしますか？", screen);
    }
}

public class BattleMonsterTurnTests
{
    [Fact]
    public void MonsterAttacksThenParalysesAndTheTurnIsLost()
    {
        // With seed 4, the first shuffled turn brings a 4-damage attack, a later one paralysis and
        // a later one a lost turn; the turn limits cap how many shuffles each may take.
        BattleRun r = new BattleRun(4);
        r.Advance(5f);
        r.ShuffleUntil("Heroは　4の　ダメージを　うけた！", 1);
        r.ShuffleUntil("Heroの　からだが　しびれた！", 4);
        Assert.True(BattleRun.Player.IsParalysis);
        r.ShuffleUntil("Heroは　からだが　しびれて　うごけない！", 8);
    }

    [Fact]
    public void WornAmuletResistsParalysis()
    {
        // An empty DataList together with this EquipList puts equipment on; with the paralysis
        // test's seed 4, the paralysing attack now fails.
        BattleRun r = new BattleRun(4, ("EquipLoad.DataList", ""), ("EquipLoad.EquipList", "131:0,0:0,0:0,0:0,244:0,0:0"));
        r.Advance(5f);
        r.ShuffleUntil("しかし　Heroには　きかなかった！", 4);
        Assert.False(BattleRun.Player.IsParalysis);
    }

    [Fact]
    public void PoisonAndBleedHurtAtTheStartOfEachTurn()
    {
        // At the start of the turn, poison takes 1 and bleeding takes 2: 25 − 1 − 2 = 22, and the
        // bleed count drops from 5 to 4.
        BattleRun r = new BattleRun(3, ("PlayerData.IsPoision", 1), ("PlayerData.IsBleed", 1), ("PlayerData.CountBleed", 5));
        r.Advance(1f);
        string screen = r.Until("しゅっけつで　2の　ダメージ！");
        Assert.Contains("Heroは　どくで　1の　ダメージ！", screen);
        Assert.Contains("hpRatio: 22/25", screen);
        Assert.Contains("textBleedCount: 4", screen);
    }

    [Fact]
    public void StoneCountdownEndsInTheGameOverWindow()
    {
        // A stone count of 1 runs out on the first turn, and the battle ends in the game-over
        // window at 0 HP.
        BattleRun r = new BattleRun(3, ("PlayerData.IsStone", 1), ("PlayerData.CountStone", 1));
        r.Advance(1f);
        r.Until("からだが　かんぜんに　いしに　なってしまった……。");
        string screen = r.Until("textMessage: Heroは　しんでしまった。");
        Assert.Contains("hpRatio: 0/25", screen);
    }

    [Fact]
    public void CurseCountdownEndsInTheGameOverWindow()
    {
        // As with stone, a curse count of 1 runs out on the first turn and ends the run.
        BattleRun r = new BattleRun(3, ("PlayerData.IsCurse", 1), ("PlayerData.CountCurse", 1));
        r.Advance(1f);
        r.Until("のろいの　ちからに　いのちを　うばわれた……。");
        r.Until("textMessage: Heroは　しんでしまった。");
    }

    [Fact]
    public void MonsterAttackAtLowHpEndsInTheGameOverWindow()
    {
        // Starting at 3 HP, the monster's 4-damage attack brings HP to 0 and opens the game-over
        // window.
        BattleRun r = new BattleRun(3, ("PlayerData.PlayerHp", 3));
        r.Advance(5f);
        r.ShuffleUntil("Heroは　4の　ダメージを　うけた！", 1);
        string screen = r.Until("textMessage: Heroは　しんでしまった。");
        Assert.Contains("hpRatio: 0/25", screen);
    }
}

public class BattleVictoryTests
{
    [Fact]
    public void WinGivesExpAndGoldLevelsUpAndPicksUpTheDrop()
    {
        // Five Card41 let one play kill the slime; its 4 experience takes the player from 9 to
        // level 2 (max HP 29, attack 7), and 4 gold takes 30 to 34.
        BattleRun r = new BattleRun(35, ("CardManager.ListCardId", "41,41,41,41,41"), ("PlayerData.PlayerExp", 9));
        r.Advance(5f);
        r.Do("drag card0 0 300");
        string screen = r.Until("洞窟スライムを　たおした！\\n4の　けいけんちと　4ゴールドを　てにいれた！");
        Assert.Contains("goldText: 34", screen);
        screen = r.Until("Heroは　レベル2に　あがった！");
        Assert.Contains("lvText: 2", screen);
        Assert.Contains("maxHpText: 29", screen);
        Assert.Equal(7, BattleRun.Player.PlayerAtk);
        r.Until("洞窟スライムは　火炎びんを　おとしていった！");
        r.Until("火炎びんを　てに　いれた！");
        r.Do("wait 3");
        // The dropped fire bottle is saved as item 2, the same id that InBattleWith("2") uses as
        // the fire bottle.
        Assert.Equal("2", PreviewLabs.PlayerPrefs.GetString("ItemLoad.DataList", ""));
        Assert.False(BattleRun.Battle.IsInBattle);
    }

    [Fact]
    public void CurseTakenInThisBattleIsLiftedByTheWin()
    {
        // With isCursedInThisBattle 1, the curse counts as taken in this battle, so winning lifts
        // it even with 9 turns left on its count.
        BattleRun r = new BattleRun(3, ("CardManager.ListCardId", "41,41,41,41,41"), ("PlayerData.IsCurse", 1),
            ("PlayerData.CountCurse", 9), ("PlayerData.isCursedInThisBattle", 1));
        r.Advance(5f);
        Assert.True(BattleRun.Player.IsCurse);
        r.Do("drag card0 0 300");
        r.Until("のろいが　とけた！");
        Assert.False(BattleRun.Player.IsCurse);
    }
}

public class BattleBossTests
{
    /// <summary>
    /// An attack of 999 with Card51 lets a single card play finish each boss in the stage-6 tests.
    /// </summary>
    private static readonly (string, object)[] Stage6 =
    {
        ("PlayerData.StageNumber", 6), ("PlayerData.PlayerAtk", 999), ("CardManager.ListCardId", "51,51,51,51,52"),
    };

    [Fact]
    public void Stage6GoalBringsSeekWithTalkThenBatos()
    {
        // A MeterCount of 190 is stage 6's goal: one step brings Monster655 and its talk, paged by
        // NextUntil; after it falls, the next step brings Monster656.
        BattleRun r = new BattleRun(3, Stage6[0], Stage6[1], Stage6[2], ("PlayerData.MeterCount", 190));
        r.Advance(1f);
        string screen = r.Until("MainText: 「よくぞ　ここまで　たどりついたな。」");
        Assert.Contains("[Monster655]", screen);
        Assert.Equal(SoundManager.BGM.BossBattle, BattleRun.Bgm);
        r.NextUntil("「わたしは　シーク。\\nやみの　あるじに　つかえる　もの。」", 3f);
        r.NextUntil("シークは　こちらの　ようすを　うかがっている。");
        r.Do("drag card0 0 300");
        r.NextUntil("「ぐっ……　まさか　この　わたしが……。」");
        r.NextUntil("シークを　たおした！");
        r.Until("NormalButton_LText: すすむ");
        r.Do("tap NormalButton_L");
        screen = r.NextUntil("「わたしは　バトス。\\nこの　ダンジョンの　あるじ。」");
        Assert.Contains("[Monster656]", screen);
    }

    [Fact]
    public void BeatingTheLastBossSetsTheClearFlagAndShowsTheEnding()
    {
        // At 210 the session opens straight on the last boss, Monster657, with LastBossBattle
        // music, so no Advance is needed.
        BattleRun r = new BattleRun(3, Stage6[0], Stage6[1], Stage6[2], ("PlayerData.MeterCount", 210));
        string screen = r.NextUntil("真のバトスは　こちらの　ようすを　うかがっている。");
        Assert.Contains("[Monster657]", screen);
        Assert.Equal(SoundManager.BGM.LastBossBattle, BattleRun.Bgm);
        r.Do("drag card0 0 300");
        r.NextUntil("「ばかな……　この　わたしが\\nにんげん　ごときに……。」");
        // Pages messages or waits, for at most 60 rounds, while the scene is still GameScene.
        for (int i = 0; i < 60 && r.S.Do("scene") == "GameScene"; i++)
        {
            r.Do(r.S.Screen().Contains("textButtonNextMessage") ? "tap ButtonNextMessage" : "wait 0.5", "wait 0.5");
        }
        Assert.Equal("EndingScene", r.S.Do("scene"));
        // Eleven characters cover the first six comma-separated flags, and only the sixth stage's
        // flag is set.
        Assert.Equal("0,0,0,0,0,1", PreviewLabs.PlayerPrefs.GetString("PlayerData.listStageClearFlag", "").Substring(0, 11));
    }
}

public class BattleResumeTests
{
    [Fact]
    public void QuittingMidBattleAndStartingAgainBringsBackMonsterHpAndTurns()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // One card play and one monster attack leave the goblin at 4 of 11 HP and the hero at 21
        // of 25 before quitting.
        r.Do("drag card0 0 300");
        r.Until("Heroは　4の　ダメージを　うけた！");
        r.Until("うかがっている。");
        // Quitting the app writes the store to its file; the next run reads it back.
        r.S.Quit();
        // Opens a second session on the same data path with the same seed; tapping Normal and then
        // Start goes from the title back into the saved battle.
        GameSession again = GameSession.Start(EngineHost.PersistentDataPath, 3);
        Assert.DoesNotContain("! exception", again.Do("tap Normal") + again.Do("tap Start") + again.Do("wait 1"));
        string screen = again.Screen();
        Assert.Contains("[Monster103]", screen);
        Assert.Contains("MainText: 洞窟ゴブリンが　あらわれた！", screen);
        Assert.DoesNotContain("! exception", again.Do("wait 2"));
        screen = again.Screen();
        // The monster's counter, both HP values and the gauge all match the state before quitting.
        Assert.Contains("textEnemyTurn: 1", screen);
        Assert.Contains("hpRatio: 21/25", screen);
        Assert.Equal(4, BattleRun.Battle._MonsterData.Monsterhp);
        Assert.Equal(4f / 11f, BattleRun.Gauge, 3);
        Assert.True(BattleRun.Battle.IsInBattle);
    }
}

public class BattleItemTests
{
    private static BattleRun InBattleWith(string items, params (string, object)[] more)
    {
        // The item key is added after MORE, and the item used is always the first slot, Item1_0.
        var keys = new List<(string, object)>(more) { ("ItemLoad.DataList", items) };
        BattleRun r = new BattleRun(3, keys.ToArray());
        r.Advance(5f);
        // Opens the item list and uses the first slot at once, so each test starts with the item's
        // effect under way.
        r.Do("tap ItemButton", "tap Item1_0", "tap ItemUseButton");
        return r;
    }

    [Fact]
    public void BlindingPowderDelaysTheMonster()
    {
        BattleRun r = InBattleWith("7");
        string screen = r.Until("洞窟ゴブリンの　うごきが　3ターン　おそくなった！", 3f);
        // Item 7 adds three turns to the goblin's counter, 1 + 3 = 4, which drops to 3 on the next
        // turn.
        Assert.Contains("textEnemyTurn: 4", screen);
        Assert.Contains("textEnemyTurn: 3", r.Until("textEnemyTurn: 3", 3f));
    }

    [Fact]
    public void FireBottleDamagesWithItsAnimation()
    {
        // Item 2, the fire bottle, shows its animation, deals 30 damage and kills the goblin, each
        // within the given seconds.
        BattleRun r = InBattleWith("2");
        Assert.Contains("火炎びんを　つかった！", r.Do("wait 0.5"));
        r.Until("attackAnimeFire/Image: [attackAnimeFire_01]", 2f);
        r.Until("洞窟ゴブリンに　30の　ダメージを　あたえた！", 3f);
        r.Until("洞窟ゴブリンを　たおした！", 5f);
    }

    [Fact]
    public void SmokeBallEscapesButNotFromABoss()
    {
        BattleRun r = InBattleWith("6");
        r.Until("うまく　にげきれた！", 3f);
        r.Until("どうする？", 3f);
        Assert.False(BattleRun.Battle.IsInBattle);
        // The same smoke ball at the boss length is blocked by the boss, and the battle goes on.
        BattleRun boss = InBattleWith("6", ("PlayerData.MeterCount", 90));
        boss.Until("しかし　まわりこまれてしまった！", 3f);
        Assert.True(BattleRun.Battle.IsInBattle);
    }
}

public class BattleAnimationTests
{
    [Fact]
    public void SpellEffectIsHiddenWhenItEnds()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        // card4 in seed 3's hand is a spell; right after the play its effect is on frame 02, and a
        // second later the whole effect is hidden.
        string screen = r.Do("drag card4 0 300");
        Assert.Contains("attackAnimeMagic/Image: [attackAnimeMagic_02]", screen);
        screen = r.Do("wait 1");
        Assert.DoesNotContain("attackAnimeMagic", screen);
    }

    [Fact]
    public void SpellEffectShowsEachFrameForItsInterval()
    {
        BattleRun r = new BattleRun(3);
        r.Advance(5f);
        r.Do("drag card4 0 300");
        // Frame 03 shows 0.1 seconds later and frame 04 0.15 seconds after that, so each frame
        // keeps its own interval.
        Assert.Contains("attackAnimeMagic/Image: [attackAnimeMagic_03]", r.Do("wait 0.1"));
        Assert.Contains("attackAnimeMagic/Image: [attackAnimeMagic_04]", r.Do("wait 0.15"));
    }
}

public class BattleMonsterActionTests
{
    /// <summary>Save keys that resume a battle with monster ID (its own HP, attack, magic and these action rates).</summary>
    private static (string, object)[] Resume(int id, int hp, int atk, int rate01, int rate02, int rate10, string cards) => new (string, object)[]
    {
        ("", 1), ("Battle.orgMonsterDataId", id), ("Battle.Imagename", "Monster" + id), ("Battle.Turn", 1),
        ("Battle.Monsterhp", hp), ("Battle.Monstermaxhp", hp), ("Battle.Monsteratk", atk), ("Battle.Monstermag", 4),
        ("Battle.Actrate01", rate01), ("Battle.Actrate02", rate02), ("Battle.Actrate10", rate10), ("CardManager.ListCardId", cards),
    };

    [Fact]
    public void BossHealsBelowMaxHpCastsSpellsAgainstMagicAndStrikesCriticallyThroughDefence()
    {
        // Ogre chief: atk 8, mag 5; the player's DEF 5 and MAG 12.
        BattleRun r = new BattleRun(49, ("PlayerData.MeterCount", 90), ("PlayerData.PlayerAtk", 20), ("PlayerData.PlayerMag", 12),
            ("CardManager.ListCardId", "11,12,13,14,15"));
        r.Advance(5f);
        // Attack 20 leaves the ogre chief at 16 of 36 HP, and it strikes for 6; later turns show a
        // heal of 10 (16 to 26), a critical hit of 7 (19 to 12) and a spell of 2 (12 to 10).
        r.Do("drag card0 0 300");
        r.Until("Heroは　6の　ダメージを　うけた！");
        Assert.Equal(16, BattleRun.Battle._MonsterData.Monsterhp);
        r.Until("うかがっている。");
        r.ShuffleUntil("洞窟の主オーガは　かいふくの　じゅもんを　となえた！", 1);
        r.Until("洞窟の主オーガの　HPが　10　かいふくした！");
        Assert.Equal(26, BattleRun.Battle._MonsterData.Monsterhp);
        Assert.Equal(26f / 36f, BattleRun.Gauge, 3);
        r.Until("うかがっている。");
        r.ShuffleUntil("洞窟の主オーガの　つうこんの　いちげき！", 1);
        Assert.Contains("hpRatio: 12/25", r.Until("Heroは　7の　ダメージを　うけた！"));
        r.Until("うかがっている。");
        r.ShuffleUntil("洞窟の主オーガは　じゅもんを　となえた！", 1);
        Assert.Contains("hpRatio: 10/25", r.Until("Heroは　2の　ダメージを　うけた！"));
    }

    [Fact]
    public void EerieLightLowersEveryCardAboveLevelOne()
    {
        // Resume drops the player into a battle with Monster109; playing card3 triggers the light,
        // which lowers every card above level one by a level, such as 21 to 11 and 43 to 33, while
        // HP stays full.
        BattleRun r = new BattleRun(9, Resume(109, 15, 9, 0, 10, 10, "21,32,43,14,25"));
        r.Do("drag card3 0 300");
        r.Until("洞窟ゾンビは　あやしい　ひかりを　はなった！");
        string screen = r.Until("カードの　レベルが　さがった！");
        Assert.Contains("card0: [Card11]", screen);
        Assert.Contains("card1: [Card22]", screen);
        Assert.Contains("card2: [Card33]", screen);
        Assert.Contains("card4: [Card15]", screen);
        Assert.Contains("hpRatio: 25/25", screen);
    }

    [Fact]
    public void FleeingMonsterLeavesTheFieldWithNoReward()
    {
        // Monster120 with Actrate01 at 40 flees on its turn; no reward is given, so gold stays at
        // its starting 30 and the field comes back.
        BattleRun r = new BattleRun(2, Resume(120, 7, 6, 40, 10, 0, "11,12,13,14,15"));
        r.Do("drag card3 0 300");
        r.Until("洞窟金色スライムは　にげだした！");
        string screen = r.Until("どうする？");
        Assert.DoesNotContain("[Monster120]", screen);
        Assert.Contains("NormalButton_LText: すすむ", screen);
        Assert.Contains("goldText: 30", screen);
        Assert.False(BattleRun.Battle.IsInBattle);
    }
}
