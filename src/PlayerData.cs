/*
 * Keeps the player's saved state on the GameData object: stats, level and experience, gold and
 * crystals, stage progress, status ailments and battle buffs. It mirrors that state to
 * PreviewLabs.PlayerPrefs. Awake calls Load, which first moves a save found only in
 * UnityEngine.PlayerPrefs into the new store, then reads the stage number first because it picks
 * the key set for the rest. In stages 8 and 11, Save writes per-run values under KEY_PREFIX_JP
 * keys, while name, crystals, stage lists and counters always use plain keys. Mutators either call
 * Save, which flushes only when asked, or only call ShowStatus, leaving persistence to a later
 * Save. The static helpers edit stored keys directly, so the fields see their effect only on the
 * next Load.
 */
using UnityEngine;

/// <summary>
/// GetInstance finds this component on the GameObject named GameData. titleManager may be left
/// unassigned; then Save skips the app-version stamp and neither load path can flag a beta player.
/// </summary>
public class PlayerData : MonoBehaviour
{
    // プレイヤーの成長タイプ
    [SerializeField]
    GrowthTypeStatus growthTypeStatus;

    /// <summary>
    /// ShowStatus checks playerStatus for null before refreshing it, but CountUpMeter calls it
    /// directly, so meter changes need it assigned. The growth-type table declared above must be
    /// assigned before LevelUp runs, because LevelUp reads from it without a check.
    /// </summary>
    [SerializeField]
    PlayerStatus playerStatus;

    /// <summary>
    /// titleManager.IsBetaVersion decides whether Save writes the app-version key, and whether Load
    /// and LoadFromOldData may mark a save that lacks that key as a beta player's save.
    /// </summary>
    [SerializeField]
    TitleManager titleManager;

    // プレイヤーの最大Lv
    public const int PlayerLvMax = 999;

    // 所持金の最大金額
    public const int MaxGoldCount = 9999999;

    // 最大ステージ数
    const int MaxStage = 10;

    // プレイヤーの名前の最大長
    public const int MaxPlayerNameLength = 6;

    // デフォルト値
    const string DefaultPlayerName = "冒険者";
    /// <summary>
    /// PlayerRanName returns this text for every rank value.
    /// </summary>
    const string DefaultPlayerRankName = "持たざる者";
    /// <summary>
    /// These base stats serve three roles: field initializers, fallbacks when a stored key is
    /// missing, and the targets ResetData resets to. Backup also resets attack, defense, magic and
    /// agility to them.
    /// </summary>
    const int DefaultMaxHp = 25;
    const int DefaultAtk = 5;
    const int DefaultDef = 5;
    const int DefaultMag = 5;
    const int DefaultAgi = 5;
    const int TestPlusCrystal = 100;
    /// <summary>
    /// Experience held toward the next level. LevelUp subtracts each level's cost, so after
    /// levelling this holds only the surplus, not a running total.
    /// </summary>
    int playerExp = 0;
    /// <summary>
    /// Battle buffs stored as fractions. SkillUp methods raise them, UpdateSkillParamByTurn lowers
    /// each by 0.1 per turn down to 0, and ResetBattleParameter and ResetData zero them.
    /// </summary>
    float skillUpPercentAtk = 0f;
    float skillUpPercentDef = 0f;
    float skillUpPercentMagic = 0f;
    float skillUpPercentAvoid = 0f;

    // デフォルト値
    const int DefaultGoldCount = 30;
	/// <summary>
	/// Starting crystal count for a fresh save. ResetAllData discards this default and restores the
	/// crystals held before the reset.
	/// </summary>
	const int DefaultCristalCount = 20;
	const int DefaultKobanCount = 0;
    /// <summary>
    /// Distance walked in the current stage. CountUpMeter keeps it in 0..MaxMeterCount. ResetMeter,
    /// WarpNextStage, SetStartStage and ResetData zero it, and WarpStage sets it to a given length.
    /// </summary>
    int meterCount = 0;
    /// <summary>
    /// Only AddPlayCount increments this; loading and backups copy it.
    /// </summary>
    int playCount = 0;
    /// <summary>
    /// Record damage value. RegisterMaxDamage replaces it only with a strictly larger number.
    /// </summary>
    int maxDamage = 0;
    /// <summary>
    /// Turns taken in the current run. AddTurn increments and saves it; WarpStage, ResetGameOver
    /// and ResetData zero it. RegisterMinClearTurn compares it with the per-stage record.
    /// </summary>
    int playerTurn = 0;

    // ゲームクリア回数
    int clearCount = 0;

    // 広告削除したかどうか
    bool isDeletedAd = false;

    // 状態.
    bool isPoison = false;
    /// <summary>
    /// Poison and paralysis have no turn counter. Poison lasts until an item, SkillHeal or
    /// RecoveryAllStatus clears it. Paralysis is also cleared by ResetBattleParameter and
    /// ResetStatusForBattleEnd.
    /// </summary>
    bool isParalysis = false;
    bool isStone = false;
    /// <summary>
    /// This field is public, so Unity serializes it and an Inspector value overrides this
    /// initializer; the other MaxTurn fields behave the same. SetStone copies it into countStone.
    /// </summary>
    public int MaxTurnStone = 10;
    /// <summary>
    /// Turns left before IsStoneDead reports death. ChangeStatusByTurn counts it down to 0 but
    /// leaves isStone set.
    /// </summary>
    int countStone = 0;
    bool isCurse = false;
    public int MaxTurnCurse = 10;
    /// <summary>
    /// Counts down like countStone; reaching 0 while still cursed makes IsCurseDead true.
    /// </summary>
    int countCurse = 0;
    /// <summary>
    /// SetCurse sets this mark. ResetStatusForBattleEnd uses it to tell a curse caught in the
    /// battle just ended from one carried in, then clears it.
    /// </summary>
    bool isCursedInThisBattle = false;
    bool isBleed = false;
    public int MaxTurnBleed = 10;
    /// <summary>
    /// Unlike stone and curse, bleeding ends on its own: ChangeStatusByTurn clears isBleed when
    /// this count reaches 0.
    /// </summary>
    int countBleed = 0;
    bool isConfuse = false;
    public int MaxTurnConfuse = 10;
    int countConfuse = 0;
    /// <summary>
    /// Cleared by ResetGameClear and ResetData. In stages 8 and 11 it is saved under the Jp key.
    /// </summary>
    bool isGotClearItem = false;

    /// <summary>
    /// These are public serialized tuning values; an Inspector value overrides these initializers.
    /// </summary>
    public float StoneMinusPercent = 0.7f;
    public float BleedDamagePercent = 0.1f;
    public float PoisonDamagePercent = 0.05f;
    public float ParalysisPercent = 0.2f;

    // 成長タイプの初期値
    const GrowthType DefaultGrowthType = GrowthType.Fighter;
    /// <summary>
    /// The enum is stored as its int value (0, 1, 2), and Load casts the stored int straight back.
    /// Renumbering or reordering the members therefore changes what existing saves load as.
    /// </summary>
    public enum GrowthType
    {
        Fighter = 0,
        Wizerd = 1,
        Thief = 2
    };
    /// <summary>
    /// ChengeGrowthTypeToNext cycles this value. LevelUp uses it to pick the per-level stat gains.
    /// </summary>
    GrowthType growthType = DefaultGrowthType;

    // スペシャルな成長
    bool isBetaPlayer = false;
    /// <summary>
    /// Saved and loaded under the Jp key in stages 8 and 11, unlike isGrowthBoost, which always
    /// uses the plain key.
    /// </summary>
    bool isUseItem = false;
    /// <summary>
    /// When set, AddExp doubles every gain. Its setter flushes to disk at once, and ResetAllData
    /// carries it over a full reset.
    /// </summary>
    bool isGrowthBoost = false;

