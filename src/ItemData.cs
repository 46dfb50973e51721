/// <summary>
/// Holds one consumable item's record: id, image name, rarity, effect and target codes stored as
/// ints, price, and Japanese and English texts. Its properties choose the text for the current
/// language through StringData.IsLangJp and cast the codes to the nested enums.
/// </summary>
public class ItemData {
    
    public enum TargetType
    {
        Enemy	=0, //敵
        Player	=1, //プレイヤー
    }

	// ID
	public int ItemID;

	// 画像ファイル名
	public string ItemImage;

	// アイテム効果種類
	public int ItemType;
	public enum EffectType
	{
        Healing         = 1, // 回復薬
        Damage          = 2, // ダメージ薬
        Antidote        = 3, // どく消し
        RecoverStone    = 4, // 石化回復剤
        CurseCancelation= 5, // くわれ解除剤
        Escape          = 6, // 逃げ玉
        Blinding        = 7, // 目潰し玉
        LevelUp         = 8, // レベルUP玉
        CompleteRecovery= 9, // ELIXIR
        RandomBox       = 10, // 宝箱
        LevelUpCard     = 11, // レベルアップカード
    }

	// ランク
	public int ItemRare;

	// 効果範囲
	public int ItemTarget;

	// アイテム属性
	public int ItemAtt;
	
	// 効果量
	public int EffectVolume;

	// 値段
	public int ItemPrice;

	//---------------------------
	// 日本語項目
	//---------------------------
	
	// 日本語アイテム名
	public string ItemNameJp;

	// 日本語アイテム説明１
	public string ItemComment1Jp;

	// 日本語アイテム説明２
    public string ItemComment2Jp;

    //---------------------------
    // 英語項目
    //---------------------------

    // 英語アイテム名
    public string ItemNameEn;

    // 英語アイテム説明１
    public string ItemComment1En;

    // 英語アイテム説明２
    public string ItemComment2En;

    // 日本語 英語でのアイテム名
    public string ItemName
    {
        get
        {
            return StringData.IsLangJp() ? ItemNameJp : ItemNameEn;
        }
    }

    // 日本語 英語でのアイテム説明１
    public string ItemComment1
    {
        get
        {
            return StringData.IsLangJp() ? ItemComment1Jp : ItemComment1En;
        }
    }

    // 日本語 英語でのアイテム説明２
    public string ItemComment2
    {
        get
        {
            return StringData.IsLangJp() ? ItemComment2Jp : ItemComment2En;
        }
    }

    /// <summary>
    /// A plain cast, so an ItemType value with no EffectType member gives an unnamed enum value
    /// rather than an error.
    /// </summary>
    public ItemData.EffectType	Type { 
		get { return (ItemData.EffectType)ItemType;  }
	}
	public ItemData.TargetType	Target {
		get { return (ItemData.TargetType)ItemTarget;  }
	}
	
	/// <summary>
	/// Integer division rounds down: a price of 99 sells for 19, and any price below 5 sells for 0.
	/// </summary>
	public int			SellPrice { get { return ItemPrice / 5; } }

}
