/// <summary>
/// 武具1種類分のデータ（Excelの1行分）
/// </summary>
public class EquipData
{
    /// <summary>
    /// 武具の種類（EquipTypeの数値と同じ並び）
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// GetEquipType casts EquipType without a range check, so a number outside 0 to 12 gives a
        /// Type value that has no name.
        /// </summary>
        Dagger          = 0,
        Sword           = 1,
        Spear           = 2,
        Axe             = 3,
        TwoHandedSword  = 4,
        TwoHandedAxe    = 5,
        TwoHandedNuckle = 6,
        Shield          = 7,
        Armor           = 8,
        Helm            = 9,
        AccessoryA      = 10,
        AccessoryB      = 11,
        Wand            = 12,
    }

    /// <summary>
    /// 属性（EquipAttの数値と同じ。0は属性なし）
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// There is no member for 0, so on an equip with no attribute AttackAttribute gives
        /// (AttributeType)0, which matches none of these names; test for 0 rather than for a name.
        /// </summary>
        Fire    = 1,
        Water   = 2,
        Dragon  = 3,
        Light   = 4,
    }

    // ID
    public int EquipID;

    // 画像ファイル名
    public string EquipImage;

    // ランク
    public int EquipRare;

    // 種類（Typeの数値）
    public int EquipType;

    // 属性（AttributeTypeの数値、0は属性なし）
    public int EquipAtt;

    // カード
    public int EquipCard1;
    public int EquipCard2;
    public int EquipCard3;
    public int EquipCard4;

    // ステータス
    public int EquipAtk;
    public int EquipDef;
    public int EquipMag;
    public int EquipAgi;

    // 特殊効果（1:毒 2:麻痺 3:出血 4:石化 5:呪い に耐性）
    public int SpecialFunc;

    // 値段
    public int EquipPrice;

    // スキル発動率
    public int EquipKill;
    public int EquipDebuff;
    public int EquipStun;

    // 日本語項目
    public string EquipNameJp;
    public string EquipComment1Jp;
    public string EquipComment2Jp;

    // 英語項目
    public string EquipNameEn;
    public string EquipComment1En;
    public string EquipComment2En;

    // 日本語 英語での武具名
    public string EquipName
    {
        // The language is checked on every read, so switching language changes these texts without
        // rebuilding the EquipData.
        get { return StringData.IsLangJp() ? EquipNameJp : EquipNameEn; }
    }

    // 日本語 英語での武具説明１
    public string EquipComment1
    {
        get { return StringData.IsLangJp() ? EquipComment1Jp : EquipComment1En; }
    }

    // 日本語 英語での武具説明２
    public string EquipComment2
    {
        get { return StringData.IsLangJp() ? EquipComment2Jp : EquipComment2En; }
    }

    public AttributeType AttackAttribute
    {
        get { return (AttributeType)EquipAtt; }
    }

    /// <summary>
    /// Integer division rounds down: a price of 99 sells for 19, and a price of 4 sells for 0.
    /// </summary>
    public int SellPrice { get { return EquipPrice / 5; } }

    public Type GetEquipType()
    {
        return (Type)EquipType;
    }

    /// <summary>
    /// SpecialFunc holds a single code, so an equip resists at most one of the five, and 0 or any
    /// value outside 1 to 5 resists none.
    /// </summary>
    public bool IsResistPoison() { return SpecialFunc == 1; }
    public bool IsResistParalysis() { return SpecialFunc == 2; }
    public bool IsResistBleed() { return SpecialFunc == 3; }
    public bool IsResistStone() { return SpecialFunc == 4; }
    public bool IsResistCurse() { return SpecialFunc == 5; }
}