    //
    // PlayerPrefsに保存するKey値
    //
    const string KEY_PLAYER_APP_VERSION = "PlayerData.AppVersion"; // アプリのバージョン.
    /// <summary>
    /// Normal play writes these keys bare. Challenge-stage copies put KEY_PREFIX_JP in front, and
    /// Backup copies append BACKUP_SUFFIX. Existing saves are found only by these exact strings, so
    /// editing one orphans the data stored under the old text.
    /// </summary>
    const string KEY_PLAYER_NAME = "PlayerData.PlayerName";        // プレイヤーの名前.
    const string KEY_PLAYER_RANK = "PlayerData.PlayerRank";        // プレイヤーの位.
    const string KEY_PLAYER_LV = "PlayerData.PlayerLv";            // プレイヤーのレベル.
    const string KEY_PLAYER_MAXHP = "PlayerData.PlayerMaxHp";      // プレイヤーのhp最大.
    const string KEY_PLAYER_HP = "PlayerData.PlayerHp";            // プレイヤーのhp.
    const string KEY_PLAYER_EXP = "PlayerData.PlayerExp";          // プレイヤーの経験値.
    const string KEY_PLAYER_ATK = "PlayerData.PlayerAtk";          // プレイヤーの攻撃.
    const string KEY_PLAYER_DEF = "PlayerData.PlayerDef";          // プレイヤーの防御.
    const string KEY_PLAYER_MAG = "PlayerData.PlayerMag";          // プレイヤーの魔法.
    const string KEY_PLAYER_AGI = "PlayerData.PlayerAgi";          // プレイヤーの素早さ.
    const string KEY_PLAYER_SKILL_UP_ATK = "PlayerData.SkillUpPercentAtk"; // プレイヤーの攻撃.
    const string KEY_PLAYER_SKILL_UP_DEF = "PlayerData.SkillUpPercentDef"; // プレイヤーの防御.
    const string KEY_PLAYER_SKILL_UP_MADIC = "PlayerData.SkillUpPercentMagic"; // プレイヤーの魔法.
    const string KEY_PLAYER_SKILL_UP_AVOID = "PlayerData.SkillUpPercentAvoid"; // プレイヤーの素早さ.
    /// <summary>
    /// Meter, gold and turn share the prefix rule of the stats above, so a challenge stage keeps
    /// its own distance, money and turn count.
    /// </summary>
    const string KEY_PLAYER_METER = "PlayerData.MeterCount";       // プレイヤーの距離.
    const string KEY_PLAYER_GOLD = "PlayerData.GoldCount";         // プレイヤーのゴールド.
    const string KEY_PLAYER_CRISTAL = "PlayerData.CristalCount";     // プレイヤーのクリスタル
    const string KEY_PLAYER_STAGE = "PlayerData.StageNumber"; // ステージ番号.
    const string KEY_PLAYER_PLAY_COUNT = "PlayerData.PlayCount"; // プレイした回数.
    const string KEY_PLAYER_MAX_DAMAGE = "PlayerData.MaxDamage"; // 最大ダメージ.
    /// <summary>
    /// These list keys hold comma-separated strings with one entry per stage slot. They are always
    /// plain keys, so stage progress is shared by normal and challenge play.
    /// </summary>
    const string KEY_PLAYER_LIST_STAGE_CLEAR_FLAG = "PlayerData.listStageClearFlag"; // ステージの開放フラグのリスト.
    const string KEY_PLAYER_LIST_STAGE_OPENED_FLAG = "PlayerData.listStageOpenedFlag"; // ステージの開放フラグのリスト.
    const string KEY_PLAYER_LIST_MAX_WALK_LENGTH = "PlayerData.listMaxStageWalkLength"; // ステージの最大歩数のリスト.
    const string KEY_PLAYER_TURN = "PlayerData.PlayerTurn"; // プレイヤーの歩いた歩数.
    const string KEY_PLAYER_CLEAR_COUNT = "PlayerData.ClearCount"; // クリアした回数.
    const string KEY_PLAYER_LIST_MIN_CLEAR_TURN = "PlayerData.listMinClearTurn"; // ステージの最小クリアターン数のリスト.
    const string KEY_PLAYER_OLD_STAGE_NUMBER = "PlayerData.OldStageNumber"; // 前エリアのステージ番号.
    /// <summary>
    /// Always plain: the ad flag survives challenge stages, and ResetAllData carries it over.
    /// </summary>
    const string KEY_PLAYER_IS_DELETED_AD = "PlayerData.IsDeletedAd"; // 広告削除をしていればtrue.

    /// <summary>
    /// The status keys follow the prefix rule, so ailments picked up in a challenge stage do not
    /// appear in the normal save.
    /// </summary>
    const string KEY_PLAYER_IS_POISON = "PlayerData.IsPoision";         // 毒.
    const string KEY_PLAYER_IS_PARALYSIS = "PlayerData.IsParalysis";    // まひ.
    const string KEY_PLAYER_IS_STONE = "PlayerData.IsStone";            // 石化.
    const string KEY_PLAYER_COUNT_STONE = "PlayerData.CountStone";      // 石化の残りターン数.
    const string KEY_PLAYER_IS_CURSE = "PlayerData.IsCurse";            // 呪い.
    const string KEY_PLAYER_COUNT_CURSE = "PlayerData.CountCurse";      // 呪いの残りターン数.
    const string KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE = "PlayerData.isCursedInThisBattle"; // この戦闘中に呪われた事があるか.
    const string KEY_PLAYER_IS_BLEED = "PlayerData.IsBleed";            // 出血.
    const string KEY_PLAYER_COUNT_BLEED = "PlayerData.CountBleed";      // 出血の残りターン数.
    const string KEY_PLAYER_IS_CONFUSE = "PlayerData.IsConfuse";        // 混乱.
    const string KEY_PLAYER_COUNT_CONFUSE = "PlayerData.CountConfuse";  // 混乱の残りターン数.
    const string KEY_PLAYER_IS_GOT_CLEAR_ITEM = "PlayerData.IsGotClearItem";  // クリアアイテムをゲットしていればtrue.

    // 成長タイプ
    const string KEY_PLAYER_GROW_TYPE = "PlayerData.GrowType";

    // 道具使用フラグ
    const string KEY_PLAYER_IS_USE_ITEM = "PlayerData.IsUseItem";

    // 成長促進フラグ
    const string KEY_PLAYER_IS_GROWTH_BOOST = "PlayerData.IsGrowthBoost";

    //--------------------------------------------------
    // このアサイン導入前からのデータを保持するために
    // 各キー値に接頭語を付ける場合はこちらを使用すること .
    //--------------------------------------------------
    public const string KEY_PREFIX_JP = "Jp";

    //
    // 新規キー、既存キー値の存在チェックに使用
    // JP強化を行う前は期存在しなかった
    //
    public const string KEY_JP_DATA_EXIST_CHECK = "JpPlayerData.PlayerLv"; // プレイヤーのレベル.

    /// <summary>
    /// In-memory name. Both load paths replace an empty stored name with DefaultPlayerName as well
    /// as a missing one.
    /// </summary>
    private string playerName = DefaultPlayerName;
    private int playerRank = 1;
    private int playerLv = 1;
    private int playerMaxHp = DefaultMaxHp;
    private int playerHp = DefaultMaxHp;
    private int playerAtk = DefaultAtk;
    private int playerDef = DefaultDef;
    private int playerMag = DefaultMag;
    private int playerAgi = DefaultAgi;
    /// <summary>
    /// Default 30 applies in normal stages. In stage 8, Load falls back to 0 instead when the Jp
    /// gold key is absent.
    /// </summary>
    private int goldCount = DefaultGoldCount;
	/// <summary>
	/// Crystals are never prefixed, so normal and challenge play share one balance.
	/// </summary>
	private int cristalCount = DefaultCristalCount;

    /// <summary>
    /// Current stage. Stages 1 to 10 index the stage arrays, 8 and 11 are the challenge stages, and
    /// 9 and 10 count as arena. Load reads it before anything else because it picks the key prefix.
    /// </summary>
    private int stageNumber = 1;

    /// <summary>
    /// Indexed by stageNumber - 1 for stages 1 to MaxStage. Accessors ignore or reject other
    /// numbers, so stage 11 never touches these arrays.
    /// </summary>
    private bool[] listStageClearFlag = new bool[MaxStage];
    private bool[] listStageOpenedFlag = new bool[MaxStage];
    /// <summary>
    /// Longest walk length per stage; SetMaxStageWalkLength only ever raises an entry.
    /// </summary>
    private int[] listMaxStageWalkLength = new int[MaxStage];
    /// <summary>
    /// Fewest turns used to clear each stage. 0 means no record yet, and RegisterMinClearTurn lets
    /// any turn count replace it.
    /// </summary>
    private int[] listMinClearTurn = new int[MaxStage];
    /// <summary>
    /// Last stage below 8 recorded by RegisterCurrentStage. RestoreNormalStage copies the stored
    /// value back into the stage key.
    /// </summary>
    private int oldStageNumber = 1;

    /// <summary>
    /// Only whether this key exists matters; SetFirstBooted stores a false value under it.
    /// </summary>
    static string KEY_IS_FIRST_BOOT = "PlayerData.IsFirstBoot";

    /// <summary>
    /// Appended to plain keys to name the backup copies. A non-empty backup name is what marks a
    /// backup as present.
    /// </summary>
    const string BACKUP_SUFFIX = "Backup";
    /// <summary>
    /// Upper limit CountUpMeter clamps meterCount to.
    /// </summary>
    const int MaxMeterCount = 999990;

    /// <summary>
    /// SkillUp methods add this on top of each amount, so the first per-turn decrease leaves the
    /// requested buff in place. For example, SkillUpAtk(0.3f) gives 0.4, and one turn later the
    /// buff is 0.3.
    /// </summary>
    public const float minusSkillParamPercentByTurn = 0.1f;

    /// <summary>
    /// The setter changes only memory; the new name reaches storage on the next Save.
    /// </summary>
    public string PlayerName
    {
        get
        {
            return this.playerName;
        }
        set
        {
            this.playerName = value;
        }
    }

    public int PlayerRank
    {
        get
        {
            return this.playerRank;
        }
    }

    /// <summary>
    /// Always returns DefaultPlayerRankName, whatever playerRank holds.
    /// </summary>
    public string PlayerRanName
    {
        get
        {
            return PlayerData.DefaultPlayerRankName;
        }
    }

    public int PlayerLv
    {
        get
        {
            return this.playerLv;
        }
    }

    public int PlayerMaxHp
    {
        get
        {
            return this.playerMaxHp;
        }
    }

    public int PlayerHp
    {
        get
        {
            return this.playerHp;
        }
    }

    public int PlayerExp
    {
        get
        {
            return this.playerExp;
        }
    }

    public int PlayerAtk
    {
        get
        {
            return this.playerAtk;
        }
    }

    public int PlayerDef
    {
        get
        {
            return this.playerDef;
        }
    }

    public int PlayerMag
    {
        get
        {
            return this.playerMag;
        }
    }

    public int PlayerAgi
    {
        get
        {
            return this.playerAgi;
        }
    }

    public float SkillUpPercentAtk
    {
        get
        {
            return this.skillUpPercentAtk;
        }
    }

    public float SkillUpPercentDef
    {
        get
        {
            return this.skillUpPercentDef;
        }
    }

    public float SkillUpPercentMagic
    {
        get
        {
            return this.skillUpPercentMagic;
        }
    }

