/*
 * Drives the player status panel. It gathers per-slot equipment bonuses from equipLoad and
 * combines them with base stats from PlayerData and in-battle skill multipliers into totals and
 * avoid rates. It then writes everything into UI texts, gauges and status icons. Start must run
 * first, because it caches the BattleEvent and PlayerData instances that StatusCalc, ShowStatus,
 * ShowMeter and CountUp read. ChangeParamByEquip fills the per-slot fields, and StatusCalc derives
 * totals from them. ShowStatus recalculates before drawing, so only equipment changes need
 * ChangeParamByEquip; other stat changes need only ShowStatus.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatus : MonoBehaviour
{
    public PlayerStatus _PlayerStatus;

    public MonsterStatus _MonsterStatus;

    public CardStatus _CardStatus;

    /// <summary>
    /// Supplies the stage name and, through GetData(...).Length, the stage length that ShowMeter
    /// uses as the meter gauge's denominator.
    /// </summary>
    public StageDataStatus _StageDataStatus;

    // ゲームオブジェクト
    public Text nameText;

    public Text meterText, goldText, cristalText;

    public Text lvText;

    public Text hpRatio;
    public Text hpmax;
    public Text maxHpText;

    public Text expText;

    public Text atkBase, defBase, magBase, agiBase;

    public Text statustext;

    public Text playcount;

    public Text clearcount;

    public Text playerrank;

    public Text maxdamage;

    public Text stagename;

    public Text turnCount;

    public Image MeterGauge;

    public Image MonsterHpGauge;

    public Text monsterturntext;

    public Text lefthandequiptext;

    public Text righthandequiptext;

    public Text headequiptext;

    public Text bodyequiptext;

    public Text acceequip01text;

    public Text acceequip02text;

    public Text atktotaltext;

    public Text deftotaltext;

    public Text magtotaltext;

    public Text agitotaltext;

    public Text avoidratetext;

    public Text trapavoidratetext;

    public Text equip_atktext;

    public Text equip_deftext;

    public Text equip_magtext;

    public Text equip_agitext;

    public Text lhand_atktext;

    public Text rhand_atktext;

    public Text head_atktext;

    public Text body_atktext;

    public Text acce01_atktext;

    public Text acce02_atktext;

    public Text lhand_deftext;

    public Text rhand_deftext;

    public Text head_deftext;

    public Text body_deftext;

    public Text acce01_deftext;

    public Text acce02_deftext;

    public Text lhand_magtext;

    public Text rhand_magtext;

    public Text head_magtext;

    public Text body_magtext;

    public Text acce01_magtext;

    public Text acce02_magtext;

    public Text lhand_agitext;

    public Text rhand_agitext;

    public Text head_agitext;

    public Text body_agitext;

    public Text acce01_agitext;

    public Text acce02_agitext;

    public Text statusMessageWindowText;

    /// <summary>
    /// Slot names shown in the equipment texts; these initial values are replaced by the item name
    /// or "-" once Start runs ChangeParamByEquip.
    /// </summary>
    private string LeftHandEquip = "ー";

    private string RightHandEquip = "ー";

    private string HeadEquip = "ー";

    private string BodyEquip = "ー";

    private string AcceEquip01 = "ー";

    private string AcceEquip02 = "ー";

    [SerializeField]
    private Image playerHpGauge;

    [SerializeField]
    private Image playerExpGauge;

    [SerializeField]
    private Image playerStatusBG;

    [SerializeField]
    private GrowthTypeStatus growthTypeStatus;

    [SerializeField]
    private Text textGrowType, textGrowHp, textGrowAtk, textGrowDef, textGrowMag, textGrowAgi;

    [SerializeField]
    private Text textLabelGrowthType;

    [SerializeField]
    private Text textLabelMaxHp;

    [SerializeField]
    private Text textLabelAtk;

    [SerializeField]
    private Text textLabelDef;

    [SerializeField]
    private Text textLabelMag;

    [SerializeField]
    private Text textLabelAgi;

    [SerializeField]
    private Text textLabelAvoidRate;

    [SerializeField]
    private Text textLabelTrapAvoidRate;

    [SerializeField]
    private Text textLabelEquipment;

    [SerializeField]
    private Text textLabelAtkShort, textLabelDefShort, textLabelMagShort, textLabelAgiShort;

    [SerializeField]
    public EquipLoad equipLoad;

    [SerializeField]
    private GameObject iconPoison;
    [SerializeField]
    private GameObject iconParalysis;
    [SerializeField]
    private GameObject iconStone;
    [SerializeField]
    private Text textStoneCount;
    [SerializeField]
    private GameObject iconDeadCurse;
    [SerializeField]
    private Text textCurseCount;
    [SerializeField]
    private GameObject iconBleed;
    [SerializeField]
    private Text textBleedCount;
    [SerializeField]
    private GameObject iconConfuse;
    [SerializeField]
    private Text textConfuseCount;

    [SerializeField]
    private Color colorTotalEquipParamNormal = Color.white;

    [SerializeField]
    private Color colorTotalEquipParamPlus = Color.green;

    [SerializeField]
    private Color colorTotalEquipParamMinus = Color.red;

    /// <summary>
    /// Upper clamp for AtkTotal, DefTotal and MagTotal in StatusCalc; AgiTotal is never clamped.
    /// </summary>
    public int MaxTotalParam = 9999;

    /// <summary>
    /// Avoid rate is (avoidRateMin + AgiTotal × avoidCalcRate) × multipliers, clamped to
    /// 0..avoidRateMax, so avoidRateMin is a base term rather than a floor: a stone multiplier
    /// below 1 can push the result under it.
    /// </summary>
    [SerializeField]
    private float avoidCalcRate = 0.1f;
    [SerializeField]
    private float avoidRateMax = 70.0f;
    [SerializeField]
    private float avoidRateMin = 5.0f;

    /// <summary>
    /// Trap avoid adds the same agility term to the trapAvoidRateMin base and is capped at
    /// trapAvoidRateMax; the avoid skill bonus does not apply to it.
    /// </summary>
    [SerializeField]
    private float trapAvoidRateMin = 30.0f;
    [SerializeField]
    private float trapAvoidRateMax = 90.0f;

    [SerializeField]
    private Text textStatusUpInfo;

    [SerializeField]
    private Color colorStatusDownEnemy = Color.yellow;

#region 装備判定用
    /// <summary>
    /// Per-slot bonuses written by ChangeParamByEquip, plus the sums and totals derived from them
    /// in StatusCalc; they hold the values from the last calculation until the next one.
    /// </summary>
    public int AtkTotal, DefTotal, MagTotal, AgiTotal, AvoidRate, TrapAvoidRate, Equip_Atk, Equip_Def, Equip_Mag, Equip_Agi, Rhand_Atk, Lhand_Atk, Head_Atk, Body_Atk, Acce01_Atk, Acce02_Atk, Rhand_Def, Lhand_Def, Head_Def, Body_Def, Acce01_Def, Acce02_Def, Rhand_Mag, Lhand_Mag, Head_Mag, Body_Mag, Acce01_Mag, Acce02_Mag, Rhand_Agi, Lhand_Agi, Head_Agi, Body_Agi, Acce01_Agi, Acce02_Agi;
#endregion

    private BattleEvent battleEvent;

    private PlayerData playerData;

    [SerializeField]
    private GameObject MainMessageWindow;

    [SerializeField]
    private Text textMonsterTurnAfterLabel;

    /// <summary>
    /// Compared against HP as a percentage in SetMessageWindowColor; at or below this value the
    /// window gets colorHpWarning.
    /// </summary>
    [Header("HPがこのパーセント以下になった時、メッセージ枠に色をつける")]
    [SerializeField]
    private float percentHpWarning = 30f;

    [Header("HPが少なくなった時のメッセージ枠の色")]
    [SerializeField]
    private Color colorHpWarning = Color.red;

    [Header("属性による攻撃補正の色")]
    [SerializeField] private Color colorAttackAttribute = Color.yellow;

    /// <summary>
    /// Searches the scene for the object named GameEventManager on every call and returns its
    /// PlayerStatus component, or null when no such object exists, so callers must check the
    /// result.
    /// </summary>
    public static PlayerStatus GetInstance()
    {
        var obj = GameObject.Find("GameEventManager");
        if (obj != null)
        {
            return obj.GetComponent<PlayerStatus>();
        }

        return null;
    }

    public void CountUp()
    {
        // Advances the meter by 10 through PlayerData, then refreshes only the meter gauge and
        // text, not the rest of the panel.
        playerData.CountUpMeter(10);

        ShowMeter();
    }

    // 装備のステータス変化
    public void ChangeParamByEquip()
    {
        // All six slots are read the same way: an empty slot yields zero for every stat and "-" as
        // its name. Agility comes from the item's EquipData, while Atk, Def and Mag come from the
        // item itself; Weapon fills the right-hand fields and Shield the left-hand ones.
        EquipItemInfo item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Weapon);
        Rhand_Atk = item == null ? 0 : item.Atk;
        Rhand_Def = item == null ? 0 : item.Def;
        Rhand_Mag = item == null ? 0 : item.Mag;
        Rhand_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        RightHandEquip = item == null ? "-" : item.Name;

        item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Shield);
        Lhand_Atk = item == null ? 0 : item.Atk;
        Lhand_Def = item == null ? 0 : item.Def;
        Lhand_Mag = item == null ? 0 : item.Mag;
        Lhand_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        LeftHandEquip = item == null ? "-" : item.Name;

        item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Helm);
        Head_Atk = item == null ? 0 : item.Atk;
        Head_Def = item == null ? 0 : item.Def;
        Head_Mag = item == null ? 0 : item.Mag;
        Head_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        HeadEquip = item == null ? "-" : item.Name;

        item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.Armor);
        Body_Atk = item == null ? 0 : item.Atk;
        Body_Def = item == null ? 0 : item.Def;
        Body_Mag = item == null ? 0 : item.Mag;
        Body_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        BodyEquip = item == null ? "-" : item.Name;

        item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.AccessoryA);
        Acce01_Atk = item == null ? 0 : item.Atk;
        Acce01_Def = item == null ? 0 : item.Def;
        Acce01_Mag = item == null ? 0 : item.Mag;
        Acce01_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        AcceEquip01 = item == null ? "-" : item.Name;

        item = equipLoad.GetEquipDataSlotItem(EquipLoad.EquipType.AccessoryB);
        Acce02_Atk = item == null ? 0 : item.Atk;
        Acce02_Def = item == null ? 0 : item.Def;
        Acce02_Mag = item == null ? 0 : item.Mag;
        Acce02_Agi = item == null ? 0 : item.EquipData.EquipAgi;
        AcceEquip02 = item == null ? "-" : item.Name;

        // Totals depend on the per-slot fields just set; ShowStatus recalculates them once more
        // itself before drawing.
        StatusCalc();
        ShowStatus();
    }

    public void StatusCalc()
    {
        // Skill bonuses are stored as fractions and become multipliers only inside battle; outside
        // battle each multiplier is 1. Example: SkillUpPercentAtk 0.2 in battle gives 1.2. The
        // stone multiplier applies both in and out of battle. This reads playerData, so Start must
        // have run first.
        bool isBattle = BattleEvent.GetInstance().IsInBattle;
        float skillUpPercentAtk = isBattle ? playerData.SkillUpPercentAtk + 1f : 1.0f;
        float skillUpPercentDef = isBattle ? playerData.SkillUpPercentDef + 1f : 1.0f;
        float skillUpPercentMag = isBattle ? playerData.SkillUpPercentMagic + 1f : 1.0f;
        float skillUpPercentAvd = isBattle ? playerData.SkillUpPercentAvoid + 1f : 1.0f;
        float stoneMinusPercent = playerData.IsStone ? playerData.StoneMinusPercent : 1.0f;

        Equip_Atk = Rhand_Atk + Lhand_Atk + Head_Atk + Body_Atk + Acce01_Atk + Acce02_Atk;
        Equip_Def = Rhand_Def + Lhand_Def + Head_Def + Body_Def + Acce01_Def + Acce02_Def;
        Equip_Mag = Rhand_Mag + Lhand_Mag + Head_Mag + Body_Mag + Acce01_Mag + Acce02_Mag;
        Equip_Agi = Rhand_Agi + Lhand_Agi + Head_Agi + Body_Agi + Acce01_Agi + Acce02_Agi;

        // Example: PlayerAtk 50, Equip_Atk 30, multiplier 1.2 and no stone gives 80 × 1.2 = 96.
        // The int cast truncates before the clamp to 0..MaxTotalParam, so a negative equipment sum
        // cannot produce a negative total.
        AtkTotal = Mathf.Clamp((int)((playerData.PlayerAtk + Equip_Atk) * skillUpPercentAtk * stoneMinusPercent), 0, MaxTotalParam);
        DefTotal = Mathf.Clamp((int)((playerData.PlayerDef + Equip_Def) * skillUpPercentDef * stoneMinusPercent), 0, MaxTotalParam);
        MagTotal = Mathf.Clamp((int)((playerData.PlayerMag + Equip_Mag) * skillUpPercentMag * stoneMinusPercent), 0, MaxTotalParam);
        // Agility gets no skill or stone multiplier and no clamp; both avoid rates below use it
        // directly.
        AgiTotal = playerData.PlayerAgi + Equip_Agi;
        // With the default fields, AgiTotal 200 gives 5 + 200 × 0.1 = 25; with SkillUpPercentAvoid
        // 0.5 in battle, 25 × 1.5 = 37.5, clamped to 0..70 and truncated to 37.
        AvoidRate = (int)Mathf.Clamp((avoidRateMin + AgiTotal * avoidCalcRate) * skillUpPercentAvd * stoneMinusPercent, 0, avoidRateMax);
        // With the default fields, AgiTotal 200 gives 30 + 20 = 50, while AgiTotal 700 gives 100,
        // capped at 90; only the stone multiplier scales it.
        TrapAvoidRate = (int)Mathf.Clamp((trapAvoidRateMin + AgiTotal * avoidCalcRate) * stoneMinusPercent, 0, trapAvoidRateMax);
    }

    /// <summary>
    /// Redraws the whole panel from PlayerData and the current equipment fields. Passing true
    /// rebuilds the battle buff text; otherwise the text already in textStatusUpInfo is kept during
    /// battle. Pass true whenever a skill bonus or the monster defense reduction changes.
    /// </summary>
    public void ShowStatus(bool isUpdateStatusUp = false)
    {
        StatusCalc();
        nameText.text = playerData.PlayerName;
        stagename.text = _StageDataStatus.GetStageName(playerData.StageNumber);
        playerrank.text = playerData.PlayerRanName;

        lefthandequiptext.text = LeftHandEquip;
        righthandequiptext.text = RightHandEquip;
        headequiptext.text = HeadEquip;
        bodyequiptext.text = BodyEquip;
        acceequip01text.text = AcceEquip01;
        acceequip02text.text = AcceEquip02;

        // ShowMeter overwrites this at the end of the method with the stage-capped value.
        meterText.text = playerData.MeterCount.ToString();
        goldText.text = playerData.GoldCount.ToString();
        cristalText.text = playerData.CristalCount.ToString();
        lvText.text = playerData.PlayerLv.ToString();
        hpRatio.text = playerData.PlayerHp.ToString() + "/" + playerData.PlayerMaxHp.ToString();
        maxHpText.text = playerData.PlayerMaxHp.ToString();
        // Shows the experience still needed for the next level, floored at 0 so surplus experience
        // never shows a negative number.
        expText.text = string.Format(StringData.Get(Str.PS_FMT_EXP), Mathf.Max(playerData.GetNextExperienceByLevelUp() - playerData.PlayerExp, 0));
        atkBase.text = playerData.PlayerAtk.ToString();
        defBase.text = playerData.PlayerDef.ToString();
        magBase.text = playerData.PlayerMag.ToString();
        agiBase.text = playerData.PlayerAgi.ToString();

        playcount.text = playerData.PlayCount.ToString();
        clearcount.text = playerData.ClearCount.ToString();
        maxdamage.text = playerData.MaxDamage.ToString();

        atktotaltext.text = AtkTotal.ToString();
        deftotaltext.text = DefTotal.ToString();
        magtotaltext.text = MagTotal.ToString();
        agitotaltext.text = AgiTotal.ToString();

        avoidratetext.text = AvoidRate.ToString() + "%";
        trapavoidratetext.text = TrapAvoidRate.ToString() + "%";

        equip_atktext.text = GetTotalEquipParamString(Equip_Atk);
        equip_deftext.text = GetTotalEquipParamString(Equip_Def);
        equip_magtext.text = GetTotalEquipParamString(Equip_Mag);
        equip_agitext.text = GetTotalEquipParamString(Equip_Agi);

        // Per-slot values show "-" for zero, so an empty slot and an item with no bonus in that
        // stat look the same.
        lhand_atktext.text = GetParamString(Lhand_Atk);
        rhand_atktext.text = GetParamString(Rhand_Atk);
        head_atktext.text = GetParamString(Head_Atk);
        body_atktext.text = GetParamString(Body_Atk);
        acce01_atktext.text = GetParamString(Acce01_Atk);
        acce02_atktext.text = GetParamString(Acce02_Atk);

        lhand_deftext.text = GetParamString(Lhand_Def);
        rhand_deftext.text = GetParamString(Rhand_Def);
        head_deftext.text = GetParamString(Head_Def);
        body_deftext.text = GetParamString(Body_Def);
        acce01_deftext.text = GetParamString(Acce01_Def);
        acce02_deftext.text = GetParamString(Acce02_Def);

        lhand_magtext.text = GetParamString(Lhand_Mag);
        rhand_magtext.text = GetParamString(Rhand_Mag);
        head_magtext.text = GetParamString(Head_Mag);
        body_magtext.text = GetParamString(Body_Mag);
        acce01_magtext.text = GetParamString(Acce01_Mag);
        acce02_magtext.text = GetParamString(Acce02_Mag);

        lhand_agitext.text = GetParamString(Lhand_Agi);
        rhand_agitext.text = GetParamString(Rhand_Agi);
        head_agitext.text = GetParamString(Head_Agi);
        body_agitext.text = GetParamString(Body_Agi);
        acce01_agitext.text = GetParamString(Acce01_Agi);
        acce02_agitext.text = GetParamString(Acce02_Agi);

        // Figures for the player's GrowType come from growthTypeStatus and use the same
        // zero-as-dash formatting.
        var data = growthTypeStatus.GetData(playerData.GrowType);
        textGrowType.text = data.Name;
        textGrowHp.text = GetParamString(data.Hp);
        textGrowAtk.text = GetParamString(data.Atk);
        textGrowDef.text = GetParamString(data.Def);
        textGrowMag.text = GetParamString(data.Mag);
        textGrowAgi.text = GetParamString(data.Agi);

        // Each status icon follows its flag. The counter texts for stone, curse, bleed and confuse
        // are refreshed on every call but visible only while the matching flag is set; poison and
        // paralysis have no counter.
        iconPoison.SetActive(playerData.IsPoison);
        iconParalysis.SetActive(playerData.IsParalysis);
        iconStone.SetActive(playerData.IsStone);
        textStoneCount.text = playerData.CountStone.ToString();
        textStoneCount.gameObject.SetActive(playerData.IsStone);
        iconDeadCurse.SetActive(playerData.IsCurse);
        textCurseCount.text = playerData.CountCurse.ToString();
        textCurseCount.gameObject.SetActive(playerData.IsCurse);
        iconBleed.SetActive(playerData.IsBleed);
        textBleedCount.text = playerData.CountBleed.ToString();
        textBleedCount.gameObject.SetActive(playerData.IsBleed);
        iconConfuse.SetActive(playerData.IsConfuse);
        textConfuseCount.text = playerData.CountConfuse.ToString();
        textConfuseCount.gameObject.SetActive(playerData.IsConfuse);

        // The float cast on the numerator keeps integer division from rounding these fill ratios
        // down to 0.
        playerHpGauge.fillAmount = (float)playerData.PlayerHp / playerData.PlayerMaxHp;
        playerExpGauge.fillAmount = (float)playerData.PlayerExp / playerData.GetNextExperienceByLevelUp();

        ShowMeter();

        // ステータスアップ
        string statusUpInfo = battleEvent.IsInBattle ? textStatusUpInfo.text : string.Empty;
        // Outside battle the buff text is emptied and hidden. When rebuilding, each active effect
        // adds one line, with a newline inserted only if something precedes it. Atk, Def and Mag
        // show the fraction × 100 (0.25 → 25), while avoid shows 1 + fraction (0.5 → 1.5), the
        // multiplier StatusCalc applies.
        if (battleEvent.IsInBattle && isUpdateStatusUp == true)
        {
            statusUpInfo = string.Empty;

            if (playerData.SkillUpPercentAtk > 0f)
            {
                statusUpInfo += string.Format(
                    StringData.Get(Str.PS_FMT_ATK_PERCENT),
                    playerData.SkillUpPercentAtk * 100f);
            }
            if (playerData.SkillUpPercentDef > 0f)
            {
                if(statusUpInfo.Length > 0)
                {
                    statusUpInfo += "\n";
                }
                statusUpInfo += string.Format(
                    StringData.Get(Str.PS_FMT_DEF_PERCENT),
                    playerData.SkillUpPercentDef * 100f);
            }
            if (playerData.SkillUpPercentMagic > 0f)
            {
                if(statusUpInfo.Length > 0)
                {
                    statusUpInfo += "\n";
                }
                statusUpInfo += string.Format(
                    StringData.Get(Str.PS_FMT_MAG_PERCENT),
                    playerData.SkillUpPercentMagic * 100f);
            }
            if (playerData.SkillUpPercentAvoid > 0f)
            {
                if(statusUpInfo.Length > 0)
                {
                    statusUpInfo += "\n";
                }
                statusUpInfo += string.Format(
                    StringData.Get(Str.PS_FMT_AGI),
                    1f + playerData.SkillUpPercentAvoid);
            }

            // The monster defense reduction is the only line tinted, using colorStatusDownEnemy
            // via Lib.GetStringWithColorTag.
            if (battleEvent._MonsterData.DownDefPercent > 0f)
            {
                if (statusUpInfo.Length > 0)
                {
                    statusUpInfo += "\n";
                }
                statusUpInfo += Lib.GetStringWithColorTag(
                    string.Format(
                        StringData.Get(Str.PS_FMT_DEF_MONSTER),
                        battleEvent._MonsterData.DownDefPercent * 100f),
                    colorStatusDownEnemy);
            }
        }
        textStatusUpInfo.text = statusUpInfo;
        textStatusUpInfo.gameObject.SetActive(battleEvent.IsInBattle);

        turnCount.text = string.Format(StringData.Get(Str.PS_FMT_TURN), playerData.PlayerTurn);
        // The turn counter is visible only in the arena or a challenge stage, though its text is
        // updated in every case.
        turnCount.gameObject.SetActive(playerData.IsInArena() || playerData.IsInChallengeStage());

        SetMessageWindowColor(MainMessageWindow);

        string statusText = string.Format(
            StringData.Get(Str.PS_LABEL_PLAY_COUNT_MAX_DAMAGE),
            playerData.PlayCount,
            playerData.MaxDamage);
        // The attribute description depends on the current battle plus rates. It is tinted only
        // when non-empty, so no empty color tag follows the play-count text.
        string statusEquip = equipLoad.GetEquipAttributeStatusDesc(
                battleEvent.AttackWeaponPlusRate,
                battleEvent.AttackOtherPlusRate);

        if(statusEquip.Length > 0)
        {
            statusEquip = Lib.GetStringWithColorTag(statusEquip, colorAttackAttribute);
        }
        statusMessageWindowText.text = statusText + statusEquip;
    }

    public void ShowMeter()
    {
        // Fill is the meter count capped at the stage's data length, divided by that length.
        // Example: length 40 and meter 50 gives 40/40 = 1.0, while meter 10 gives 0.25. In the
        // arena the text reads 0 while the gauge still shows the capped meter.
        int sugorokuNumMax = _StageDataStatus.GetData(playerData.StageNumber).Length;
        int sugorokuNum = Mathf.Min(playerData.MeterCount, sugorokuNumMax);
        MeterGauge.fillAmount = (float)sugorokuNum / sugorokuNumMax;

        if (playerData.IsInArena())
        {
            sugorokuNum = 0;
        }

        meterText.text = sugorokuNum.ToString();
    }

    /// <summary>
    /// Equipment sums always carry a sign: zero and positive values get a leading +, and negatives
    /// keep the minus from ToString. Color follows the sign: 12 → "+12" in the plus color, -5 →
    /// "-5" in the minus color, 0 → "+0" in the normal color.
    /// </summary>
    private string GetTotalEquipParamString(int param)
    {
        // 文字列変換
        var paramStr = param.ToString();

        // プラス値の場合のみ+記号をつける
        var signStr = (param < 0) ? (string.Empty) : ("+");

        // 色
        var color =
            (param == 0) ? (colorTotalEquipParamNormal) :
            (param > 0) ? (colorTotalEquipParamPlus) : (colorTotalEquipParamMinus);

        return Lib.GetStringWithColorTag(signStr + paramStr, color);
    }

    /// <summary>
    /// Returns "-" for 0 and the plain number otherwise, negatives with their minus and positives
    /// without a +.
    /// </summary>
    private string GetParamString(int param)
    {
        string displayStr = "-";
        if (param != 0) displayStr = param.ToString();

        return displayStr;
    }

    void Start()
    {
        // Order matters: both cached instances must be set before ChangeParamByEquip, which
        // calculates and draws the panel; ShowStatus then draws it a second time.
        battleEvent = BattleEvent.GetInstance();
        playerData = PlayerData.GetInstance();

        textStatusUpInfo.text = string.Empty;

        InitLabel();
        ChangeParamByEquip();
        ShowStatus();

        // For Japan stages the background sprite is swapped by loading the given resource path.
        if(playerData.IsJapanStage())
        {
            Lib.ReplaceImageSprite(playerStatusBG, "Images/Status/StatusBord_j");
        }
    }

    /// <summary>
    /// Sets the window's Image to white when HP is above percentHpWarning and to colorHpWarning at
    /// or below it. Example: 30/100 HP is 30%, not above 30, so the window takes the warning color.
    /// A window without an Image is left unchanged.
    /// </summary>
    public void SetMessageWindowColor(GameObject messageWindow)
    {
        var mainMessageWindowImage =
            messageWindow.GetComponent<Image>();
        if (mainMessageWindowImage != null)
        {
            var hpRatePercent =
                (float)playerData.PlayerHp / playerData.PlayerMaxHp * 100f;
            if (hpRatePercent > percentHpWarning)
            {
                mainMessageWindowImage.color = Color.white;
            }
            else
            {
                mainMessageWindowImage.color = colorHpWarning;
            }
        }
    }

    /// <summary>
    /// Fills the fixed labels with localized strings from StringData; Start calls it once.
    /// </summary>
    private void InitLabel()
    {
        textLabelGrowthType.text = StringData.Get(Str.STATUS_LABEL_GROWTH_TYPE);
        textLabelMaxHp.text = StringData.Get(Str.STATUS_LABEL_MAX_HP);
        textLabelAtk.text = StringData.Get(Str.STATUS_LABEL_ATK);
        textLabelDef.text = StringData.Get(Str.STATUS_LABEL_DEF);
        textLabelMag.text = StringData.Get(Str.STATUS_LABEL_MAG);
        textLabelAgi.text = StringData.Get(Str.STATUS_LABEL_AGI);
        textLabelAvoidRate.text = StringData.Get(Str.STATUS_LABEL_AVOID);
        textLabelTrapAvoidRate.text = StringData.Get(Str.STATUS_LABEL_TRAP_AVOID);
        textLabelEquipment.text = StringData.Get(Str.EQUIP_TAB);
        textLabelAtkShort.text = StringData.Get(Str.STATUS_LABEL_ATK_SHORT);
        textLabelDefShort.text = StringData.Get(Str.STATUS_LABEL_DEF_SHORT);
        textLabelMagShort.text = StringData.Get(Str.STATUS_LABEL_MAG_SHORT);
        textLabelAgiShort.text = StringData.Get(Str.STATUS_LABEL_AGI_SHORT);
        textMonsterTurnAfterLabel.text = StringData.Get(Str.MONSTER_TURN_AFTER);
    }
}
