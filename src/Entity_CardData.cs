/// <summary>
/// Data/CardData の表（カード情報）
/// </summary>
public class Entity_CardData : EntityTable<Entity_CardData.Param>
{
    /// <summary>
    /// Data/CardData の1行（カード情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        /// <summary>
        /// CardLoad reads CardID / 10 as the level and deals only rows where that is 1, while
        /// GetCardData needs an exact match on the whole value.
        /// </summary>
        public int CardID;
        public string CardImage;
        public string CardName;
        public int CardAnim;
        public int CardEffect;
        public float CardPower;
        public int EffectTurn;
        public string CardComment;
        public string CardDesc;
        public string CardNameEn;
        public string CardCommentEn;
        public string CardDescEn;
    }
}