    public float SkillUpPercentAvoid
    {
        get
        {
            return this.skillUpPercentAvoid;
        }
    }

    public int MeterCount
    {
        get
        {
            return this.meterCount;
        }
    }

    /// <summary>
    /// Zeroes the meter and saves without flushing.
    /// </summary>
    public void ResetMeter()
    {
        this.meterCount = 0;

        Save();
    }

    public int GoldCount
    {
        get
        {
            return this.goldCount;
        }
    }

	public int CristalCount
	{
		get
		{
			return this.cristalCount;
		}
	}

    public int StageNumber
    {
        get
        {
            return this.stageNumber;
        }
    }

    public int PlayCount
    {
        get
        {
            return this.playCount;
        }
    }

    /// <summary>
    /// Increments and saves without flushing.
    /// </summary>
    public void AddPlayCount()
    {
        this.playCount++;

        Save();
    }

    public int MaxDamage
    {
        get
        {
            return this.maxDamage;
        }
    }

    /// <summary>
    /// Saves only when damage beats the record; an equal or smaller value changes nothing.
    /// </summary>
    public void RegisterMaxDamage(int damage)
    {
        if (damage > maxDamage)
        {
            this.maxDamage = damage;
            Debug.Log("max damage was updated. " + maxDamage);
            Save();
        }
    }

    public bool[] ListStageClearFlag
    {
        get
        {
            return this.listStageClearFlag;
        }
    }

