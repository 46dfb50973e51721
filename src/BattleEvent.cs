/*
 * Runs a single monster encounter, from the moment the monster appears until the battle ends.
 * ShowEnemy picks an enemy id from the floor, the stage half and the encounter type, builds
 * _MonsterData from the table entry and then starts either a monster first strike or the player's
 * turn. After that, each turn passes through AddTurnAfter, which sends control to game over,
 * BattleWin, EnemyAttack or ShowPlayerTurnMessage. Skills, escape and items rejoin this loop
 * through AddTurn or BattleEscape. _MonsterData, SkillOldType, IsInBattle and the PlayerData
 * singleton are the shared state, and Save/Load write them to prefixed preference keys so
 * RestoreBattleStatus can resume a fight. Stage-6 final bosses and the black-knight challenge add
 * click-through dialogue before or after the fight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 1ターンの戦闘処理を担当するコントローラクラス 
/// </summary>
public class BattleEvent : MonoBehaviour
{
    /// <summary>
    /// Continue button shown only while StartPlayBattleMessage steps through a dialogue list;
    /// OnClickNextMessage sets the flag that advances it.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject ButtonNextMessage;

    [SerializeField]
    private UnityEngine.UI.Text textButtonNextMessage;

    /// <summary>
    /// モンスターの先制攻撃確率（int）
    /// </summary>
    [Header("モンスターの先制攻撃確率（int）")]
    [SerializeField]
    private int MonsterFirstStrikePercent;
    [SerializeField]
    public int MonsterFlashTimes = 10;
    [SerializeField]
    public float MonsterFlashSecond = 0.05f;

    private const int MaxSkillDisableTurn = 5;
    /// <summary>
    /// Resources folder prefix; ShowBattleImage appends the monster's Imagename to it before
    /// loading the sprite.
    /// </summary>
    private string imagePath = "Images/Monster/";

    public UnityEngine.UI.Text BattleButton_LText;
    public UnityEngine.UI.Text BattleButton_LText2;
    public UnityEngine.UI.Text BattleButton_RText;
    public UnityEngine.UI.Text SkillUseButtonText;
    public UnityEngine.UI.Text SkillCancelButtonText;
    public UnityEngine.UI.Text SkillMainText;
    public UnityEngine.GameObject BattleButton_L;
    public UnityEngine.GameObject BattleButton_R;
    public UnityEngine.GameObject SkillWindow;
    public UnityEngine.GameObject SkillMessageWindow;
    public UnityEngine.GameObject SkillUseButton;
    public UnityEngine.GameObject SkillCancelButton;
    public UnityEngine.GameObject Monster;
    public UnityEngine.GameObject MonsterMask;

    public UnityEngine.GameObject Metercount;
    public UnityEngine.GameObject EnemyGauge;
    public UnityEngine.GameObject EnemyTurn;

    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;

    public PlayerStatus _PlayerStatus;
    public MonsterStatus _MonsterStatus;
    public StageDataStatus _StageDataStatus;

    public CardManager _CardManager;
    public Button _Button;
    public WarpWindowController _WarpWindowController;

    // ダンジョンによる攻撃エフェクトのアニメーション
    [SerializeField]
    private SpriteAnimation attackAnimeSlash;
    [SerializeField]
    private SpriteAnimation attackAnimeStab;
    [SerializeField]
    private SpriteAnimation attackAnimeBlow;
    [SerializeField]
    private SpriteAnimation attackAnimeMagic;
    [SerializeField]
    private SpriteAnimation attackAnimeIce;
    [SerializeField]
    private SpriteAnimation attackAnimeFire;
    [SerializeField]
    private SpriteAnimation attackAnimeThunder;

    /// <summary>
    /// 各インターバル（単位：秒）
    /// </summary>
    [SerializeField]
    private float intervalEnemyAttackPre = 1.5f;
    /// <summary>
    /// EnemyAttack waits intervalEnemyAttackPre between announcing a move and showing its result,
    /// then this long before the turn advances. The three item coroutines reuse both waits.
    /// </summary>
    [SerializeField]
    private float intervalEnemyAttackAfter = 2.0f;
    [SerializeField]
    private UnityEngine.Color colorStatusUp = UnityEngine.Color.yellow;
    /// <summary>
    /// Used as the opening delay of EnemyAttack and as the wait before the player-turn message
    /// started from AddTurnAfter and RestoreBattleStatus.
    /// </summary>
    [SerializeField]
    private float intervalPlayerTurnMsg = 1.5f;
    [SerializeField]
    public float intervalPlayerAttackPre = 1.0f;
    [SerializeField]
    public float intervalPlayerAttackAfter = 0.5f;
    /// <summary>
    /// Delay before the first turn after a spawn. MonsterFirstStrike also uses it twice: once
    /// before and once after its announcement.
    /// </summary>
    [SerializeField]
    private float intervalBattleStartWait = 2.0f;
    [Header("～を倒した、経験値とゴールドを手に入れたの表示時間")]
    [SerializeField]
    private float intervalBattleAfterMsg = 2.5f;
    [Header("その後のレベルアップや呪い解除等のメッセージ表示時間")]
    [SerializeField]
    private float intervalBattleAfterMsgPlus = 1.5f;
    [SerializeField]
    private UnityEngine.Color colorSkill = UnityEngine.Color.yellow;
    [SerializeField]
    private UnityEngine.Color colorDamageBadStatus = UnityEngine.Color.red;

    /// <summary>
    /// 属性による攻撃補正倍率（武器の属性によってのみ加味される）
    /// </summary>
    [Header("攻撃時、属性によって加味される武器やアイテムの攻撃倍率")]
    [SerializeField]
    public float AttackWeaponPlusRate = 1.5f;

    /// <summary>
    /// 属性による攻撃補正倍率（その他の装備で加味される属性値による補正倍率）
    /// </summary>
    [Header("攻撃時、属性によって加味されるその他の装備の攻撃倍率")]
    [SerializeField]
    public float AttackOtherPlusRate = 0.25f;

    /// <summary>
    /// 闇騎士チャレンジ関連
    /// </summary>
    [Header("闇騎士チャレンジ用背景")]
    [SerializeField]
    public int BlackNightBGNumber = 1;
    /// <summary>
    /// getBossEnemyId replaces the computed boss id with this one whenever the black-knight stage
    /// is active.
    /// </summary>
    [Header("闇騎士EnemyID")]
    [SerializeField]
    private int BlackKnightEnemyId = 999;
    /// <summary>
    /// ShowEnemy sets each black-knight stat to base + (int)(player stat × rate); with the defaults
    /// and PlayerAtk 30, Monsteratk becomes 10 + 60 = 70.
    /// </summary>
    [Header("闇騎士パラメータ倍率（Playerのn倍）")]
    [SerializeField]
    private float BlackKnightParamRate = 2f;
    /// <summary>
    /// IsBattleEndInBlackStage compares PlayerTurn against this value; once it is reached,
    /// AddTurnAfter and RestoreBattleStatus send the game to GameOver.
    /// </summary>
    [Header("闇騎士チャレンジのターン数（本ターン経過で強制終了）")]
    [SerializeField]
    private int BlackKnightTurn = 20;
    [Header("闇騎士パラメータ基礎値：ATK(攻撃力)")]
    [SerializeField]
    private int BlackKnightParamAtk = 10;
    [Header("闇騎士パラメータ基礎値：DEF(防御力)")]
    [SerializeField]
    private int BlackKnightParamDef = 10;
    [Header("闇騎士パラメータ基礎値：MAG(魔法力)")]
    [SerializeField]
    private int BlackKnightParamMag = 10;

    /// <summary>
    /// ボス関連のスキル調整パラメータ
    /// </summary>
    [Header("ボスにキルが発動した場合のダメージ増加割合")]
    [SerializeField]
    public float skillKillToBossAtkBoostRate = 2f;
    [Header("デバフスキルの効果量（％、30%なら0.3と設定願います）")]
    [SerializeField]
    public float skillDebuffPercent = 0.3f;
    [Header("スタン効果のターン数")]
    public int skillStunTurnNum = 3;
    [Header("追加効果メッセージの表示時間")]
    [SerializeField]
    public float skillIntervalMsg = 2f;

    /// <summary>
    /// ダメージ演出関連
    /// </summary>
    [SerializeField]
    private int countDamageFlash = 10;
    /// <summary>
    /// PlayerDamageAnimation spreads 2 × countDamageFlash colour toggles over this many seconds;
    /// the defaults give 20 steps of 0.05 s each.
    /// </summary>
    [SerializeField]
    private float intervalDamageFlash = 1f;
    [SerializeField]
    private Color colorHealFlash = UnityEngine.Color.green;
    [SerializeField]
    private Color colorGuadAnimation = UnityEngine.Color.yellow;
    /// <summary>
    /// Added to intervalDamageFlash to give the seconds returned by StartPlayerHealAnimation and
    /// StartPlayerGuardAnimation, which is 2 s with the defaults.
    /// </summary>
    [SerializeField]
    private float intervalAfterFlashMessage = 1f;
    [SerializeField]
    private Color colorBindingFlash = UnityEngine.Color.white;
    [SerializeField]
    private Color colorEscapeFlash = UnityEngine.Color.gray;

    /// <summary>
    /// ４倍の画像を移動させる際のY座標begin
    /// </summary>
    [SerializeField]
    private float BossMonsterPosYStart = 470;

    /// <summary>
    /// ４倍の画像を移動させる際のY座標end
    /// </summary>
    [SerializeField]
    private float BossMonsterPosYEnd = 100;

    /// <summary>
    /// ボスフェードイン・アウトの時間
    /// </summary>
    [Header("ボスフェードイン・アウトの時間")]
    [SerializeField]
    private float intervalBossFade = 1.0f;

    /// <summary>
    /// ブラックアウト待ち
    /// </summary>
    [SerializeField]
    private float intervalBossBlackOut = 0.5f;

    /// <summary>
    /// The current enemy instance. ShowEnemy and Load build it from a table entry, and combat,
    /// saving and most UI read and change it; UpdateMonsterHpGauge, however, still takes max HP
    /// from the table entry.
    /// </summary>
    public MonsterData _MonsterData;
    public EnemyType _enemyType;

    /// <summary>
    /// 戦闘中かどうか
    /// </summary>
    public bool IsInBattle
    {
        get;set;
    }

    /// <summary>
    /// スキル発動不可能ターン数
    /// </summary>
    private int SkillDisableTurn
    {
        // Saved and restored by Save and Load, and set to 0 whenever a battle starts.
        get;set;
    }

    /// <summary>
    /// スキル発動不可能かどうか
    /// </summary>
    public bool IsSkillDisable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 前回に実行したスキルのEffectTypeを記述
    /// </summary>
    public int SkillOldType;

    /// <summary>
    /// スタート直後の、戦闘開始時での状態異常によるスキップを控えるフラグ
    /// </summary>
    private bool isFirstBadStatusSkip = false;

    /// <summary>
    /// RestoreBattleStatus calls this so the first ShowPlayerTurnMessage after a resume skips the
    /// bad-status tick and its death check; that same turn clears the flag again.
    /// </summary>
    private void ResetFirstBadStatusSkipFlag()
    {
        isFirstBadStatusSkip = true;
    }

    [SerializeField]
    private UnityEngine.Color colorDamageFlash;
    /// <summary>
    /// Result of the current monster attack. It is cleared at the start of each EnemyAttack, set on
    /// a dodge by EnemyAttackToPlayer or EnemySpecialAttackToPlayer, and then read by EnemyAttack
    /// to pick the miss sound and to skip applying a status.
    /// </summary>
    private bool isAvoidEnemyAttack = false;
    private UIUpDate uiUpdate;
    private PlayerData playerData;
    private SoundManager soundManager;

    /// <summary>
    /// 外部アクセス用
    /// </summary>
    public static BattleEvent GetInstance()
    {
        // Finds the component by scene object name and returns null when no object with that name
        // exists.
        GameObject obj = GameObject.Find("GameEventManager");
        if (obj != null)
        {
            return obj.GetComponent<BattleEvent>();
        }
        return null;
    }

    /// <summary>
    /// 通常戦闘とレア戦闘を発生
    /// </summary>
    public void BattleEventRaise()
    {
        // Clears the skill-repeat record before a new encounter; ShowEnemy repeats the same reset
        // for encounters started directly.
        SkillDisableTurn = 0;
        SkillOldType = 0;
        int floor = playerData.StageNumber;

        // Boss meters and the black-knight stage always spawn the boss. Otherwise a passing 95
        // percent check picks a Normal enemy and a failing one picks a Rare enemy.
        if (IsBossBattle())
        {
            ShowEnemy(floor, BattleEvent.EnemyType.Boss);
        }
        else
        {

            if (Probability.DetectFromPercent(95))
            {
                ShowEnemy(floor, BattleEvent.EnemyType.Normal);
            }
            else
            {
                ShowEnemy(floor, BattleEvent.EnemyType.Rare);
            }
        }
    }

    private int getNormalEnemyId(int floor)
    {
        // Japan stages ignore the floor and choose from a fixed id band by meter phase.
        if (playerData.IsJapanStage())
        {
            return getNormalEnemyIdForJapanStage();
        }

        // Ids are grouped by floor in hundreds. For example, floor 3 gives 300–309 in the first
        // half of the stage and 310–319 in the second half, because the int overload of
        // Random.Range excludes its maximum.
        int baseId = floor * 100;
        int stageHalfOffset = isStageHalfBefore() ? 0 : 10;
        return baseId + stageHalfOffset + UnityEngine.Random.Range(0, 10);
    }

    private int getNormalEnemyIdForJapanStage()
    {
        int from = 0;
        int to = 0;

        // Each meter phase 1–5 maps to an overlapping five-id window; for example, phase 2 draws
        // from 804–808. Any other phase leaves from = to = 0, so the result is 0.
        switch (_StageDataStatus.GetMeterPhase(playerData.StageNumber, playerData.MeterCount))
        {
            case 1:
                from = 801;
                to = 805;
                break;
            case 2:
                from = 804;
                to = 808;
                break;
            case 3:
                from = 807;
                to = 811;
                break;
            case 4:
                from = 810;
                to = 814;
                break;
            case 5:
                from = 812;
                to = 816;
                break;
        }

        // The +1 is needed because the int overload of Random.Range excludes its maximum, which
        // makes `to` reachable.
        return UnityEngine.Random.Range(from, to + 1);
    }

    private int getRareEnemyId(int floor)
    {
        // Returns floor*100+20 or floor*100+21; for example, floor 4 gives 420 or 421.
        return UnityEngine.Random.Range(floor * 100 + 20, floor * 100 + 22);
    }

    private int getCrossEnemyId(int floor)
    {
        // Same two-id pattern with offset 30: floor 2 gives 230 or 231.
        return UnityEngine.Random.Range(floor * 100 + 30, floor * 100 + 32);
    }
    
    private int getCemetaryEnemyId(int floor)
    {
        // Same two-id pattern with offset 40.
        return UnityEngine.Random.Range(floor * 100 + 40, floor * 100 + 42);
    }

    private int getBossEnemyId(int floor)
    {
        // For example, floor 2 at boss number 3 gives 253. On the black-knight stage the fixed
        // BlackKnightEnemyId replaces this value.
        int enemyId = floor * 100 + GetBossNumber() + 50;

        if(playerData.IsBlackKnightStage())
        {
            enemyId = BlackKnightEnemyId;
        }

        return enemyId;
    }

    private int getGoddessEnemyId(int floor)
    {
        // Same two-id pattern with offset 80.
        return UnityEngine.Random.Range(floor * 100 + 80, floor * 100 + 82);
    }

    private int getMimicEnemyId(int floor)
    {
        // Same two-id pattern with offset 90.
        return UnityEngine.Random.Range(floor * 100 + 90, floor * 100 + 92);
    }

    /// <summary>
    /// 敵表示
    /// </summary>
    /// <param name="Floor">見つかった階層</param>
    /// <param name="enemy">敵の種類、戦闘の種類決定用</param>
    public void ShowEnemy(int Floor, BattleEvent.EnemyType enemy)
    {
        SetBGM();

        // Save writes this flag, so Load and RestoreBattleStatus can resume mid-fight.
        IsInBattle = true;
        playerData.ResetBattleParameter();
        SkillDisableTurn = 0;
        SkillOldType = 0;

        _CardManager.ShowCardScreen(false, true);

        // Default id when none of the branches below matches; the Normal branch draws a new one
        // anyway.
        int enemyId = getNormalEnemyId(Floor);
        if (enemy == BattleEvent.EnemyType.Normal)
        {
            enemyId = getNormalEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Rare)
        {
            enemyId = getRareEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Cross)
        {
            enemyId = getCrossEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Cemetary)
        {
            enemyId = getCemetaryEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Boss)
        {
            enemyId = getBossEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Goddess)
        {
            enemyId = getGoddessEnemyId(Floor);
        }
        else if (enemy == BattleEvent.EnemyType.Mimic)
        {
            enemyId = getMimicEnemyId(Floor);
        }

        // Builds a new MonsterData from the table entry; all later changes go to this instance.
        _MonsterData = new MonsterData(_MonsterStatus.GetMonsterData(enemyId));
        if (playerData.IsBlackKnightStage())
        {
            _MonsterData.Monsteratk = BlackKnightParamAtk + (int)(playerData.PlayerAtk * BlackKnightParamRate);
            _MonsterData.Monsterdef = BlackKnightParamDef + (int)(playerData.PlayerDef * BlackKnightParamRate);
            _MonsterData.Monstermag = BlackKnightParamMag + (int)(playerData.PlayerMag * BlackKnightParamRate);
            // With HP this high, the clamped gauge in UpdateMonsterHpGauge stays full, and the
            // battle can end through IsBattleEndInBlackStage once PlayerTurn reaches
            // BlackKnightTurn.
            _MonsterData.Monstermaxhp = _MonsterData.Monsterhp = 999999999;
        }

        string msgFormat = string.Empty;

        // Only the format text differs by encounter type, and each format is filled with the
        // monster name at {0}.
        if (enemy == BattleEvent.EnemyType.Normal)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SPAWN_MONSTER);
        }
        else if (enemy == BattleEvent.EnemyType.Rare)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SPAWN_MONSTER);
        }
        else if (enemy == BattleEvent.EnemyType.Cross)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SHADOW_TRUE_CHARACTER);
        }
        else if (enemy == BattleEvent.EnemyType.Cemetary)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SPAWN_MONSTER_CEMETERY);
        }
        else if (enemy == BattleEvent.EnemyType.Boss)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SPAWN_MONSTER);
        }
        else if (enemy == BattleEvent.EnemyType.Goddess)
        {
            msgFormat = playerData.IsJapanStage()
                ? StringData.Get(Str.BE_FMT_SPAWN_MONSTER_GODDESS_JP)
                : StringData.Get(Str.BE_FMT_SPAWN_MONSTER_GODDESS);
        }
        else if (enemy == BattleEvent.EnemyType.Mimic)
        {
            msgFormat = StringData.Get(Str.BE_FMT_SPAWN_MIMIC);
        }

        _NormalEvent.SetMessage(string.Format(msgFormat, _MonsterData.MonsterName));
        ShowBattleImage();
        // Input stays off until ShowPlayerTurnMessage or a dialogue sequence turns it back on.
        _NormalEvent.DisableInput();

        // Stage-6 bosses 5–7 and the black-knight stage go through click-through dialogue whose
        // callback starts the player turn, so they return before the first-strike roll. Stage-6
        // bosses 1–4 fall through to that roll.
        if (playerData.StageNumber == 6 && IsBossBattle())
        {
            switch (GetBossNumber())
            {
                case 5:
                    PlayMessageLastBoss1Pre();
                    return;
                case 6:
                    PlayMessageLastBoss2Pre();
                    return;
                case 7:
                    PlayMessageLastBoss3Pre();
                    return;
            }
        }
        else if (playerData.IsBlackKnightStage())
        {
            PlayMessageBlackKnight();
            return;
        }

        // StatusCalc refreshes AgiTotal before the comparison. The monster can strike first only
        // when it is strictly faster and the MonsterFirstStrikePercent check passes.
        _PlayerStatus.StatusCalc();
        if (_MonsterData.Monsteragi > _PlayerStatus.AgiTotal && Probability.DetectFromPercent(MonsterFirstStrikePercent))
        {
            StartCoroutine(MonsterFirstStrike(intervalBattleStartWait));
        }
        else
        {
            StartPlayerTurn(intervalBattleStartWait);
        }
    }

    IEnumerator MonsterFirstStrike(float interval)
    {

        // After the wait, it announces the strike, zeroes the monster's turn counter, waits again,
        // and then lets AddTurnAfter choose the next step through IsMonsterTurn, without advancing
        // the player's turn.
        yield return new WaitForSeconds(interval);

        _NormalEvent.SetMessage(string.Format(StringData.Get(Str.BE_FMT_MONSTER_FIRST_ATTACK), _MonsterData.MonsterName));

        _MonsterData.Turn = 0;
        UpdateMonsterTurn();

        yield return new WaitForSeconds(interval);

        AddTurnAfter();
    }

    /// <summary>
    /// スキル発動待ちモードに移行
    /// カード側に渡されているスキルの情報を参照しつつ、各画面要素に反映する
    /// </summary>
    public void SkillMode()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        Entity_SkillData.Param selectedSkill = _CardManager.GetSkillData();
        // When there is no selectable skill, or the skill has the same EffectType as the previous
        // one, the button reshuffles the cards once the tutorial is passed; during the tutorial it
        // does nothing.
        if (selectedSkill == null || !IsSkillEnable())
        {
            if (TutorialController.GetInstance().IsPassed)
            {
                _CardManager.ShuffleCard();
            }
            else
            {
                return;
            }
        }
        else
        {
            // Otherwise it opens the confirmation window, and OnCkickUseSkill carries out the
            // skill.
            SkillWindow.SetActive(true);
            SkillUseButton.SetActive(true);
            SkillCancelButton.SetActive(true);
            SkillMessageWindow.SetActive(true);

            SkillUseButtonText.text = StringData.Get(Str.BE_BUTTON_USE_SKILL);
            SkillCancelButtonText.text = StringData.Get(Str.BE_BUTTON_USE_SKILL_CANCEL);

            SkillMainText.text = _CardManager.GetSkillDescription(selectedSkill);
        }
    }

    /// <summary>
    /// スキル発動」をクリック
    /// </summary>
    public void OnCkickUseSkill()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        Entity_SkillData.Param selectedSkill = _CardManager.GetSkillData();
        if (selectedSkill == null)
        {
            return;
        }

        CardStatus.Effect effectType = (CardStatus.Effect)selectedSkill.EffectType;

        // Input and the button panel close before the skill message so the player cannot act twice
        // during the effect.
        _NormalEvent.DisableInput();
        _NormalEvent.MainText.text = string.Empty;

        _Button.CloseButtonClick();

        _NormalEvent.SetMessage(SkillLoad.GetMessage(selectedSkill));

        soundManager.PlaySE(SoundManager.SE.SkillUse);

        // SkillOldType is recorded before the skill is spent, so IsSkillEnable rejects the same
        // EffectType on the next selection until a new battle resets it to 0.
        SkillOldType = selectedSkill.EffectType;
        _CardManager.UseSkill(effectType);

        // Only the stat or heal part is applied here. Slash, Stab and Blow raise attack by
        // EffectVolume, Spell raises magic, Heal passes EffectVolume and Number, Guard raises
        // avoidance, and any other effect changes nothing in this switch.
        switch (effectType)
        {
            case CardStatus.Effect.Slash:
            case CardStatus.Effect.Stab:
            case CardStatus.Effect.Blow:
                playerData.SkillUpAtk(selectedSkill.EffectVolume);
                break;
            case CardStatus.Effect.Spell:
                playerData.SkillUpMagic(selectedSkill.EffectVolume);
                break;
            case CardStatus.Effect.Heal:
                playerData.SkillHeal(selectedSkill.EffectVolume, selectedSkill.Number);
                break;
            case CardStatus.Effect.Guard:
                playerData.SkillUpAvoid(selectedSkill.EffectVolume);
                break;
        }

        UpdateMonsterHpGauge();
    }

    /// <summary>
    /// 逃走の選択
    /// いろいろ制御が入り組んでおりますので
    /// 影響範囲や影響する可能性のある部分を把握して修正願います
    /// </summary>
    public void EscapeMode()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The arena and black-knight checks come before IsBossBattle because IsBossBattle is also
        // true on the black-knight stage. Both cases leave through the warp window instead of
        // rolling an escape.
        if (playerData.IsInArena())
        {
            // アリーナモードならその場から離脱
            _WarpWindowController.WarpMode();
        }
        else if (playerData.IsBlackKnightStage())
        {
            // 闇騎士チャレンジならその場から離脱
            _WarpWindowController.WarpMode();
        }
        else if (IsBossBattle())
        {
            // ボスの場合は逃走できない
            SetMessage(StringData.Get(Str.BE_CANNOT_ESCAPE_BATTLE));
            _NormalEvent.ButtonScreen.SetActive(false);
        }
        else
        {
            // Regular escape: it locks cards and input, shows the attempt message, and after 1
            // second waitforSecond calls BattleEscape.
            soundManager.PlaySE(SoundManager.SE.FootStep);
            _CardManager.SetEnableCard(false);
            _NormalEvent.DisableInput();
            _NormalEvent.SetMessage(string.Format(StringData.Get(Str.BE_FMT_ESCAPE), playerData.PlayerName));
            _NormalEvent.ButtonScreen.SetActive(true);
            StartCoroutine(waitforSecond(1.0f));
        }
    }

    /// <summary>
    /// 敵からの逃走抽選
    /// </summary>
    public void BattleEscape(bool isForceEscape = false)
    {

        // The percent passed to the check grows with the monster's agility (×3) and shrinks with
        // AvoidRate, and a passing check means the escape fails. For example, agility 10 and
        // AvoidRate 5 pass 25.
        bool isEscapeSuccess = (Probability.DetectFromPercent(_MonsterData.Monsteragi * 3 - _PlayerStatus.AvoidRate) == false);
        bool isBossStage = IsBossBattle();

        // Boss battles, including the black-knight stage, never escape, even when forced. An
        // escape item used in such a fight ends up in the failure branch.
        if ((isEscapeSuccess && !isBossStage) || (isForceEscape && !isBossStage))
        {
            // A successful escape still costs a player turn. Battle status is reset, and after 1
            // second waitSecond calls GetNormalMode.
            playerData.AddTurn();
            _NormalEvent.SetMessage(StringData.Get(Str.BE_ESCAPE_SUCCESS));
            playerData.ResetStatusForBattleEnd(true);
            MonsterMask.SetActive(false);
            _NormalEvent.ButtonScreen.SetActive(true);
            
            StartCoroutine(waitSecond(1.0f));
        }
        else
        {
            _NormalEvent.SetMessage(StringData.Get(Str.BE_ESCAPE_FAILED));
            _NormalEvent.ButtonScreen.SetActive(false);
            // A failed attempt hands the turn to the monster; passing true makes EnemyAttack
            // decrement its turn counter instead of resetting it.
            StartCoroutine(EnemyAttack(true));
        }
    }

    public void ShowBattleImage()
    {
        // Restores the normal 4× layout first so an 8× last-boss image does not carry over to the
        // next monster.
        SetMonsterImage(false, false);

        Monster.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + _MonsterData.Imagename);
        MonsterMask.SetActive(true);
        EnemyGauge.SetActive(true);
        EnemyTurn.SetActive(true);
        BattleButton_L.SetActive(true);
        BattleButton_R.SetActive(true);
        BattleButton_LText.text = StringData.Get(Str.BE_BUTTON_SKILL);
        BattleButton_LText2.text = string.Empty;
        // The right button's label follows EscapeMode's branches: warp in the arena, cancel on the
        // black-knight stage, escape otherwise.
        if (playerData.IsInArena()){
            BattleButton_RText.text = StringData.Get(Str.BE_BUTTON_WARP);
        }
        else if(playerData.IsBlackKnightStage())
        {
            BattleButton_RText.text = StringData.Get(Str.BE_BUTTON_WARP_CANCEL);
        }
        else
        {
            BattleButton_RText.text = StringData.Get(Str.BE_BUTTON_ESCAPE);
        }
        BattleButton_L.SetActive(true);
        BattleButton_R.SetActive(true);
        MonsterMask.SetActive(true);
        EnemyGauge.SetActive(true);
        EnemyTurn.SetActive(true);

        UpdateMonsterHpGauge();
        UpdateMonsterTurn();
    }

    /// <summary>
    /// スキルボタンのテキストを更新
    /// </summary>
    public void UpdateSkillButton(bool isEnable)
    {
        
        // The label switches to shuffle when SkillCheck finds no usable skill, which matches
        // SkillMode's reshuffle path.
        BattleButton_LText.text = isEnable
            ?StringData.Get(Str.BE_BUTTON_SKILL)
            :StringData.Get(Str.BE_BUTTON_SHUFFLE)
            ;
    }

    public void UpdateMonsterHpGauge()
    {
        // Max HP comes from the table entry, not from _MonsterData.Monstermaxhp, and current HP is
        // clamped into 0..max. For example, 30 of 120 fills 0.25, and the black knight's 999999999
        // clamps to a full gauge.
        int maxHp = _MonsterStatus.GetMonsterData(_MonsterData.Monsterid).Monsterhp;
        int currentHp = Mathf.Clamp(_MonsterData.Monsterhp, 0, maxHp);

        EnemyGauge.GetComponent<Image>().fillAmount = (float)currentHp / maxHp;
    }

    public void DeleteBattleImage()
    {
        MonsterMask.SetActive(false);
        EnemyGauge.SetActive(false);
        EnemyTurn.SetActive(false);
        BattleButton_L.SetActive(false);
        BattleButton_R.SetActive(false);

    }



    /// <summary>
    /// 戦闘演出が終了するまで待機（逃走演出用）
    /// </summary>
    private IEnumerator waitforSecond(float sec)
    {
        yield return new WaitForSeconds(sec);

        // Runs the escape roll only after the footstep message has been on screen for `sec`
        // seconds.
        BattleEscape();
    }

    /// <summary>
    /// 戦闘演出が終了するまで待機（通常用）
    /// </summary>
    private IEnumerator waitSecond(float sec)
    {
        // Input stays disabled during the wait, and GetNormalMode then hands control back to
        // NormalEvent.
        _NormalEvent.DisableInput();

        yield return new WaitForSeconds(sec);

        _NormalEvent.GetNormalMode();
    }

    private void UpdateMonsterTurn()
    {
        // Unlike UpdateMonsterHpGauge, this uses the instance's Monstermaxhp for the life ratio.
        uiUpdate.EnemyTurn(_MonsterData.Turn);
        uiUpdate.EnemyLife((float)_MonsterData.Monsterhp / _MonsterData.Monstermaxhp);
    }

    /// <summary>
    /// プレーヤーのターンを増やし、各々の調整メソッドを呼び出す
    /// </summary>
    public void AddTurn(int turn = 1)
    {
        // Order matters: the monster's counter drops by `turn`, its UI refreshes, and then the
        // player's turn count and both sides' per-turn skill parameters advance before
        // AddTurnAfter picks the next step.
        _NormalEvent.DisableInput();

        bool isDeadMonster = _MonsterData.MinusTurn(turn);

        UpdateMonsterTurn();
        UpdateMonsterHpGauge();
        playerData.AddTurn();
        playerData.UpdateSkillParamByTurn();
        _MonsterData.UpdateSkillParamByTurn();

        _PlayerStatus.ShowStatus(true);

        AddTurnAfter();
    }

    private string AddDamageMessage(string msg, string because, int damage)
    {
        string format = string.Empty;
        // Builds one bad-status damage line and applies the damage as a side effect. The first
        // line uses the plain format and later ones the _PLUS format, each appended to msg;
        // CheckBadStatusAndGetMessage calls it for poison and then bleed.
        if(msg == string.Empty)
        {
            format = StringData.Get(Str.BE_FMT_BAD_STATUS_DAMAGE);
        }
        else
        {
            format = StringData.Get(Str.BE_FMT_BAD_STASUS_DAMAGE_PLUS);
        }

        string msgPlus = string.Format(format, playerData.PlayerName, because, damage);
        msg = string.Format("{0}{1}", msg, msgPlus);
        playerData.AddDamage(damage);
        return msg;
    }

    private void AddTurnAfter()
    {
        // Cards are locked here; they are unlocked again only at the end of ShowPlayerTurnMessage.
        _CardManager.SetEnableCard(false);

        // The tutorial runs its own script and bypasses every check below.
        if (IsInTutorial())
        {
            TutorialPlay();
            return;
        }

        if (IsSkillDisable)
        {
            SkillDisableTurn--;
        }

        // Player death and the black-knight turn limit are checked before the monster's death, so
        // if both fall together the result is a game over.
        if (playerData.IsDead() || IsBattleEndInBlackStage())
        {
            _NormalEvent.GameOver();
            return;
        }

        if (_MonsterData.IsDead())
        {
            // Stage-6 bosses 5 and 7 play closing dialogue whose callback starts BattleWin, so
            // only the music is stopped here.
            if (CheckBossDestroyedMessage())
            {
                soundManager.StopBGM();
                return;
            }
            else
            {
                StartCoroutine(BattleWin());
            }
        }
        else
        {
            // Whether the monster or the player acts next depends only on the monster's turn
            // counter.
            if (_MonsterData.IsMonsterTurn())
            {
                _NormalEvent.DisableInput();
                StartCoroutine(EnemyAttack());
            }
            else
            {
                StartPlayerTurn(intervalPlayerTurnMsg);
            }
        }
    }

    /// <summary>
    /// 闇騎士チャレンジで規定ターンを経過したか
    /// </summary>
    private bool IsBattleEndInBlackStage()
    {
        // For example, with BlackKnightTurn 20 the challenge ends once PlayerTurn reaches 20.
        return playerData.IsBlackKnightStage() && playerData.PlayerTurn >= BlackKnightTurn;
    }

    /// <summary>
    /// 敵を倒したときの処理
    /// </summary>
    private IEnumerator BattleWin()
    {
        soundManager.StopBGM();
        soundManager.PlaySE(SoundManager.SE.WinBattle);

        _NormalEvent.DisableInput();
        _CardManager.SetEnableCard(false);
        MonsterMask.SetActive(false);

        string format = playerData.IsJapanStage()
            ? StringData.Get(Str.BE_FMT_WIN_JP)
            : StringData.Get(Str.BE_FMT_WIN);
        // The message is built from the monster's values before the rewards are applied.
        string msg = string.Format(format, _MonsterData.MonsterName, _MonsterData.Monsterexp, _MonsterData.Monstergold);

        // Gold and experience are granted and IsInBattle cleared before the first wait.
        playerData.AddGold(_MonsterData.Monstergold);
        playerData.AddExp(_MonsterData.Monsterexp);

        IsInBattle = false;
        _PlayerStatus.ShowStatus(false);

        _NormalEvent.SetMessage(msg);
        yield return new WaitForSeconds(intervalBattleAfterMsg);

        /**
         * レベルアップ判定　＆　処理
         */
        if (playerData.isCanLeveUp())
        {
            // isCanLeveUp is checked once, so at most one LevelUp is run and announced per victory
            // here.
            soundManager.PlaySE(SoundManager.SE.LvUp);

            playerData.LevelUp();

            _PlayerStatus.ShowStatus(false);
            msg = string.Format(StringData.Get(Str.BE_FMT_LEVEL_UP), playerData.PlayerName, playerData.PlayerLv);
            _NormalEvent.SetMessage(msg);

            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);
        }

        /**
         * 呪い解除判定　＆　実施
         */
        bool isCursed = playerData.IsCurse;
        // IsCurse is captured before ResetStatusForBattleEnd(false) so the release message appears
        // only when that reset actually lifted a curse.
        playerData.ResetStatusForBattleEnd(false);
        if (isCursed && !playerData.IsCurse)
        {
            _NormalEvent.SetMessage(StringData.Get(Str.BE_RELEASE_CURSE));
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);
        }

        /**
         * モンスタードロップ　＆　宝箱　
         */
        if (Lib.IsPercent100(_MonsterData.Droprate))
        {
            // On a successful roll against Droprate, the drop is shown and the treasure flow takes
            // over input; otherwise waitSecond(0) returns straight to normal mode.
            _TresureEvent.MonsterDropItemGet(_MonsterData);
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);

            _NormalEvent.EnableInput(false);
            _TresureEvent.TreasureGet();
        }
        else
        {
            StartCoroutine(waitSecond(0f));
        }
    }

    public bool CheckBossDestroyedMessage()
    {
        // Boss 6 breaks out and returns false, so AddTurnAfter starts BattleWin directly without
        // dialogue.
        int bossNo = GetBossNumber();
        if (playerData.StageNumber == 6 && bossNo >= 5)
        {
            switch (bossNo)
            {
                case 5:
                    PlayMessageLastBoss1After();
                    return true;
                case 6:
                    break;
                case 7:
                    PlayMessageLastBoss3After();
                    return true;
            }
        }

        return false;
    }

    public void DestroyedLastBoss()
    {
        // Ends the run: clears the battle flag, records the stage clear, the minimum clear turn
        // and the clear count, resets the game-clear state, then loads EndingScene.
        IsInBattle = false;
        playerData.SetClearFlag(playerData.StageNumber, true);
        playerData.RegisterMinClearTurn();
        playerData.AddClearCount();
        playerData.ResetGameClear();

        SceneFadeManager.GetInstance().MoveScene("EndingScene");
    }

    /// <summary>
    /// ボス戦闘か判定
    /// </summary>
    public bool IsBossBattle()
    {
        // The black-knight stage counts as a boss battle at any meter, which blocks escape and
        // selects boss music.
        return GetBossNumber() > 0 || playerData.IsBlackKnightStage();
    }

    /// <summary>
    /// 現在のメーター数に対応するボス番号を返します（ボスがいない場合は0）。
    /// </summary>
    public int GetBossNumber()
    {
        int stageNumber = playerData.StageNumber;
        StageData stageData = _StageDataStatus.GetData(playerData.StageNumber);
        int meter = playerData.MeterCount;
        int boss = 0;

        // The first matching BossNLength wins. For example, with Boss1Length 50, Boss2Length 100
        // and meter 100 the result is 2; no match gives 0.
        if (stageData.Boss1Length == meter)
        {
            boss = 1;
        }
        else if (stageData.Boss2Length == meter)
        {
            boss = 2;
        }
        else if (stageData.Boss3Length == meter)
        {
            boss = 3;
        }
        else if (stageData.Boss4Length == meter)
        {
            boss = 4;
        }
        else if (stageData.Boss5Length == meter)
        {
            boss = 5;
        }

        // Stage 6 adds two more bosses 10 and 20 meters past Boss5Length. For example, Boss5Length
        // 300 and meter 320 give 7. These checks run last and override an earlier match.
        if (stageNumber == 6 && meter == stageData.Boss5Length + 10)
        {
            boss = 6;
        }
        if (stageNumber == 6 && meter == stageData.Boss5Length + 20)
        {
            boss = 7;
        }

        Debug.Log( string.Format("Meter:{0} BossNo:{1}", meter, boss ) );

        return boss;
    }

    /// <summary>
    /// モンスターの敵タイプ
    /// </summary>
    public enum EnemyType
    {
         Normal = 0 // 通常
        ,Rare // レア
        ,Cross // 十字架
        ,Cemetary // 墓地
        ,Boss // ボス
        ,Goddess // 女神
        ,Mimic // 宝箱のフリしたモンスター
    }

    void Awake()
    {
        // The singletons are cached before Load, which reads playerData to choose the save prefix.
        uiUpdate = UIUpDate.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
        Load();

        // ボスフラッシャー用
        RectTransform rt = Monster.GetComponent<RectTransform>();
        // The Monster image's starting Y is kept so SetMonsterImage can put normal-size images
        // back after the last-boss layout has moved it.
        MonsterPosY = rt.anchoredPosition.y;
    }

    private void Start()
    {
        InitDungeonAnimation();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void InitDungeonAnimation()
    {
        // Each animation's finish hides all seven, so whichever effect ends also clears any other
        // still visible.
        attackAnimeSlash.onFinished += StopAnimation;
        attackAnimeStab.onFinished += StopAnimation;
        attackAnimeBlow.onFinished += StopAnimation;
        attackAnimeMagic.onFinished += StopAnimation;
        attackAnimeIce.onFinished += StopAnimation;
        attackAnimeFire.onFinished += StopAnimation;
        attackAnimeThunder.onFinished += StopAnimation;
    }

    private void StopAnimation()
    {
        attackAnimeSlash.HideAnimationObject();
        attackAnimeStab.HideAnimationObject();
        attackAnimeBlow.HideAnimationObject();
        attackAnimeMagic.HideAnimationObject();
        attackAnimeIce.HideAnimationObject();
        attackAnimeFire.HideAnimationObject();
        attackAnimeThunder.HideAnimationObject();
    }

    /// <summary>
    /// 必殺演出開始
    /// </summary>
    /// <returns>アニメーションの秒数</returns>
    public float ShowAttackAnimation(CardStatus.Effect type)
    {
        // Returns 0 for Heal, Guard and any effect without an animation, so a caller waiting on
        // the result does not pause.
        float sec = 0;
        SpriteAnimation spriteAnimation = null;
        switch (type)
        {
            case CardStatus.Effect.Slash:
                spriteAnimation = attackAnimeSlash;
                break;
            case CardStatus.Effect.Stab:
                spriteAnimation = attackAnimeStab;
                break;
            case CardStatus.Effect.Blow:
                spriteAnimation = attackAnimeBlow;
                break;
            case CardStatus.Effect.Spell:
                spriteAnimation = attackAnimeMagic;
                break;
            case CardStatus.Effect.Heal:
            case CardStatus.Effect.Guard:
                break;
        }

        if (spriteAnimation)
        {
            spriteAnimation.PlayAnimation();
            sec = spriteAnimation.GetAnimationSecond();
        }
        return sec;
    }

    /// <summary>
    /// スキル発動可能か
    /// </summary>
    public bool IsSkillEnable()
    {
        Entity_SkillData.Param selectedSkill = _CardManager.GetSkillData();
        // A skill with the same EffectType as the last one used is refused. For example, after a
        // Slash skill another Slash is rejected until a different type is used or a new battle
        // resets SkillOldType.
        return selectedSkill != null && selectedSkill.EffectType != SkillOldType;
    }

    public bool SkillCheck()
    {
        // Clears the card manager's disable flag before re-evaluating; ShowPlayerTurnMessage calls
        // this at the start of each player turn.
        _CardManager.ResetSkillDisableFlag();
        Entity_SkillData.Param selectedSkill = _CardManager.GetSkillData();

        bool isEnable = IsSkillEnable();
        if (isEnable && IsSkillDisable)
        {
            isEnable = false;
        }

        if (isEnable)
        {
            Debug.Log("発動可能スキル：" + selectedSkill.Name);
            // An exception from ShowSkill is logged and swallowed, so the turn continues and the
            // button label is still updated.
            try
            {
                _CardManager.ShowSkill((CardStatus.Effect)selectedSkill.EffectType);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
        else
        {
            _CardManager.HideSkill();
        }

        UpdateSkillButton(isEnable);
        return isEnable;
    }

    public void AddMonsterTurn(int turn)
    {
        // Positive values push the monster's next action further away; the counter and life UI
        // refresh at once.
        _MonsterData.Turn += turn;
        UpdateMonsterTurn();
    }

    public void SetMessage(string message)
    {
        _NormalEvent.SetMessage( message);
    }

    /// <summary>
    /// 敵の攻撃判定と、プレイヤーのターンですよメッセージの表示
    /// </summary>
    public IEnumerator EnemyAttack(bool isEscapeFailed = false)
    {
        yield return new WaitForSeconds(intervalPlayerTurnMsg);

        // The attack patterns are rolled one after another in a fixed order, each with its own
        // Actrate percent, and the first hit wins. Later rates are reached only if every earlier
        // roll misses: Actrate10 10 and Actrate09 20 give a curse about 0.9 × 0.2 = 18% of the
        // time. Branches gated on an existing status or full HP are skipped, and if every roll
        // misses the monster makes a normal attack.
        string msg1 = string.Empty;
        string msg2 = string.Empty;
        string name = playerData.PlayerName;
        bool isEscape = false;
        bool isCardLevelDown = false;
        bool isBleed = false;
        SoundManager.SE se = SoundManager.SE.MonsterAttack;
        isAvoidEnemyAttack = false;

        // Supplies the equipment resistance checks used by the curse, bleed, stone, paralysis and
        // poison branches.
        EquipLoad equipLoad = _PlayerStatus.equipLoad;

        /**
         * 敵の攻撃パターン
         */
        if (isHitPercent(_MonsterData.Actrate10))
        {
            // カードレベルダウン
            msg1 = StringData.Get(Str.BE_BE_MONSTER_ATTACK_LV_DOWN);
            // Card level loss has no resistance or dodge check; it is applied after the
            // announcement pause.
            msg2 = StringData.Get(Str.BE_CARD_LV_DOWN);
            se = SoundManager.SE.Monster_Cry;
            isCardLevelDown = true;
        }
        else if (isHitPercent(_MonsterData.Actrate09) && !playerData.IsCurse)
        {
            // 呪い
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_CURSE);
            se = SoundManager.SE.Monster_Curse;
            // Equipment resistance blocks the curse entirely. When SetCurse returns false, the
            // already-cursed text is shown instead.
            if (equipLoad.IsResistCurse())
            {
                msg2 = GetResistMessage();
            }
            else if (playerData.SetCurse())
            {
                msg2 = string.Format(StringData.Get(Str.BE_FMT_MONSTER_ATTACK_CURSE_DESC), name, playerData.MaxTurnCurse);
                StartPlayerDamageAnimation();
            }
            else
            {
                msg2 = string.Format(StringData.Get(Str.BE_FMT_ALREADY_CURSED), name);
            }
        }
        else if (isHitPercent(_MonsterData.Actrate08))
        {
            // 出血
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_BLEED);
            if (equipLoad.IsResistBleed())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                // Bleed first deals a normal hit against half defence. If it is not dodged, the
                // message is replaced by the bleed text, which recomputes the same deterministic
                // damage for display, and then bleeding is set.
                msg2 = EnemyAttackToPlayer(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 2);
                if (!this.isAvoidEnemyAttack)
                {
                    msg2 = string.Format(StringData.Get(Str.BE_FMT_BLEED_DAMAGE), playerData.PlayerName, GetCalcDamage(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 2));
                    playerData.SetBleed();
                }
            }
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Cut;
        }
        else if (isHitPercent(_MonsterData.Actrate07) && !playerData.IsStone)
        {
            // 封印
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_STONE);
            if (equipLoad.IsResistStone())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                msg2 = EnemySpecialAttackToPlayer("dummy");
                if (!isAvoidEnemyAttack)
                {
                    // Stoning is applied only when the accuracy roll was not dodged; a false
                    // return from SetStone means the player was already stoned.
                    if (playerData.SetStone())
                    {
                        msg2 = string.Format(StringData.Get(Str.BE_FMT_MONSTER_ATTACK_STONE_DESC), name, playerData.MaxTurnStone);
                        StartPlayerDamageAnimation();
                    }
                    else
                    {
                        msg2 = string.Format(StringData.Get(Str.BE_FMT_ALREADY_STONED), name);
                    }
                }
            }
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Stone;
        }
        else if (isHitPercent(_MonsterData.Actrate06) && !playerData.IsParalysis)
        {
            // 麻痺
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_PARALYSIS);
            if (equipLoad.IsResistPalysis())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                // The paralysis format is filled with the player name inside
                // EnemySpecialAttackToPlayer, and the status is set only on a hit.
                msg2 = EnemySpecialAttackToPlayer(StringData.Get(Str.BE_FMT_STATUS_PARALYSIS));
                if (!isAvoidEnemyAttack)
                {
                    playerData.SetParalysis();
                }
            }
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_palaly;
        }
        else if (isHitPercent(_MonsterData.Actrate05) && !playerData.IsPoison)
        {
            // 毒
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_POISON);
            if (equipLoad.IsResistPoison())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                msg2 = EnemySpecialAttackToPlayer(StringData.Get(Str.BE_FMT_STATUS_POISON));
                if (!isAvoidEnemyAttack)
                {
                    playerData.SetPoison();
                }
            }
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.Monster_Poison;
        }
        else if (isHitPercent(_MonsterData.Actrate04) && !_MonsterData.IsHpFull())
        {
            // 状態異常回復
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_HEAL);
            // Heals twice Monstermag, and the message reports the amount AddHp returns.
            int heal = (_MonsterData.Monstermag * 2);
            heal = _MonsterData.AddHp(heal);
            msg2 = string.Format(StringData.Get(Str.BE_FMT_MONSTER_HEALING), _MonsterData.MonsterName, heal);
            se = SoundManager.SE.HpRecoverry;
        }
        else if (isHitPercent(_MonsterData.Actrate03))
        {
            // 魔法攻撃
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_SPELL);
            // Magic is reduced by a quarter of the player's MagTotal rather than by defence;
            // critical hits below use a quarter of DefTotal and normal attacks half of it.
            msg2 = EnemyAttackToPlayer(_MonsterData.Monstermag, _PlayerStatus.MagTotal / 4);
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterSpell;
        }
        else if (isHitPercent(_MonsterData.Actrate02))
        {
            // クリティカル
            msg1 = StringData.Get(Str.BE_FMT_MONSTER_ATTACK_CRITICAL);
            msg2 = EnemyAttackToPlayer(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 4);
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterAttack;
        }
        else if (isHitPercent(_MonsterData.Actrate01))
        {
            // 逃走
            msg1 = StringData.Get(Str.BE_FMT_ESCAPE);
            // The monster flees without a damage message; after the waits, normal mode resumes
            // without any monster-turn processing.
            isEscape = true;
            se = SoundManager.SE.FootStep;
        }
        else
        {
            // 通常攻撃
            msg1 = StringData.Get(Str.BE_FMT_ATTACK);
            msg2 = EnemyAttackToPlayer(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 2);
            se = (isAvoidEnemyAttack) ? SoundManager.SE.AttackMiss : SoundManager.SE.MonsterAttack;
        }

        soundManager.PlaySE(se);

        // msg1 formats take the monster name at {0}, while msg2 is already complete or empty.
        SetMessage(string.Format(msg1, _MonsterData.MonsterName));

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        // The card level loss lands after the announcement pause, together with its result
        // message.
        if (isCardLevelDown)
        {
            _CardManager.LevelDown(1);
        }
        SetMessage(msg2);

        UpdateMonsterHpGauge();

        _PlayerStatus.ShowStatus(false);

        yield return new WaitForSeconds(intervalEnemyAttackAfter);

        // Every monster action, fleeing included, advances the player's turn count.
        playerData.AddTurn();

        if (isEscape)
        {
            _NormalEvent.GetNormalMode();
        }
        else
        {
            // After a failed escape the monster's counter only drops by one; otherwise it is reset
            // for a fresh countdown.
            if (isEscapeFailed)
            {
                _MonsterData.MinusTurn(1);
            }
            else
            {
                _MonsterData.ResetTurn();
            }

            UpdateMonsterTurn();
            playerData.UpdateSkillParamByTurn();
            _MonsterData.UpdateSkillParamByTurn();
            AddTurnAfter();
        }
    }

    private string GetResistMessage()
    {
        // Shared text for every status attack blocked by equipment resistance.
        return string.Format(StringData.Get(Str.BE_FMT_ATTACK_NO_EFFECT), playerData.PlayerName);
    }

    public void SetBGM()
    {
        // Later checks override earlier ones: boss 7 replaces the boss theme, and a Japan stage
        // plays Battle_J even for bosses.
        SoundManager.BGM bgm = SoundManager.BGM.Battle;
        if (IsBossBattle())
        {
            bgm = SoundManager.BGM.BossBattle;
        }

        if (GetBossNumber() == 7)
        {
            bgm = SoundManager.BGM.LastBossBattle;
        }

        if (playerData.IsJapanStage())
        {
            bgm = SoundManager.BGM.Battle_J;
        }

        soundManager.PlayBGM(bgm, false);
    }

    public void StartPlayerTurn(float wait)
    {
        StartCoroutine(ShowPlayerTurnMessage(wait));
    }

    private IEnumerator ShowPlayerTurnMessage(float wait)
    {
        yield return new WaitForSeconds(wait);

        // Refreshes the skill button and card highlight before any message, including on turns
        // lost to paralysis.
        SkillCheck();

        string msg = string.Format(StringData.Get(Str.BE_FMT_MONSTER_WAITING), _MonsterData.MonsterName);
        bool isParalysys = false;
        // Paralysis skips the turn with probability ParalysisPercent. For example, 0.3 becomes 30,
        // and Random.Range(0,100) lands below 30 on 30 of its 100 values.
        if (playerData.IsParalysis && UnityEngine.Random.Range(0, 100) < (int)(playerData.ParalysisPercent * 100))
        {
            msg = string.Format(StringData.Get(Str.BE_FMT_IN_PARALYSIS), playerData.PlayerName);
            isParalysys = true;
            soundManager.PlaySE(SoundManager.SE.Monster_palaly);
        }

        if (isFirstBadStatusSkip) {
            // 状態異常による、初回ターン強制進行を抑制
            isFirstBadStatusSkip = false;
        } else {
            // A bad-status tick can kill the player; in that case the death message is shown and
            // DelayGameOver takes over, skipping saving and input.
            msg = CheckBadStatusAndGetMessage(msg);
            if (playerData.IsDead())
            {
                SetMessage(msg);
                _PlayerStatus.ShowStatus(false);
                _NormalEvent.DelayGameOver();
                yield break;
            }

        }

        bool isInTutorial = IsInTutorial();
        // During the tutorial the tutorial controller owns the message text.
        if (!isInTutorial)
        {
            SetMessage(msg);
        }

        // A paralysed player loses the action: after another wait, AddTurn advances both sides as
        // if the turn had been spent.
        if (isParalysys)
        {
            yield return new WaitForSeconds(wait);
            AddTurn();
            yield break;
        }

        _PlayerStatus.ShowStatus(true);
        // State is saved at the start of every usable player turn, before input opens, so a resume
        // lands on this same turn.
        Save();
        playerData.Save();
        _NormalEvent.EnableInput(false);
        _CardManager.SetEnableCard(true);

        if (isInTutorial)
        {
            _NormalEvent._TutorialController.EnableInput();
        }
    }

    private bool IsAvoidMonsterAttack()
    {
        // AvoidRate works as a whole percent: 25 dodges on 25 of 100 draws, 0 never dodges, and
        // 100 or more always dodges.
        return UnityEngine.Random.Range(0, 100) < _PlayerStatus.AvoidRate;
    }

    /// <summary>
    /// 特殊攻撃用　（ダメージ id不定だが、文面調整したかった用）
    /// </summary>
    public string EnemySpecialAttackToPlayer(string msgFormat)
    {
        // Unlike EnemyAttackToPlayer, this dodge check also runs during the tutorial. A hit only
        // plays the flash and deals no damage; the caller applies the status. The chosen format
        // takes the player name at {0}.
        if (IsAvoidMonsterAttack())
        {
            isAvoidEnemyAttack = true;
            msgFormat = StringData.Get(Str.BE_FMT_AVOID_ATTACK);
        }
        else
        {
            StartPlayerDamageAnimation();
        }

        return string.Format(msgFormat, playerData.PlayerName);
    }

    private string EnemyAttackToPlayer(int atk, int def, bool isDoubleDamage = false)
    {
        // Dodging is switched off during the tutorial, so every damaging monster attack there
        // connects.
        if (IsAvoidMonsterAttack() && !IsInTutorial())
        {
            isAvoidEnemyAttack = true;
            return string.Format( StringData.Get(Str.BE_FMT_AVOID_ATTACK), playerData.PlayerName );
        }

        StartPlayerDamageAnimation();
        // Damage is applied to the player here, before the message is returned.
        int damage = GetCalcDamage(atk, def, isDoubleDamage);
        playerData.AddDamage(damage);
        return string.Format(StringData.Get(Str.BE_FMT_DAMAGED), playerData.PlayerName, damage);
    }

    private int GetCalcDamage(int atk, int def, bool isDoubleDamage = false)
    {
        // Attack, optionally ×1.5 and truncated, minus defence, with a floor of 1: atk 20 and def
        // 8 give 12, the ×1.5 case gives 30 − 8 = 22, and atk 5 with def 10 gives 1.
        return Mathf.Max(1, (int)(atk * (isDoubleDamage ? 1.5f : 1)) - def);
    }

    private bool isHitPercent(int percent)
    {
        // Random.Range(0,100) yields 0–99, so percent 30 hits 30% of the time, 0 or less never,
        // and 100 or more always.
        return UnityEngine.Random.Range(0, 100) < percent;
    }

    public void StartPlayerDamageAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(colorDamageFlash));
    }

    public float StartPlayerHealAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(colorHealFlash));
        // Returns the wait a caller needs before its next message: the flash time plus
        // intervalAfterFlashMessage.
        return intervalDamageFlash + intervalAfterFlashMessage;
    }

    public float StartPlayerGuardAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(colorGuadAnimation));
        return intervalDamageFlash + intervalAfterFlashMessage;
    }

    private IEnumerator PlayerDamageAnimation(Color color)
    {
        // Blinks the touch-cancel panel: even steps take the colour, odd steps clear it, and it
        // always ends clear. The defaults give 20 steps of 0.05 s across the 1-second
        // intervalDamageFlash.
        int count = countDamageFlash * 2;
        float interval = intervalDamageFlash / (count);

        UnityEngine.UI.Image image = _NormalEvent.ToutchCancelPanel.GetComponent<UnityEngine.UI.Image>();
        for (int i = 0; i < count; i++)
        {
            image.color = i % 2 == 0 ? color : Color.clear;
            yield return new WaitForSeconds(interval);
        }

        image.color = Color.clear;
    }

    public void UseItemBlinding(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemBlindingStart(itemData, msg1));
    }

    private IEnumerator UseItemBlindingStart(ItemData itemData, string msg1)
    {
        SetMessage(msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorBindingFlash));

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        // An EffectVolume of 0 or less falls back to 3 turns.
        int turn = itemData.EffectVolume > 0 ? itemData.EffectVolume : 3;

        // Pushing the monster's counter back delays its next action, and AddTurn then charges a
        // turn for using the item.
        _MonsterData.AddTurn(turn);
        UpdateMonsterTurn();
        SetMessage(string.Format(StringData.Get(Str.BE_FMT_ADD_ENEMY_TURN),_MonsterData.MonsterName, turn));

        yield return new WaitForSeconds(intervalEnemyAttackAfter);
        AddTurn();
    }

    public void UseItemDamage(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemDamageStart(itemData, msg1));
    }

    private IEnumerator UseItemDamageStart(ItemData itemData, string msg1)
    {
        SetMessage(msg1 + "\n" + itemData.ItemComment2);

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        // The ice animation and the generic item sound are the default for attributes other than
        // Fire, Water and Dragon.
        var spriteAnimation = attackAnimeIce;

        var animeType = (EquipData.AttributeType)itemData.ItemAtt;
        var se = SoundManager.SE.AttackItem;
        switch (animeType)
        {
            case EquipData.AttributeType.Fire:
                spriteAnimation = attackAnimeFire;
                se = SoundManager.SE.Magic_Flame;
                break;
            case EquipData.AttributeType.Water:
                spriteAnimation = attackAnimeIce;
                se = SoundManager.SE.Magic_Ice;
                break;
            case EquipData.AttributeType.Dragon:
                spriteAnimation = attackAnimeThunder;
                se = SoundManager.SE.Magic_Thunder;
                break;
        }
        spriteAnimation.PlayAnimation();
        soundManager.PlaySE(se);
        yield return new WaitForSeconds(spriteAnimation.GetAnimationSecond());

        float powerUpRate = 1.0f;
        // A matching non-zero attribute multiplies the item's power by AttackWeaponPlusRate. For
        // example, EffectVolume 40 against a matching monster deals 60 with the default 1.5.
        // Monster defence is not applied.
        if(_MonsterData.MonsterAtt != 0 && itemData.ItemAtt == _MonsterData.MonsterAtt)
        {
            powerUpRate = AttackWeaponPlusRate;
        }
        Debug.Log("powerUpRate:" + powerUpRate);

        int damage = (int)(itemData.EffectVolume * powerUpRate);

        SetMessage(string.Format(StringData.Get(Str.BE_FMT_ATTACK_DAMAGE),_MonsterData.MonsterName, damage));

        _MonsterData.AddDamage(damage);
        UpdateMonsterHpGauge();

        yield return new WaitForSeconds(intervalEnemyAttackAfter);
        AddTurn();
    }


    public void UseItemEscape(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemEscapeStart(itemData, msg1));
    }

    private IEnumerator UseItemEscapeStart(ItemData itemData, string msg1)
    {
        SetMessage(msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorEscapeFlash));

        yield return new WaitForSeconds(intervalEnemyAttackPre);
        // Outside boss battles the escape is forced. In a boss battle false is passed, so
        // BattleEscape's boss check makes it fail and the monster attacks.
        BattleEscape(!IsBossBattle());
    }

    /// <summary>
    /// 戦闘中フラグを保存します。
    /// 日本ステージの場合はキーの先頭に「Jp」を付けて保存します。
    /// </summary>
    public static void SaveBattleFlag(bool isInBattle, bool isJapanStageReplace = false)
    {
        // The Jp prefix keeps challenge-stage battle state apart from the keys of the normal run.
        string replaceStr = isJapanStageReplace ? "Jp" : string.Empty;
        PreviewLabs.PlayerPrefs.SetInt(replaceStr + KEY_IS_IN_BATTLE, Lib.GetIntValueByBool(isInBattle));
    }

    private const string KEY_IS_IN_BATTLE = "";
    private const string KEY_SKILL_DISABLE_TURN = "Battle.SkillDisableTurn";
    private const string KEY_SKILL_OLD_TYPE = "Battle.SkillOldType";
    private const string KEY_MONSTERNAME = "Battle.MonsterName";
    private const string KEY_IMAGENAME = "Battle.Imagename";
    private const string KEY_MONSTERATT = "Battle.MonsterAtt";
    private const string KEY_MONSTERATE = "Battle.Monsterate";
    private const string KEY_TURN = "Battle.Turn";
    private const string KEY_MONSTERHP = "Battle.Monsterhp";
    private const string KEY_MONSTERMAXHP = "Battle.Monstermaxhp";
    private const string KEY_MONSTERATK = "Battle.Monsteratk";
    private const string KEY_MONSTERDEF = "Battle.Monsterdef";
    private const string KEY_MONSTERMAG = "Battle.Monstermag";
    private const string KEY_MONSTERAGI = "Battle.Monsteragi";
    private const string KEY_ACTRATE01 = "Battle.Actrate01";
    private const string KEY_ACTRATE02 = "Battle.Actrate02";
    private const string KEY_ACTRATE03 = "Battle.Actrate03";
    private const string KEY_ACTRATE04 = "Battle.Actrate04";
    private const string KEY_ACTRATE05 = "Battle.Actrate05";
    private const string KEY_ACTRATE06 = "Battle.Actrate06";
    private const string KEY_ACTRATE07 = "Battle.Actrate07";
    private const string KEY_ACTRATE08 = "Battle.Actrate08";
    private const string KEY_ACTRATE09 = "Battle.Actrate09";
    private const string KEY_ACTRATE10 = "Battle.Actrate10";
    private const string KEY_MONSTERGOLD = "Battle.Monstergold";
    private const string KEY_MONSTEREXP = "Battle.Monsterexp";
    private const string KEY_MONSTERDROP = "Battle.Monsterdrop";
    private const string KEY_DROPRATE = "Battle.Droprate";
    private const string KEY_ORGMONSTERDATAID = "Battle.orgMonsterDataId";
    private const string KEY_DOWNDEFPERCENT = "Battle.DownDefPercent";

    /// <summary>
    /// 日本ステージをセーブする場合は、プレフィックスにJpを付けるようにしています。
    /// </summary>
    public void Save(bool isJapanStageReplace = true)
    {
        // The Jp prefix applies when requested and the player is in a challenge stage; Load uses
        // the same IsInChallengeStage test, so both sides read and write the same keys.
        bool isJp = isJapanStageReplace && playerData.IsInChallengeStage();
        SaveBattleFlag(IsInBattle, isJp);

        string prefix = isJp ? "Jp" : string.Empty;

        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_SKILL_DISABLE_TURN , SkillDisableTurn);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_SKILL_OLD_TYPE , SkillOldType  );
        // -1 marks that there is no monster, and Load skips rebuilding when it reads that value.
        int orgMonsterId = -1;


        if (_MonsterData != null)
        {
            PreviewLabs.PlayerPrefs.SetString(prefix + KEY_MONSTERNAME , _MonsterData.MonsterName);
            PreviewLabs.PlayerPrefs.SetString(prefix + KEY_IMAGENAME , _MonsterData.Imagename  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERATT , _MonsterData.MonsterAtt  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERATE , _MonsterData.Monsterate  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_TURN , _MonsterData.Turn  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERHP , _MonsterData.Monsterhp  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERMAXHP , _MonsterData.Monstermaxhp  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERATK , _MonsterData.Monsteratk  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERDEF , _MonsterData.Monsterdef  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERMAG , _MonsterData.Monstermag  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERAGI , _MonsterData.Monsteragi  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE01 , _MonsterData.Actrate01  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE02 , _MonsterData.Actrate02  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE03 , _MonsterData.Actrate03  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE04 , _MonsterData.Actrate04  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE05 , _MonsterData.Actrate05  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE06 , _MonsterData.Actrate06  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE07 , _MonsterData.Actrate07  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE08 , _MonsterData.Actrate08  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE09 , _MonsterData.Actrate09  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ACTRATE10 , _MonsterData.Actrate10  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERGOLD , _MonsterData.Monstergold  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTEREXP , _MonsterData.Monsterexp  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_MONSTERDROP , _MonsterData.Monsterdrop  );
            PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_DROPRATE , _MonsterData.Droprate  );
            PreviewLabs.PlayerPrefs.SetFloat(prefix + KEY_DOWNDEFPERCENT , _MonsterData.DownDefPercent  );
            // Only the table id of the original data is stored; Load fetches that entry again and
            // builds the instance from it.
            orgMonsterId = _MonsterData.orgMonsterData.Monsterid;
        }
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_ORGMONSTERDATAID , orgMonsterId  );

    }

    private void LoadOldData()
    {

        // Legacy reader: same key names, but unprefixed and taken from UnityEngine.PlayerPrefs.
        // Skill fields are not read and start at 0.
        IsInBattle = Lib.IsFlagByInt(UnityEngine.PlayerPrefs.GetInt(KEY_IS_IN_BATTLE, 0));
        SkillDisableTurn = 0;
        SkillOldType = 0;

        int orgMonsterId = UnityEngine.PlayerPrefs.GetInt(KEY_ORGMONSTERDATAID, -1);
        
        if (orgMonsterId > -1)
        {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgMonsterId);
            _MonsterData = new MonsterData(orgMonsterData);
            _MonsterData.orgMonsterData = orgMonsterData;
            
            _MonsterData.Imagename = UnityEngine.PlayerPrefs.GetString(KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERATE, 0);
            _MonsterData.Turn = UnityEngine.PlayerPrefs.GetInt(KEY_TURN, 0);
            _MonsterData.Monsterhp = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = UnityEngine.PlayerPrefs.GetInt(KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = UnityEngine.PlayerPrefs.GetInt(KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = UnityEngine.PlayerPrefs.GetInt(KEY_DROPRATE, 0);
            _MonsterData.DownDefPercent = UnityEngine.PlayerPrefs.GetFloat(KEY_DOWNDEFPERCENT, 0f);
        }
    }




    public void Load()
    {   
        // One-time migration: when only Unity's PlayerPrefs has the battle flag, the legacy values
        // are read and written into unprefixed PreviewLabs keys. Outside the Japan stage that is
        // the final state; on the Japan stage, reading continues below with the current prefix.
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_IS_IN_BATTLE) == false && UnityEngine.PlayerPrefs.HasKey(KEY_IS_IN_BATTLE))
        {
            LoadOldData();
            Save( false );

            if(playerData.IsJapanStage() == false )
            {
                return;
            }
        }


        string prefix = playerData.IsInChallengeStage() ? "Jp" : string.Empty;

        IsInBattle = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_IS_IN_BATTLE, 0));

        SkillDisableTurn = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_SKILL_DISABLE_TURN, 0);
        SkillOldType = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_SKILL_OLD_TYPE, 0);

        int orgMonsterId = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ORGMONSTERDATAID, -1);
        
        // With no stored id, the current _MonsterData is left unchanged. Fields not read here,
        // such as the name, keep the values copied from the table entry.
        if (orgMonsterId > -1)
        {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgMonsterId);
            _MonsterData = new MonsterData(orgMonsterData);
            _MonsterData.orgMonsterData = orgMonsterData;
            
            _MonsterData.Imagename = PreviewLabs.PlayerPrefs.GetString(prefix + KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERATE, 0);
            _MonsterData.Turn = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_TURN, 0);
            _MonsterData.Monsterhp = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = PreviewLabs.PlayerPrefs.GetInt(prefix + KEY_DROPRATE, 0);
            _MonsterData.DownDefPercent = PreviewLabs.PlayerPrefs.GetFloat(prefix + KEY_DOWNDEFPERCENT, 0);
        }
    }

    /// <summary>
    /// 日本ステージの初期化ロジック
    /// </summary>
    public static void ResetJapanStageData()
    {
        // Clears only the Jp battle flag and skill fields; the Jp monster keys are left in place.
        string prefix = "Jp";
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_IS_IN_BATTLE);

        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_SKILL_DISABLE_TURN);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_SKILL_OLD_TYPE);
    }

    /// <summary>
    /// 戦闘状態復元
    /// </summary>
    public void RestoreBattleStatus()
    {
        // Rebuilds the battle screen from the loaded state: music, card screen, background by
        // stage and boss number, then the enemy image.
        SetBGM();
        _CardManager.ShowCardScreen(false, true);

        _NormalEvent.DeleteNormalImage();

        ShowBattleImage();

        _NormalEvent.SetBackGround(playerData.StageNumber, GetBossNumber());

        // 途中中断している場合
        if (playerData.StageNumber == 6 && GetBossNumber() == 5)
        {
            // A resumed stage-6 boss 5 gets the 8× last-boss image already at its end position,
            // skipping the slide-in.
            SetMonsterImage(true, true);
        }

        SetMessage(string.Format(StringData.Get(Str.BE_FMT_SPAWN_MONSTER),_MonsterData.MonsterName));

        if (playerData.IsDead() || IsBattleEndInBlackStage())
        {
            _NormalEvent.GameOver();
        }
        else
        {
            // The skip flag suppresses one bad-status tick on the resumed turn, so a resume never
            // charges poison or bleed twice for the same turn.
            ResetFirstBadStatusSkipFlag();
            _NormalEvent.SkippedFirstNormalEventFlag();
            StartPlayerTurn(intervalPlayerTurnMsg);
        }
    }

    /// <summary>
    /// ステージの半分のメーター数を返します。
    /// </summary>
    private int GetStageHalfMeter()
    {
        var stageData = _StageDataStatus.GetData(playerData.StageNumber);
        // Integer half: Length 101 gives 50.
        return stageData.Length / 2;
    }

    /// <summary>
    /// ステージ半分未満のメータの場合
    /// </summary>
    private bool isStageHalfBefore()
    {
        // True while MeterCount is below the half. With Length 100 and meter 50 it is false, so
        // second-half enemies are drawn.
        return GetStageHalfMeter() > playerData.MeterCount;
    }

    /// <summary>
    /// 状態異常の確認と、状態異常による死亡判定を行う
    /// </summary>
    public string CheckBadStatusAndGetMessage(string msg)
    {
        if (playerData.isBadStatusForTurnDamage())
        {

            // Turn-based status counters advance before the death checks.
            playerData.ChangeStatusByTurn();
            _PlayerStatus.ShowStatus(false);

            if (playerData.IsCurseDead())
            {
                // A curse or stone death drains the remaining HP and returns its own message,
                // replacing the incoming text.
                playerData.AddDamage(playerData.PlayerHp);
                msg = StringData.Get(Str.BE_DEAD_BY_CURSE);
                return msg;
            }

            if (playerData.IsStoneDead())
            {
                playerData.AddDamage(playerData.PlayerHp);
                msg = StringData.Get(Str.BE_DEAD_BY_STONE);
                return msg;
            }

            string damageMsg = string.Empty;
            if (playerData.IsPoison)
            {
                // Poison takes a truncated share of max HP, so it can be 0 for small values; for
                // example, 200 × 0.1 = 20. Bleed uses current HP and is at least 1; for example,
                // 50 × 0.05 gives 2.
                damageMsg = AddDamageMessage(damageMsg, StringData.Get(Str.BE_STATUS_POISON), (int)(playerData.PlayerMaxHp * playerData.PoisonDamagePercent));
            }

            if (playerData.IsBleed)
            {
                damageMsg = AddDamageMessage(damageMsg, StringData.Get(Str.BE_STATUS_BLEED), Mathf.Max(1, (int)(playerData.PlayerHp * playerData.BleedDamagePercent)));
            }

            if (damageMsg.Length > 0)
            {
                // The damage lines are coloured and appended after the turn message rather than
                // replacing it.
                msg += Lib.GetStringWithColorTag(damageMsg, colorDamageBadStatus);
            }
        }
        return msg;
    }

    private float MonsterPosY;
    private void SetMonsterImage(bool isLastBoss = false, bool isMoveEnd = false)
    {
        // The last-boss layout is 8× at BossMonsterPosYStart, or at BossMonsterPosYEnd with
        // isMoveEnd; otherwise the image is 4× at the Y captured in Awake. X is fixed at 2 in both
        // layouts.
        RectTransform rt = Monster.GetComponent<RectTransform>();
        if (isLastBoss)
        {
            rt.localScale = new Vector3(8f, 8f, 1f);
            float posY = isMoveEnd ? BossMonsterPosYEnd : BossMonsterPosYStart;
            rt.anchoredPosition = new Vector2(2f, posY);
        }
        else
        {
            rt.localScale = new Vector3(4f, 4f, 1f);
            rt.anchoredPosition = new Vector2(2f, MonsterPosY);
        }
    }

    private IEnumerator LastBossImageAnimation()
    {
        SetMonsterImage(true);

        RectTransform rt = Monster.GetComponent<RectTransform>();
        Vector2 pos = rt.anchoredPosition;

        // Moves the image down one unit per frame until it is clamped at BossMonsterPosYEnd; the
        // defaults, 470 to 100, take 370 frames. If the start is already at or below the end, one
        // step snaps it to the end.
        float plus = -1f;
        do
        {
            pos.y = Mathf.Max(pos.y + plus, BossMonsterPosYEnd);
            rt.anchoredPosition = pos;
            yield return new WaitForSeconds(0f);
        }
        while (pos.y > BossMonsterPosYEnd);
    }

    private void PlayMessageLastBoss1Pre()
    {
        string[] listMessage = {
            StringData.Get(Str.BE_SEEK_PRE_1),
            StringData.Get(Str.BE_SEEK_PRE_2),
            StringData.Get(Str.BE_SEEK_PRE_3)
        };

        // The player turn starts only after the last message is clicked, while the slide-down runs
        // in parallel.
        PlayBattleMessage(listMessage, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
        
        StartCoroutine(LastBossImageAnimation());
    }

    private void PlayMessageLastBoss1After()
    {
        string[] listMessage = {
            StringData.Get(Str.BE_SEEK_AFTER_1),
            string.Format(StringData.Get(Str.BE_SEEK_AFTER_2), playerData.PlayerName),
            StringData.Get(Str.BE_SEEK_AFTER_3),
            StringData.Get(Str.BE_SEEK_AFTER_4),
            StringData.Get(Str.BE_SEEK_AFTER_5),
            StringData.Get(Str.BE_SEEK_AFTER_6),
            StringData.Get(Str.BE_SEEK_AFTER_7),
            StringData.Get(Str.BE_SEEK_AFTER_8),
            StringData.Get(Str.BE_SEEK_AFTER_9),
            StringData.Get(Str.BE_SEEK_AFTER_10),
            StringData.Get(Str.BE_SEEK_AFTER_11)
        };

        // BattleWin runs only after all eleven closing messages are clicked through.
        PlayBattleMessage(listMessage, () =>
        {
            StartCoroutine(BattleWin());
        });
    }

    private void PlayMessageLastBoss2Pre()
    {
        string[] listMessage = {
            StringData.Get(Str.BE_BATOS_PRE_1),
            StringData.Get(Str.BE_BATOS_PRE_2),
            StringData.Get(Str.BE_BATOS_PRE_3),
            StringData.Get(Str.BE_BATOS_PRE_4),
            StringData.Get(Str.BE_BATOS_PRE_5),
            StringData.Get(Str.BE_BATOS_PRE_6),
            StringData.Get(Str.BE_BATOS_PRE_7)
        };
        PlayBattleMessage(listMessage, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
    }

    private void PlayMessageLastBoss3Pre()
    {
        string[] listMessage = {
            StringData.Get(Str.BE_LBATOS_PRE_1),
            StringData.Get(Str.BE_LBATOS_PRE_2)
        };
        PlayBattleMessage(listMessage, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
    }

    private void PlayMessageLastBoss3After()
    {
        string[] listMessage = {
            StringData.Get(Str.BE_LBATOS_AFTER_1),
            StringData.Get(Str.BE_LBATOS_AFTER_2)
        };
        PlayBattleMessage(listMessage, () =>
        {
            StartCoroutine(BattleWin());
        });
    }

    private void PlayMessageBlackKnight()
    {
        string[] listMessage = { string.Format(StringData.Get(Str.BE_FMT_BLACK_KNIGHT_START), BlackKnightTurn )};
        PlayBattleMessage(listMessage, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
    }

    public void PlayBattleMessage(string[] listMessage, System.Action action)
    {
        StartCoroutine(StartPlayBattleMessage(listMessage, action));
    }

    private bool isPushNext = false;
    private IEnumerator StartPlayBattleMessage(string[] listMessage, System.Action action)
    {
        // Shows each message, ignores input for 0.5 s, then clears isPushNext and waits for
        // OnClickNextMessage; that reset discards clicks made during the pause. An empty list runs
        // the action at once.
        _NormalEvent.ButtonScreen.SetActive(true);
        _NormalEvent.EnableOptionButton (false);
        ButtonNextMessage.SetActive(true);
        textButtonNextMessage.text = StringData.Get(Str.BE_BUTTON_CONTINUE);

        float intervalNoInput = 0.5f;
        foreach (string msg in listMessage)
        {
            SetMessage(msg);

            yield return new WaitForSeconds(intervalNoInput);

            isPushNext = false;
            yield return new WaitUntil(() => isPushNext);
        }

        // Restores the screen buttons before the callback, which may start another turn or
        // BattleWin.
        ButtonNextMessage.SetActive(false);
        _NormalEvent.ButtonScreen.SetActive(false);
        _NormalEvent.EnableOptionButton(true);
        action();
    }

    public void OnClickNextMessage()
    {
        isPushNext = true;
    }

    public void StartBossFade()
    {
        // Fades music and screen out together. Once the screen is black, it clears the text, swaps
        // in the boss background, waits intervalBossBlackOut through the sound manager's callback,
        // fades back in, and only then raises the event.
        soundManager.FadeOutBGM(intervalBossFade);
        SceneFadeManager.GetInstance().FadeOut(intervalBossFade, () =>
        {
            _NormalEvent.MainText.text = string.Empty;
            _NormalEvent.SetBackGround(playerData.StageNumber, GetBossNumber());

            soundManager.WaitCallback(intervalBossBlackOut, () =>
            {
                SceneFadeManager.GetInstance().FadeIn(intervalBossFade, () =>
                {
                    _NormalEvent.EventRaise();
                });
            });
        });

    }

    private bool IsInTutorial()
    {
        // Both tutorial helpers go through NormalEvent's controller, so they need _NormalEvent to
        // be assigned.
        return _NormalEvent._TutorialController.IsInTutorial();
    }

    private void TutorialPlay()
    {
        _NormalEvent._TutorialController.PlayNext();
    }

}