    /// <summary>
    /// Returns false for numbers outside 1..MaxStage instead of indexing, so IsStageOpened can ask
    /// about any number, including 11.
    /// </summary>
    public bool IsStageClear(int stageNumber)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            return this.listStageClearFlag[stageNumber - 1];
        }
        else
        {
            return false;
        }
    }

    public bool[] ListStageOpenedFlag
    {
        get
        {
            return this.listStageOpenedFlag;
        }
    }

    /// <summary>
    /// The checks run in order and the first match wins. Once stage 6 is cleared, stages 7 and 10
    /// are open. Stage 8 is open exactly when stage 3 is cleared, whatever its stored flag says.
    /// Stage 11 is open once stage 6 is cleared and closed otherwise. Any other case uses the
    /// stored flag. Example: with stage 3 cleared and stage 6 not, stage 8 is open and stage 11
    /// closed.
    /// </summary>
    public bool IsStageOpened(int stageNumber)
    {
        if (IsStageClear(6))
        {
            if (stageNumber == 7 || stageNumber == 10)
            {
                return true;
            }
        }
        
        if (IsJapanStageNumber(stageNumber))
        {
            return IsStageClear(3);
        }

        if (IsStageClear(6) && IsBlackKnightStageNumber(stageNumber))
        {
            return true;
        }

        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            return this.listStageOpenedFlag[stageNumber - 1];
        }
        else
        {
            return false;
        }
    }

    public int[] ListMaxStageWalkLength
    {
        get
        {
            return this.listMaxStageWalkLength;
        }
    }
    
    /// <summary>
    /// Stage 11 returns 0 without logging. Any other number outside 1..MaxStage logs an error and
    /// also returns 0.
    /// </summary>
    public int GetMaxStageWalkLength(int stageNumber)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            return this.listMaxStageWalkLength[stageNumber - 1];
        }
        else
        {
            if(stageNumber != 11)
            {
                Debug.LogError("invalidate stage number:" + stageNumber);
            }
            return 0;
        }
    }

    /// <summary>
    /// Keeps the maximum. With 120 stored, a length of 90 changes nothing and skips the save, while
    /// 150 stores 150 and saves. Stage 11 is ignored without a log.
    /// </summary>
    public void SetMaxStageWalkLength(int stageNumber, int length)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            if (GetMaxStageWalkLength(stageNumber) < length)
            {
                this.listMaxStageWalkLength[stageNumber - 1] = length;
                Save();
            }
        }
        else
        {
            if (stageNumber != 11)
            {
                Debug.LogError("invalidate stage number:" + stageNumber);
            }
        }
    }

    public int PlayerTurn
    {
        get
        {
            return this.playerTurn;
        }
    }

    /// <summary>
    /// Saves, without flushing, on every turn.
    /// </summary>
    public void AddTurn()
    {
        this.playerTurn++;

        Save();
    }

    public int ClearCount
    {
        get
        {
            return this.clearCount;
        }
    }

    /// <summary>
    /// Increments and saves without flushing.
    /// </summary>
    public void AddClearCount()
    {
        this.clearCount++;

        Save();
    }

    public int[] ListMinClearTurn
    {
        get
        {
            return this.listMinClearTurn;
        }
    }

    /// <summary>
    /// Out-of-range numbers, including 11, log an error and return 0, the same value that means "no
    /// record".
    /// </summary>
    public int GetMinClearTurn(int stageNumber)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            return this.listMinClearTurn[stageNumber - 1];
        }
        else
        {
            Debug.LogError("invalidate stage number:" + stageNumber);
            return 0;
        }
    }
    
    /// <summary>
    /// Uses the current stageNumber and playerTurn rather than arguments, and returns true only
    /// when a new record is stored. Stored 0 and 42 turns stores 42. Stored 30 and 42 turns returns
    /// false, and a tie keeps the old record. Stages outside 1..MaxStage log an error and return
    /// false.
    /// </summary>
    public bool RegisterMinClearTurn()
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            int prevMinClearTurn = GetMinClearTurn(stageNumber);
            if (prevMinClearTurn == 0 || prevMinClearTurn > playerTurn)
            {
                this.listMinClearTurn[stageNumber - 1] = playerTurn;

                Save();
                
                return true;
            }
        }
        else
        {
            Debug.LogError("invalidate stage number:" + stageNumber);
        }

        return false;
    }

    public int OldStageNumber
    {
        get
        {
            return this.oldStageNumber;
        }
    }

    /// <summary>
    /// Stages 8 and up are not recorded, so oldStageNumber keeps the last stage below 8 that was
    /// current when this was called.
    /// </summary>
    public void RegisterCurrentStage()
    {
        if (stageNumber < 8)
        {
            this.oldStageNumber = stageNumber;
            Save();
        }
    }

    /// <summary>
    /// The setter saves and flushes immediately.
    /// </summary>
    public bool IsDeletedAd
    {
        get
        {
            return this.isDeletedAd;
        }
        set
        {
            this.isDeletedAd = value;
            Save(true);
        }
    }

    public bool IsPoison
    {
        get
        {
            return this.isPoison;
        }
    }
    /// <summary>
    /// Calling it again while poisoned changes nothing, since poison has no counter.
    /// </summary>
    public void SetPoison()
    {
        this.isPoison = true;
    }

    public bool IsParalysis
    {
        get
        {
            return this.isParalysis;
        }
    }
    public void SetParalysis()
    {
        this.isParalysis = true;
    }

    public bool IsStone
    {
        get
        {
            return this.isStone;
        }
    }
    public int CountStone
    {
        get
        {
            return this.countStone;
        }
    }
    /// <summary>
    /// Starts the countdown only when the player is not already petrified, so a repeated hit does
    /// not reset it. Returns whether the status was newly applied.
    /// </summary>
    public bool SetStone()
    {
        if (!this.isStone)
        {
            this.isStone = true;
            this.countStone = this.MaxTurnStone;
            return true;
        }
        return false;
    }

    public bool IsCurse
    {
        get
        {
            return this.isCurse;
        }
    }
    public int CountCurse
    {
        get
        {
            return this.countCurse;
        }
    }
    /// <summary>
    /// Same rule as SetStone, and it also marks the curse as caught in the current battle.
    /// </summary>
    public bool SetCurse()
    {
        if (!this.isCurse)
        {
            this.isCurse = true;
            this.countCurse = this.MaxTurnCurse;
            this.isCursedInThisBattle = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// ResetStatusForBattleEnd reads and clears this mark; the setter only changes memory.
    /// </summary>
    public bool IsCursedInThisBattle
    {
        get
        {
            return this.isCursedInThisBattle;
        }
        set
        {
            this.isCursedInThisBattle = value;
        }
    }

    public bool IsBleed
    {
        get
        {
            return this.isBleed;
        }
    }
    public int CountBleed
    {
        get
        {
            return this.countBleed;
        }
    }
    /// <summary>
    /// Unlike SetStone, every call restarts the countdown, even while already bleeding.
    /// </summary>
    public void SetBleed()
    {
        this.isBleed = true;
        this.countBleed = this.MaxTurnBleed;
    }


    public bool IsConfuse
    {
        get
        {
            return this.isConfuse;
        }
    }
    public int CountConfuse
    {
        get
        {
            return this.countConfuse;
        }
    }
    /// <summary>
    /// Every call restarts the countdown.
    /// </summary>
    public void SetConfuse()
    {
        this.isConfuse = true;
        this.countConfuse = this.MaxTurnConfuse;
    }

    public bool IsGotClearItem
    {
        get
        {
            return this.isGotClearItem;
        }
        set
        {
            this.isGotClearItem = value;
        }
    }

    public GrowthType GrowType
    {
        get
        {
            return this.growthType;
        }
    }

    /// <summary>
    /// The setter only logs; it does not save.
    /// </summary>
    public bool IsBetaPlayer
    {
        get
        {
            return this.isBetaPlayer;
        }
        set
        {
            this.isBetaPlayer = value;
            Debug.Log("IsBetaPlayer:" + this.isBetaPlayer);
        }
    }

    public bool IsUseItem
    {
        get
        {
            return this.isUseItem;
        }
        set
        {
            this.isUseItem = value;
        }
    }

    /// <summary>
    /// The setter saves and flushes immediately.
    /// </summary>
    public bool IsGrowthBoost
    {
        get
        {
            return this.isGrowthBoost;
        }
        set
        {
            this.isGrowthBoost = value;
            Save(true);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Loading in Awake fills the fields before Start runs on this or other components in the
        // scene.
        Load();
    }

    /// <summary>
    /// Searches the scene by object name on every call. Returns null when no GameData object
    /// exists, and GetComponent yields null when that object has no PlayerData.
    /// </summary>
    public static PlayerData GetInstance()
    {
        GameObject obj = GameObject.Find("GameData");
        if (obj != null)
        {
            return obj.GetComponent<PlayerData>();
        }
        else
        {
            return null;
        }

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The Jp prefix applies only when isJapanStageReplace is true and the stage is 8 or 11; Load's
    /// migration passes false so old data lands in the plain keys. Values go to
    /// PreviewLabs.PlayerPrefs and are flushed with its Save only when isFlush is true.
    /// </summary>
    public void Save(bool isFlush = false, bool isJapanStageReplace = true)
    {
        // Writes the version to both stores. LoadFromOldData checks UnityEngine.PlayerPrefs for it
        // and Load checks PreviewLabs.PlayerPrefs, so either path can tell a stamped save from an
        // unstamped one.
        if(titleManager != null &&!titleManager.IsBetaVersion)
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_APP_VERSION, Application.version);
            PlayerPrefs.SetString(KEY_PLAYER_APP_VERSION, Application.version);
            Debug.Log("Save: App Version saved.");
        }

        // For stages 8 and 11, this sends the per-run values to the Jp keys, so the plain keys for
        // those values keep the normal-game save during a challenge.
        string prefix = isJapanStageReplace && IsInChallengeStage() ? KEY_PREFIX_JP : string.Empty;

        // Keys written without the prefix, like this one, are shared between normal and challenge
        // play.
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, this.PlayerName);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_RANK, this.PlayerRank);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_LV, this.PlayerLv);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_MAXHP, this.PlayerMaxHp);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_HP, this.PlayerHp);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_EXP, this.PlayerExp);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_ATK, this.PlayerAtk);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_DEF, this.PlayerDef);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_MAG, this.PlayerMag);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_AGI, this.PlayerAgi);
        PreviewLabs.PlayerPrefs.SetFloat(prefix + KEY_PLAYER_SKILL_UP_ATK, this.SkillUpPercentAtk);
        PreviewLabs.PlayerPrefs.SetFloat(prefix + KEY_PLAYER_SKILL_UP_DEF, this.SkillUpPercentDef);
        PreviewLabs.PlayerPrefs.SetFloat(prefix + KEY_PLAYER_SKILL_UP_MADIC, this.SkillUpPercentMagic);
        PreviewLabs.PlayerPrefs.SetFloat(prefix + KEY_PLAYER_SKILL_UP_AVOID, this.SkillUpPercentAvoid);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_METER, this.MeterCount);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_GOLD, this.GoldCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CRISTAL, this.CristalCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE, this.StageNumber);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_PLAY_COUNT, this.PlayCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAX_DAMAGE, this.MaxDamage);
        // The bool arrays become strings of 1 and 0 joined by commas; the int arrays go through
        // Lib.GetStringByIntList.
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, GetStringByBoolList(this.listStageClearFlag));
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG, GetStringByBoolList(this.listStageOpenedFlag));
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH, Lib.GetStringByIntList(this.listMaxStageWalkLength));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_TURN, this.PlayerTurn);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CLEAR_COUNT, this.ClearCount);
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN, Lib.GetStringByIntList(this.listMinClearTurn));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_OLD_STAGE_NUMBER, this.OldStageNumber);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_DELETED_AD, Lib.GetIntValueByBool(this.isDeletedAd));

        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_POISON, Lib.GetIntValueByBool(this.IsPoison));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_PARALYSIS, Lib.GetIntValueByBool(this.IsParalysis));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_STONE, Lib.GetIntValueByBool(this.IsStone));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_COUNT_STONE, this.CountStone);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_CURSE, Lib.GetIntValueByBool(this.IsCurse));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_COUNT_CURSE, this.CountCurse);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, Lib.GetIntValueByBool(this.isCursedInThisBattle));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_BLEED, Lib.GetIntValueByBool(this.IsBleed));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_COUNT_BLEED, this.countBleed);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_CONFUSE, Lib.GetIntValueByBool(this.IsConfuse));
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_COUNT_CONFUSE, this.CountConfuse);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_GOT_CLEAR_ITEM, Lib.GetIntValueByBool(this.IsGotClearItem));

        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_GROW_TYPE, (int)this.GrowType);
        PreviewLabs.PlayerPrefs.SetInt(prefix + KEY_PLAYER_IS_USE_ITEM, Lib.GetIntValueByBool(this.IsUseItem));
        // Growth boost uses the plain key, matching the plain read in Load.
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GROWTH_BOOST, Lib.GetIntValueByBool(this.IsGrowthBoost));

        if (isFlush)
        {
            PreviewLabs.PlayerPrefs.Save();
        }

        Debug.Log("PlayerData.Save: isFlush = " + isFlush);
    }

    /// <summary>
    /// Runs only when no non-empty backup name is stored, so a second call keeps the first snapshot
    /// until Restore blanks the name. Backup keys are never prefixed, and nothing is flushed here.
    /// </summary>
    public void Backup()
    {
        string playerName = PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
        if (playerName.Length == 0)
        {
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, this.PlayerName);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, this.PlayerRank);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, this.PlayerLv);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, this.PlayerMaxHp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, this.PlayerHp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, this.PlayerExp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, this.PlayerAtk);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, this.PlayerDef);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, this.PlayerMag);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, this.PlayerAgi);
            PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_ATK + BACKUP_SUFFIX, this.SkillUpPercentAtk);
            PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_DEF + BACKUP_SUFFIX, this.SkillUpPercentDef);
            PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_MADIC + BACKUP_SUFFIX, this.SkillUpPercentMagic);
            PreviewLabs.PlayerPrefs.SetFloat(KEY_PLAYER_SKILL_UP_AVOID + BACKUP_SUFFIX, this.SkillUpPercentAvoid);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_METER + BACKUP_SUFFIX, this.MeterCount);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_GOLD + BACKUP_SUFFIX, this.GoldCount);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CRISTAL + BACKUP_SUFFIX, this.CristalCount);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE + BACKUP_SUFFIX, this.StageNumber);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_PLAY_COUNT + BACKUP_SUFFIX, this.PlayCount);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAX_DAMAGE + BACKUP_SUFFIX, this.MaxDamage);
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG + BACKUP_SUFFIX, GetStringByBoolList(this.listStageClearFlag));
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG + BACKUP_SUFFIX, GetStringByBoolList(this.listStageOpenedFlag));
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH + BACKUP_SUFFIX, Lib.GetStringByIntList(this.listMaxStageWalkLength));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_TURN + BACKUP_SUFFIX, this.PlayerTurn);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_CLEAR_COUNT + BACKUP_SUFFIX, this.ClearCount);
            PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN + BACKUP_SUFFIX, Lib.GetStringByIntList(this.listMinClearTurn));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_OLD_STAGE_NUMBER + BACKUP_SUFFIX, this.OldStageNumber);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_DELETED_AD + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.isDeletedAd));

            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsPoison));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsParalysis));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsStone));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, this.CountStone);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsCurse));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, this.CountCurse);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.isCursedInThisBattle));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsBleed));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, this.countBleed);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsConfuse));
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, this.CountConfuse);
            PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, Lib.GetIntValueByBool(this.IsGotClearItem));

            // Only the four combat stats are reset, and only in memory; level, HP and experience
            // keep their values, and the reset reaches storage on the next Save.
            this.playerAtk = DefaultAtk;
            this.playerDef = DefaultDef;
            this.playerMag = DefaultMag;
            this.playerAgi = DefaultAgi;
        }
    }

    /// <summary>
    /// Reads the backup keys from UnityEngine.PlayerPrefs and writes the plain keys in
    /// PreviewLabs.PlayerPrefs, using defaults for missing entries. It then blanks the backup name
    /// in PreviewLabs.
    /// </summary>
    private void RestoreFromOldData()
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, DefaultPlayerName));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK, PlayerPrefs.GetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, 1));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, PlayerPrefs.GetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, 1));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, PlayerPrefs.GetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, DefaultMaxHp));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, PlayerPrefs.GetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, DefaultMaxHp));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, PlayerPrefs.GetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, PlayerPrefs.GetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, DefaultAtk));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, PlayerPrefs.GetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, DefaultDef));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, PlayerPrefs.GetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, DefaultMag));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, PlayerPrefs.GetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, DefaultAgi));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON, PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS, PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE, PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED, PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE, PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE, PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
    }

    /// <summary>
    /// Copies a backup onto the plain keys: name, rank, level, HP, experience, the four stats and
    /// the status flags and counters. Gold, crystals, buffs, meter and stage data are not restored.
    /// When PreviewLabs has no backup name key, it uses the UnityEngine.PlayerPrefs backup instead.
    /// Only storage changes and nothing is flushed; call Load to see the values.
    /// </summary>
    public void Restore()
    {
        if(!PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_NAME + BACKUP_SUFFIX))
        {
            RestoreFromOldData();
            return;
        }

        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, PreviewLabs.PlayerPrefs.GetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, DefaultPlayerName));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_RANK, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_RANK + BACKUP_SUFFIX, 1));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_LV + BACKUP_SUFFIX, 1));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAXHP + BACKUP_SUFFIX, DefaultMaxHp));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_HP + BACKUP_SUFFIX, DefaultMaxHp));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_EXP + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_ATK + BACKUP_SUFFIX, DefaultAtk));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_DEF + BACKUP_SUFFIX, DefaultDef));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_MAG + BACKUP_SUFFIX, DefaultMag));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_AGI + BACKUP_SUFFIX, DefaultAgi));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_POISON, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_PARALYSIS, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_STONE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_STONE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CURSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_BLEED, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_BLEED, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_CONFUSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_COUNT_CONFUSE, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE + BACKUP_SUFFIX, 0));
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM + BACKUP_SUFFIX, 0));
        // Blanking the name re-arms Backup, which skips only while this string is non-empty.
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME + BACKUP_SUFFIX, string.Empty);
    }

    /// <summary>
    /// 以前のPlayerPrefsからデータを読み込みます
    /// </summary>
    private void LoadFromOldData()
    {
        // An old save that holds HP but no app-version key is treated as a beta player's save. The
        // IsBetaPlayer setter logs the change.
        if (titleManager != null && !titleManager.IsBetaVersion && PlayerPrefs.HasKey(KEY_PLAYER_HP) && !PlayerPrefs.HasKey(KEY_PLAYER_APP_VERSION))
        {
            IsBetaPlayer = true;
        }

        playerName = PlayerPrefs.GetString(KEY_PLAYER_NAME, DefaultPlayerName);
        // An empty stored name falls back to the default as well as a missing one.
        if(playerName == string.Empty)
        {
            playerName = DefaultPlayerName;
        }
        playerRank = PlayerPrefs.GetInt(KEY_PLAYER_RANK, 1);
        playerLv = PlayerPrefs.GetInt(KEY_PLAYER_LV, 1);
        playerMaxHp = PlayerPrefs.GetInt(KEY_PLAYER_MAXHP, DefaultMaxHp);
        playerHp = PlayerPrefs.GetInt(KEY_PLAYER_HP, DefaultMaxHp);
        playerExp = PlayerPrefs.GetInt(KEY_PLAYER_EXP, 0);
        playerAtk = PlayerPrefs.GetInt(KEY_PLAYER_ATK, DefaultAtk);
        playerDef = PlayerPrefs.GetInt(KEY_PLAYER_DEF, DefaultDef);
        playerMag = PlayerPrefs.GetInt(KEY_PLAYER_MAG, DefaultMag);
        playerAgi = PlayerPrefs.GetInt(KEY_PLAYER_AGI, DefaultAgi);

        skillUpPercentAtk = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_ATK, 0f);
        skillUpPercentDef = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_DEF, 0f);
        skillUpPercentMagic = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_MADIC, 0f);
        skillUpPercentAvoid = PlayerPrefs.GetFloat(KEY_PLAYER_SKILL_UP_AVOID, 0f);

        meterCount = PlayerPrefs.GetInt(KEY_PLAYER_METER, 0);
        goldCount = PlayerPrefs.GetInt(KEY_PLAYER_GOLD, DefaultGoldCount);
        cristalCount = PlayerPrefs.GetInt(KEY_PLAYER_CRISTAL, DefaultCristalCount);
        stageNumber = PlayerPrefs.GetInt(KEY_PLAYER_STAGE, 1);
        playCount = PlayerPrefs.GetInt(KEY_PLAYER_PLAY_COUNT, 0);
        maxDamage = PlayerPrefs.GetInt(KEY_PLAYER_MAX_DAMAGE, 0);

        // After the lists are read, stages 1 and 9 are forced open, whatever the stored string
        // says.
        SetBoolListByString(PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, string.Empty), this.listStageClearFlag);
        SetBoolListByString(PlayerPrefs.GetString(KEY_PLAYER_LIST_STAGE_OPENED_FLAG, string.Empty), this.listStageOpenedFlag);
        SetStageOpenedFlag(1);
        SetStageOpenedFlag(9);

        Lib.SetIntListByString(this.listMaxStageWalkLength, PlayerPrefs.GetString(KEY_PLAYER_LIST_MAX_WALK_LENGTH, string.Empty));
        playerTurn = PlayerPrefs.GetInt(KEY_PLAYER_TURN, 0);

        clearCount = PlayerPrefs.GetInt(KEY_PLAYER_CLEAR_COUNT, 0);
        Lib.SetIntListByString(this.listMinClearTurn, PlayerPrefs.GetString(KEY_PLAYER_LIST_MIN_CLEAR_TURN, string.Empty));

        oldStageNumber = PlayerPrefs.GetInt(KEY_PLAYER_OLD_STAGE_NUMBER, 1);

        isDeletedAd = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_DELETED_AD, 0));

        isPoison = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_POISON, 0));
        isParalysis = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_PARALYSIS, 0));
        isStone = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_STONE, 0));
        countStone = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_STONE, 0);
        isCurse = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSE, 0));
        countCurse = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CURSE, 0);
        isCursedInThisBattle = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, 0));
        isBleed = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_BLEED, 0));
        countBleed = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_BLEED, 0);
        isConfuse = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_CONFUSE, 0));
        countConfuse = PlayerPrefs.GetInt(KEY_PLAYER_COUNT_CONFUSE, 0);
        isGotClearItem = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_PLAYER_IS_GOT_CLEAR_ITEM, 0));
        // isUseItem and isGrowthBoost are not read on this path, so they keep whatever the fields
        // already held.
        growthType = (GrowthType)PlayerPrefs.GetInt(KEY_PLAYER_GROW_TYPE, 0);
    }

    /// <summary>
    /// Order matters: stageNumber is read first because it picks the prefix for the rest. Missing
    /// keys fall back to defaults, not to the current field values, so a Load overwrites unsaved
    /// changes.
    /// </summary>
    public void Load()
    {
        // Migration case: PreviewLabs has no HP key but UnityEngine.PlayerPrefs does. The old save
        // is loaded and written to the plain keys unflushed. Loading stops there unless the stage
        // is 8 or 11, in which case it continues below to pick up the challenge-stage keys.
        if (!PreviewLabs.PlayerPrefs.HasKey(PlayerData.KEY_PLAYER_HP) && PlayerPrefs.HasKey(PlayerData.KEY_PLAYER_HP))
        {
            LoadFromOldData();
            Save(false, false);

            if(!IsInChallengeStage())
            {
                return;
            }
        }

        // Same beta check as in LoadFromOldData, run against PreviewLabs.PlayerPrefs.
        if (titleManager != null && !titleManager.IsBetaVersion && PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_HP) && !PreviewLabs.PlayerPrefs.HasKey(KEY_PLAYER_APP_VERSION))
        {
            IsBetaPlayer = true;
        }

        this.stageNumber = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_STAGE, 1); // ステージ番号.

        // Only stage 8 starts with the Jp prefix. Stage 11 reads level, HP, experience and the
        // four stats from the plain keys, and switches to the Jp prefix below for the remaining
        // per-run values.
        string prefix = IsJapanStage() ? KEY_PREFIX_JP : string.Empty;

        // For stage 8 this tests the Jp level key; for any other stage, including 11, it tests the
        // plain level key.
        bool isExistedChallengeStageData = PreviewLabs.PlayerPrefs.HasKey(prefix + PlayerData.KEY_PLAYER_LV);// チャレンジステージでのプレイデータが存在するか

        playerName = PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_NAME, DefaultPlayerName);     // プレイヤーの名前.
        if (playerName == string.Empty)
        {
            playerName = DefaultPlayerName;
        }
        playerRank = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_RANK, 1);        // プレイヤーの位.
        playerLv = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_LV, 1);    // プレイヤーのレベル.
        playerMaxHp = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_MAXHP, DefaultMaxHp);  // プレイヤーのhp最大.
        playerHp = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_HP, DefaultMaxHp);    // プレイヤーのhp.
        playerExp = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_EXP, 0);     // プレイヤーの経験値.
        playerAtk = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_ATK, DefaultAtk);    // プレイヤーの攻撃.
        playerDef = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_DEF, DefaultDef);    // プレイヤーの防御.
        playerMag = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_MAG, DefaultMag);    // プレイヤーの魔法.
        playerAgi = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_AGI, DefaultAgi);    // プレイヤーの素早さ.

        //
        // 闇の騎士の場合はアサイン開始前のデータを参照し
        // HPは初期化する
        //
        if (IsBlackKnightStage())
        {
            // In stage 11, HP is refilled to the loaded maximum whenever the level key tested
            // above exists. Buffs, meter, gold, turn, statuses, growth type and the item flag then
            // come from the Jp keys.
            prefix = KEY_PREFIX_JP;
            if (isExistedChallengeStageData)
            {
                playerHp = this.PlayerMaxHp;
            }
        }

        skillUpPercentAtk = PreviewLabs.PlayerPrefs.GetFloat(prefix + PlayerData.KEY_PLAYER_SKILL_UP_ATK, 0f);
        skillUpPercentDef = PreviewLabs.PlayerPrefs.GetFloat(prefix + PlayerData.KEY_PLAYER_SKILL_UP_DEF, 0f);
        skillUpPercentMagic = PreviewLabs.PlayerPrefs.GetFloat(prefix + PlayerData.KEY_PLAYER_SKILL_UP_MADIC, 0f);
        skillUpPercentAvoid = PreviewLabs.PlayerPrefs.GetFloat(prefix + PlayerData.KEY_PLAYER_SKILL_UP_AVOID, 0f);
        
        meterCount = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_METER, 0);      // プレイヤーの距離.
        // In stage 8, missing gold starts at 0 rather than DefaultGoldCount.
        goldCount = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_GOLD, this.IsJapanStage() ? 0 : DefaultGoldCount);  // プレイヤーのゴールド.
        // Crystals, play count, max damage, stage lists, clear count, old stage and the ad flag
        // are always read from plain keys.
        cristalCount = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_CRISTAL, DefaultCristalCount);  // プレイヤーのクリスタル.

        playCount = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_PLAY_COUNT, 0);
        maxDamage = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_MAX_DAMAGE, 0);

        SetBoolListByString(PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_LIST_STAGE_CLEAR_FLAG, string.Empty), this.listStageClearFlag);
        SetBoolListByString(PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_LIST_STAGE_OPENED_FLAG, string.Empty), this.listStageOpenedFlag);
        // Stages 1 and 9 are forced open here as well.
        SetStageOpenedFlag(1);
        SetStageOpenedFlag(9);

        Lib.SetIntListByString(this.listMaxStageWalkLength, PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_LIST_MAX_WALK_LENGTH, string.Empty));
        playerTurn = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_TURN, 0);

        clearCount = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_CLEAR_COUNT, 0);
        Lib.SetIntListByString(this.listMinClearTurn, PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_LIST_MIN_CLEAR_TURN, string.Empty));

        oldStageNumber = PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_OLD_STAGE_NUMBER, 1);

        isDeletedAd = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(PlayerData.KEY_PLAYER_IS_DELETED_AD, 0));

        isPoison = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_POISON, 0));
        isParalysis = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_PARALYSIS, 0));
        isStone = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_STONE, 0));
        countStone = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_COUNT_STONE, 0);
        isCurse = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_CURSE, 0));
        countCurse = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_COUNT_CURSE, 0);
        isCursedInThisBattle = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE, 0));
        isBleed = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_BLEED, 0));
        countBleed = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_COUNT_BLEED, 0);
        isConfuse = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_CONFUSE, 0));
        countConfuse = PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_COUNT_CONFUSE, 0);
        isGotClearItem = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_GOT_CLEAR_ITEM, 0));
        growthType = (GrowthType)PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_GROW_TYPE, 0);
        isUseItem = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(prefix + PlayerData.KEY_PLAYER_IS_USE_ITEM, 0));
        // Growth boost is read without a prefix in every stage.
        isGrowthBoost = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_IS_GROWTH_BOOST, 0));
    }

    // 指定されたメーター分増減させる.
    public int CountUpMeter(int meter)
    {
        // A negative meter value walks back and is clamped. Meter 5 with -8 gives 0, and 999985
        // with +10 gives 999990. Nothing is saved here.
        meterCount = Mathf.Clamp(meterCount + meter, 0, MaxMeterCount);
        playerStatus.ShowMeter();
        return meterCount;
    }

    // 指定量Hp回復してHPを返す
    public int RecoveryHpByItem(int plusHp)
    {
        // Returns the HP actually restored. With max 25, HP 20 and plusHp 10, HP becomes 25 and
        // the method returns 5. It neither saves nor refreshes the display.
        int prevHp = this.PlayerHp;
        this.playerHp = Mathf.Min(this.PlayerHp + plusHp, this.PlayerMaxHp);
        return this.PlayerHp - prevHp;
    }

    // 完全回復するメソッド
    public void RecoveryHpFull()
    {
        // Does not clear statuses; RecoveryComplete refills HP and clears statuses together.
        this.playerHp = this.PlayerMaxHp;
        ShowStatus();
    }

    // 次のレベルアップに必要な経験値をセットしてレベルアップする
    // (10 * (10 + 1) * 2) + (10 + 1) * 3 = 253;
    public int LevelUpByItem()
    {
        // Overwrites any experience already held with exactly one level's cost, so the LevelUp
        // that follows gains one level and leaves 0 experience. At PlayerLvMax it returns 0 and
        // the experience stays set.
        this.playerExp = GetNextExperienceByLevelUp();
        return LevelUp();
    }

    // レベルアップするメソッド.
    public int LevelUp()
    {
        // HP is refilled on each level only if it was full before the loop started; otherwise the
        // maximum grows and current HP stays. Example at Lv 1 with 25 experience: the cost of 10
        // is paid, leaving Lv 2 with 15. Lv 2 costs 21, so the loop stops and returns 1. Nothing
        // is saved.
        bool isHpFull = this.isHpFull();
        int levelUpCount = 0;
        // Gains come from growthTypeStatus for the growth type current at the call, and every
        // level in the loop uses that same row.
        GrowthTypeData grothTypeData = this.growthTypeStatus.GetData(this.growthType);
        while (this.isCanLeveUp())
        {
            levelUpCount++;
            this.playerExp -= GetNextExperienceByLevelUp();
            this.playerLv = Mathf.Min(this.PlayerLv + 1, PlayerLvMax);
            this.playerMaxHp += grothTypeData.Hp;
            this.playerAtk += grothTypeData.Atk;
            this.playerDef += grothTypeData.Def;
            this.playerMag += grothTypeData.Mag;
            this.playerAgi += grothTypeData.Agi;
            if (isHpFull)
            {
                this.playerHp = this.PlayerMaxHp;
            }
            ShowStatus();
        }

        return levelUpCount;
    }

    // 毒汁のビンを使用したときに実行
    public bool RecoverPoisonByItem()
    {
        // Returns false when the player was not poisoned, so callers can tell whether the item had
        // an effect.
        if (!this.isPoison)
        {
            return false;
        }

        this.isPoison = false;
        ShowStatus();
        return true;
    }

    // 竜の血を使用したときに実行
    public bool RecoveryStoneByItem()
    {
        // Clears only the flag and leaves countStone as it is. The next SetStone overwrites the
        // count anyway, because it starts from a cleared flag.
        if (!this.isStone)
        {
            return false;
        }
        
        this.isStone = false;
        ShowStatus();
        return true;
    }

    // 聖水を使用したときに実行
    public bool RecoveryCurseByItem()
    {
        // Clears the flag but not countCurse or the per-battle mark.
        if (!this.isCurse)
        {
            return false;
        }

        this.isCurse = false;        
        ShowStatus();
        return true;
    }

    // 回復あめ使用時に実行
    public bool RecoveryComplete()
    {
        // Returns false only when HP is full and none of the six statuses is set; otherwise it
        // refills HP and clears them all.
        if (this.isHpFull() && !isPoison && !isStone && !isCurse && !isConfuse && !isBleed && !isParalysis)
        {
            return false;
        }

        this.playerHp = this.PlayerMaxHp;
        RecoveryAllStatus();
        ShowStatus();
        return true;
    }

    // 全状態回復
    public bool RecoveryAllStatus()
    {
        // Clears the six flags but not their counters or isCursedInThisBattle. It always returns
        // true and does not refresh the display.
        this.isPoison = this.isStone = this.isCurse = this.isConfuse = this.isBleed = this.isParalysis = false;
        return true;
    }

    // 次のレベルアップに必要な経験値を返す
    public int GetNextExperienceByLevelUp()
    {
        // Cost = Lv × (Lv + 1) × 2 + (Lv + 1) × 3. At Lv 1 that is 1×2×2 + 2×3 = 10; at Lv 2 it is
        // 12 + 9 = 21.
        int nextLv = this.PlayerLv + 1;
        return this.PlayerLv * nextLv * 2 + nextLv * 3;
    }

    // Valid: レベルアップ可能か？
    public bool isCanLeveUp()
    {
        // Reaching PlayerLvMax stops levelling, whatever the experience.
        if (this.PlayerLv >= PlayerLvMax)
        {
            return false;
        }

        return this.GetNextExperienceByLevelUp() <= this.PlayerExp;
    }

    // Valid: 体力が最大かどうか調べます
    public bool isHpFull()
    {
        // LevelUp samples this before raising the maximum, to decide whether to refill HP.
        return this.PlayerHp == this.PlayerMaxHp;
    }

    // 指定金額加算する
    public void AddGold(int gold)
    {
        // Clamped to 0..MaxGoldCount, so 30 gold plus -50 gives 0: spending more than is held
        // empties the purse instead of failing. Refreshes the display but does not save.
        this.goldCount = Mathf.Clamp(GoldCount + gold, 0, MaxGoldCount);
        ShowStatus();
    }
    // 指定金額減算する
    public void MinusGold(int gold)
    {
        // Negates the amount and reuses AddGold's clamp.
        this.AddGold(-gold);
    }

    // 成長タイプを次に進める
    public void ChengeGrowthTypeToNext()
    {
        // Cycles Fighter, Wizerd, Thief and back to Fighter. The click sound plays only when a
        // SoundManager exists. Nothing is saved here.
        var soundManager = SoundManager.GetInstance();
        if (soundManager)
        {
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }
        switch (this.growthType)
        {
            case GrowthType.Fighter: this.growthType = GrowthType.Wizerd;  break;
            case GrowthType.Wizerd:  this.growthType = GrowthType.Thief;   break;
            case GrowthType.Thief:   this.growthType = GrowthType.Fighter; break;
        }
        ShowStatus();
    }

    // 指定HPダメージを加算してHPを返却する
    public int AddDamage(int damage)
    {
        // Clamped to 0..PlayerMaxHp, so a negative damage heals, but never past the maximum.
        // IsDead relies on HP stopping at exactly 0.
        playerHp = Mathf.Clamp(playerHp - damage, 0, this.PlayerMaxHp);
        return playerHp;
    }

    /// <summary>
    /// Skips the refresh when no PlayerStatus is assigned, so the methods that call it still update
    /// the data.
    /// </summary>
    private void ShowStatus()
    {
        if (this.playerStatus != null)
        {
            this.playerStatus.ShowStatus();
        }
    }

    //
    // 次のエリアに進める
    //
    public void WarpNextStage()
    {
        // Advances only up to stage 6; from stage 6 on, the stage stays while the meter still
        // resets. Nothing is saved.
        if(this.stageNumber < 6)
        {
            this.stageNumber++;
        }
        meterCount = 0;

        ShowStatus();
    }
    
    /// <summary>
    /// Encodes each flag as 1 or 0 joined by commas: true, false, true becomes 1,0,1.
    /// </summary>
    private string GetStringByBoolList(bool[] list)
    {
        string data = string.Empty;
        foreach(var flag in list)
        {
            if(data.Length > 0)
            {
                data += ",";
            }
            data += (flag ? "1" : "0");
        }
        return data;
    }
    /// <summary>
    /// Reads the format written by GetStringByBoolList.
    /// </summary>
    private void SetBoolListByString(string data, bool[] list)
    {
        // xxxx,1,1,0,... というフォーマットのデータから
        // boolのlistに変換する
        var strList = data.Split(',');
        // Only an exact 1 becomes true. Missing trailing entries become false and extra entries
        // are ignored: 1,0 into ten slots gives true followed by nine false. An empty string
        // splits to one empty entry, so every slot becomes false.
        for(int index=0; index < list.Length; index++)
        {
            if(index < strList.Length)
            {
                list[index] = (strList[index] == "1");
            }
            else
            {
                list[index] = false;
            }
        }
    }

    /// <summary>
    /// Stages 1 and 9 are always reachable, 2 to 8 need the previous stage cleared, and 10 needs
    /// stage 6 cleared. Any other number, including 11, returns false.
    /// </summary>
    public bool IsCanWarpStage(int stageNumber)
    {
        bool isCanWarp = false;
        switch(stageNumber)
        {
            case 1:
                isCanWarp = true;
                break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
                isCanWarp = this.IsStageClear(stageNumber - 1);
                break;
            case 9:
                isCanWarp = true;
                break;
            case 10:
                isCanWarp = IsStageClear(6);
                break;

        }
        return isCanWarp;
    }

    /// <summary>
    /// Numbers outside 1..MaxStage are ignored without a log, and nothing is saved.
    /// </summary>
    public void SetClearFlag(int stageNumber, bool isClear = true)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            this.listStageClearFlag[stageNumber - 1] = isClear;
        }
    }

    /// <summary>
    /// Same range rule as SetClearFlag. Load calls this for stages 1 and 9 after reading the stored
    /// list.
    /// </summary>
    public void SetStageOpenedFlag(int stageNumber, bool isOpened = true)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            this.listStageOpenedFlag[stageNumber - 1] = isOpened;
        }
    }

    /// <summary>
    /// Numbers outside 1..MaxStage are ignored, so stage 11 cannot be entered this way. Sets the
    /// meter to length and the turn count to 0 without saving.
    /// </summary>
    public void WarpStage(int stageNumber, int length)
    {
        if (stageNumber >= 1 && stageNumber <= MaxStage)
        {
            this.stageNumber = stageNumber;
            meterCount = length;
            
            playerTurn = 0;

            ShowStatus();
        }
    }
	/// <summary>
	/// Has no upper cap, and saves with a flush.
	/// </summary>
	public void AddCrystal(int num)
	{
		cristalCount += num;
		Save(true);
		ShowStatus();
	}
	
	/// <summary>
	/// Floors at 0, so 20 crystals minus 25 gives 0. Saves without flushing.
	/// </summary>
	public void MinusCrystal(int num)
	{
		cristalCount = Mathf.Max(0, cristalCount-num);
		Save(false);
		ShowStatus();
	}

    // 経験値を加算する
    public void AddExp(int exp)
    {
        // Growth boost doubles the gain before it is added, so 15 becomes 30. No level is applied
        // here; call LevelUp to spend the experience.
        if (this.IsGrowthBoost)
        {
            exp *= 2;
        }

        playerExp += exp;
        Save();
        ShowStatus();
    }

    // 戦闘状態のパラメータをリセットします
    public void ResetBattleParameter()
    {
        // Zeroes all four buffs and clears paralysis. The other statuses are left as they are.
        skillUpPercentAtk = skillUpPercentDef = skillUpPercentMagic = skillUpPercentAvoid = 0f;
        this.isParalysis = false;
        ShowStatus();
    }
    // カード番号に応じて状態異常を回復する
    public void SkillHeal(float percent, int cardNum)
    {
        // Card 3 cures bleeding; card 4 cures bleeding, poison and paralysis; card 5 cures all six
        // statuses. Any other card number only refreshes the display.
        switch(cardNum)
        {
            case 3:
                this.isBleed = false;
                break;
            case 4:
                this.isBleed = this.isPoison = this.isParalysis = false;
                break;
            case 5:
                this.RecoveryAllStatus();
                break;
        }
        ShowStatus();
    }
    // 指定ターン戦闘中攻撃を上げる
    // 1は10%
    public void SkillUpAtk(float percent)
    {
        // Repeated casts stack by addition, each adding the extra 0.1.
        skillUpPercentAtk += percent + minusSkillParamPercentByTurn;
        ShowStatus();
    }
    // 指定ターン戦闘中防御を上げる
    // 1は10%
    public void SkillUpDef(float percent)
    {
        skillUpPercentDef += percent + minusSkillParamPercentByTurn;
        ShowStatus();
    }
    // 指定ターン戦闘中魔力を上げる
    // 1は10%
    public void SkillUpMagic(float percent)
    {
        skillUpPercentMagic += percent + minusSkillParamPercentByTurn;
        ShowStatus();
    }
    // 指定ターン戦闘中回避を上げる
    // 1は10%
    public void SkillUpAvoid(float percent)
    {
        skillUpPercentAvoid += percent + minusSkillParamPercentByTurn;
        ShowStatus();
    }

    /// <summary>
    /// Updates the skill parameter by turn.
    /// </summary>
    public void UpdateSkillParamByTurn()
    {
        // Runs once per turn on all four buffs; each loses 0.1 and stops at 0.
        skillUpPercentAtk = MinusSkillParamByTurn(skillUpPercentAtk);
        skillUpPercentDef = MinusSkillParamByTurn(skillUpPercentDef);
        skillUpPercentMagic = MinusSkillParamByTurn(skillUpPercentMagic);
        skillUpPercentAvoid = MinusSkillParamByTurn(skillUpPercentAvoid);

        ShowStatus();
    }

    /// <summary>
    /// スキルパラメータを0.1単位に丸め、値から0.1を除去する（0未満にはしない）
    /// </summary>
    /// <returns></returns>
    /// <param name="param">Parameter.</param>
    public static float MinusSkillParamByTurn(float param)
    {
        // ノイズをとる
        float fineParam = Mathf.Round(param * 10);
        // Rounding to tenths first removes float noise: 0.29999 × 10 rounds to 3, giving 30
        // hundredths.
        int intFineParam = (int)(fineParam * 10);

        // Subtracts MaxStage, 10, in hundredths and floors at 0: 30 hundredths gives 0.2, and 0.1
        // gives 0.
        return Mathf.Max(0, intFineParam - MaxStage) / 100f;
    }

    /// <summary>
    /// Paralysis always ends with the battle. Unless the player escaped, a curse caught during this
    /// battle is lifted; a curse carried in from an earlier battle stays, as does one caught before
    /// an escape. The per-battle mark is cleared in every case.
    /// </summary>
    public void ResetStatusForBattleEnd(bool isEscape = false)
    {
        this.isParalysis = false;
        if (!isEscape)
        {
            if (isCursedInThisBattle && this.isCurse)
            {
                this.RecoveryCurseByItem();
                this.isCurse = false;
            }
        }
        this.isCursedInThisBattle = false;
    }

    // 戦闘ターン終了時の各種ダメージ処理などで使用。
    public bool isBadStatusForTurnDamage()
    {
        // Paralysis and confusion are not counted for end-of-turn damage.
        return this.isPoison || this.isStone || this.isCurse || this.isBleed;
    }

    // 石化、呪い、出血ターン数更新
    public void ChangeStatusByTurn()
    {
        // The stone and curse counters stop at 0 without clearing their flags, which is exactly
        // what IsStoneDead and IsCurseDead detect. Bleeding clears its own flag at 0. Nothing is
        // saved here.
        if(this.isStone)
        {
            this.countStone = Mathf.Max(0, this.countStone - 1);
        }
        if (this.isCurse)
        {
            this.countCurse = Mathf.Max(0, this.countCurse - 1);
        }
        if (this.isBleed)
        {
            this.countBleed = Mathf.Max(0, this.countBleed - 1);
            if(this.countBleed == 0)
            {
                this.isBleed = false;
            }
        }
        Debug.LogFormat("countStone:{0} countCurse:{1} countBleed:{2}", countStone, countCurse, countBleed);
    }
    
    // ターン終了後に石化で死亡したか
    public bool IsStoneDead()
    {
        // Example with MaxTurnStone 10: after SetStone and ten ChangeStatusByTurn calls, the count
        // is 0 and this returns true.
        return this.isStone && this.countStone == 0;
    }

    // ターン終了後に呪いで死亡したか
    public bool IsCurseDead()
    {
        return this.isCurse && this.countCurse == 0;
    }

    // HP残量で死亡したか
    public bool IsDead()
    {
        return this.PlayerHp == 0;
    }

    // ゲームオーバー時に所持金を半分失う
    public void LostHalfGold()
    {
        // Integer division rounds the loss down: 31 gold loses 15 and keeps 16, and 1 gold loses
        // nothing.
        this.goldCount -= (this.goldCount / 2);
        Save();
    }

    // ゲームオーバー時にターン０リセットする
    public void ResetGameOver()
    {
        // Resets only the turn counter, and nothing is saved.
        this.playerTurn = 0;
    }

    #region ゲームクリア時にリセットする		

    // ゲームクリア時にリセットする
    public void ResetGameClear()
    {
        // ResetMeter saves without a flush along the way; the final Save(true) flushes the
        // combined result, including the cleared clear-item flag.
        ResetMeter();
        ResetGameOver();
        RecoveryComplete();
        this.IsGotClearItem = false;
        Save(true);
    }

    #endregion

    #region 1章以外からスタートする

    // スタートステージを指定して保存する
    public void SetStartStage(int stage)
    {
        // There is no range check, so any number, including 8 or 11, is stored. It changes which
        // keys the next Save and Load use.
        this.stageNumber = stage;
        meterCount = 0;
        Save(true);
    }

    /// <summary>
    /// Stages 9 and 10 both lie inside the stage-array range, unlike stage 11.
    /// </summary>
    public bool IsInArena()
    {
        return this.stageNumber == 9 || this.stageNumber == 10;
    }

    #endregion

    #region Preferencesの初期化

    // プレイヤーネームを返す。
    public static string GetPlayerName()
    {
        // Reads storage directly, so it works without an instance but does not see a name set
        // since the last Save.
        return PreviewLabs.PlayerPrefs.GetString(PlayerData.KEY_PLAYER_NAME, PlayerData.DefaultPlayerName);
    }

    // 初起動の場合は真を返す。
    public static bool IsFirstBoot()
    {
        var isFirstBoot = false;
        // When PreviewLabs lacks the flag, the old UnityEngine.PlayerPrefs is checked. If the flag
        // is found there, this is not a first boot, and the flag is copied into PreviewLabs so
        // later calls take the else branch.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_IS_FIRST_BOOT))
        {
            isFirstBoot = !PlayerPrefs.HasKey(KEY_IS_FIRST_BOOT);
            if (!isFirstBoot)
            {
                PlayerData.SetFirstBooted();
            }
        }
        else
        {
            // The key is known to exist here, so this always evaluates to false.
            isFirstBoot = !PreviewLabs.PlayerPrefs.HasKey(KEY_IS_FIRST_BOOT);
        }

        return isFirstBoot;
    }

    // 初起動フラグをセットする。
    public static void SetFirstBooted()
    {
        // Stores a false value, but callers test only that the key exists; nothing is flushed
        // here.
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_FIRST_BOOT, Lib.GetIntValueByBool(false));
    }

    /// <summary>
    /// すべてのデータを消去して、初期化状態に戻す。
    /// 消去したキー以外は自動で初期化する。
    /// </summary>
    public static void ResetAllData()
    {
        // Needs the GameData object with its PlayerData; otherwise instance is null and the next
        // line throws.
        var instance = PlayerData.GetInstance();
        var cristarCount = instance.cristalCount;

        // 購入履歴は引き継ぐ（仕様）
        var isDeletedAd = instance.IsDeletedAd;
        var isGrowthBoost = instance.IsGrowthBoost;
        // Both stores are wiped and flushed before Load, which then rebuilds every field from
        // defaults.
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.Save();
        // The old PlayerPrefs is cleared too, or Load would migrate the old save back.
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.PlayerPrefs.Save();
        Debug.LogError("PlayerData.ResetAllData: isFlush = true");
        instance.Load();

        // クリスタル量は引き継ぐ
        instance.MinusCrystal(instance.CristalCount);
        // Load leaves the default crystal count, so it is first reduced to 0 and then the saved
        // amount is added. With the default 20 and 150 saved: 20 - 20 + 150 = 150.
        instance.AddCrystal(cristarCount);

        // Both setters flush on their own; the final Save(true) also writes the rebuilt defaults.
        instance.IsDeletedAd = isDeletedAd;
        instance.IsGrowthBoost = isGrowthBoost;
        instance.Save(true);
    }

    /// <summary>
    /// Resets level, stats, buffs, meter, stage, old stage, turn, statuses, clear item and growth
    /// type, then flushes. Name, gold, crystals, play and clear counts, max damage, the stage
    /// lists, the ad flag and growth boost keep their values. With the stage back at 1, the save
    /// goes to the plain keys.
    /// </summary>
    public void ResetData()
    {
        playerRank = 1;
        playerLv = 1;
        playerMaxHp = playerHp = DefaultMaxHp;
        playerExp = 0;
        playerAtk = DefaultAtk;
        playerDef = DefaultDef;
        playerMag = DefaultMag;
        playerAgi = DefaultAgi;
        skillUpPercentAtk = skillUpPercentDef = skillUpPercentMagic = skillUpPercentAvoid = 0f;

        meterCount = 0;
        stageNumber = oldStageNumber = 1;
        this.playerTurn = 0;
        this.RecoveryAllStatus();
        isGotClearItem = false;
        growthType = GrowthType.Fighter;

        Save(true);
    }

    /// <summary>
    /// Update用のすべてのデータを消去して、初期化状態に戻す。
    /// 消去したキー以外は自動で初期化する。
    /// </summary>
    public static void ResetAllDataForBetaPlayerData()
    {
        // NOTE:SetIntではキーを削除できないため
        UnityEngine.PlayerPrefs.DeleteAll();
        // Unlike ResetAllData, nothing is carried over and no instance is reloaded. A PlayerData
        // keeps its old field values until Load runs, and a Save before that would write them
        // back.
        UnityEngine.PlayerPrefs.Save();
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.Save();
        Debug.LogError("PlayerData.ResetAllDataForBetaPlayerData: isFlush = true");

        Debug.Log("ResetAllDataForBetaPlayerData!");
    }

    /// <summary>
    /// Returns a value indicating whether this instance is japan stage.
    /// </summary>
    /// <returns><c>true</c> if this instance is japan stage; otherwise, <c>false</c>.</returns>
    public bool IsJapanStage()
    {
        // True only for stage 8; Load uses this, not IsInChallengeStage, to choose its starting
        // prefix.
        return IsJapanStageNumber(stageNumber);
    }

    public static bool IsJapanStageNumber(int stageNumber)
    {
        return stageNumber == 8;
    }

    public bool IsBlackKnightStage()
    {
        return IsBlackKnightStageNumber(stageNumber);
    }

    /// <summary>
    /// Stage 11 lies outside 1..MaxStage, so it has no slot in the stage arrays.
    /// </summary>
    public static bool IsBlackKnightStageNumber(int stageNumber)
    {
        return stageNumber == 11;
    }
    
    public bool IsInChallengeStage()
    {
        return IsChallengeStage(stageNumber);
    }

    /// <summary>
    /// Stages 8 and 11; this is what makes Save use the Jp prefix.
    /// </summary>
    public static bool IsChallengeStage(int stageNumber)
    {
        return IsJapanStageNumber(stageNumber) || IsBlackKnightStageNumber(stageNumber);
    }

    /// <summary>
    /// Resets the japan stage data.
    /// </summary>
    public static void ResetJapanStageData()
    {
        // Deletes every key that Save writes with the Jp prefix and leaves the plain keys alone,
        // then flushes. The next Load in stage 8 therefore falls back to defaults, including 0
        // gold.
        string prefix = KEY_PREFIX_JP;
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_RANK);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_LV);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_MAXHP);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_HP);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_EXP);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_ATK);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_DEF);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_MAG);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_AGI);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_SKILL_UP_ATK);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_SKILL_UP_DEF);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_SKILL_UP_MADIC);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_SKILL_UP_AVOID);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_METER);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_GOLD);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_TURN);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_POISON);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_PARALYSIS);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_STONE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_COUNT_STONE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_CURSE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_COUNT_CURSE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_CURSED_IN_THIS_BATTLE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_BLEED);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_COUNT_BLEED);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_CONFUSE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_COUNT_CONFUSE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_GOT_CLEAR_ITEM);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_GROW_TYPE);
        PreviewLabs.PlayerPrefs.DeleteKey(prefix + KEY_PLAYER_IS_USE_ITEM);
        PreviewLabs.PlayerPrefs.Save();
    }

    /// <summary>
    /// Resets the japan stage data all.
    /// </summary>
    public static void ResetJapanStageDataAll()
    {
        // Calls ResetJapanStageData on NormalEvent, BattleEvent and CardManager, then on this
        // class.
        NormalEvent.ResetJapanStageData();
        BattleEvent.ResetJapanStageData();
        CardManager.ResetJapanStageData();
        ResetJapanStageData();
    }

    /// <summary>
    /// Restores the normal stage.
    /// </summary>
    public static void RestoreNormalStage()
    {
        // Changes storage only and flushes; the in-memory stageNumber changes on the next Load.
        int oldStageNumber = PreviewLabs.PlayerPrefs.GetInt(KEY_PLAYER_OLD_STAGE_NUMBER, 1); // 前エリアのステージ番号
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE, oldStageNumber);
        PreviewLabs.PlayerPrefs.Save();
    }

    /// <summary>
    /// Changes the stage.
    /// </summary>
    /// <param name="newStage">New stage.</param>
    /// <param name="oldStage">Old stage.</param>
    public static void SwitchStage(int newStage, int oldStage)
    {
        // Stores oldStage and newStage and flushes. The instance fields stay as they are until
        // Load, and a Save before then would write the in-memory stage back over newStage.
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_OLD_STAGE_NUMBER, oldStage);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_STAGE, newStage);
        PreviewLabs.PlayerPrefs.Save();
    }
    #endregion
}
