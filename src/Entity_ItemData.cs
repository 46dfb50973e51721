/// <summary>
/// Data/ItemData の表（アイテム情報）
/// </summary>
public class Entity_ItemData : EntityTable<Entity_ItemData.Param>
{
    /// <summary>
    /// Data/ItemData の1行（アイテム情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        /// <summary>
        /// Unity serializes these public fields into the asset by field name, so renaming one loses
        /// its stored column values until the asset is rebuilt.
        /// </summary>
        public int ItemID;
        public string ItemName;
        public string ItemImage;
        public int ItemType;
        public int ItemRare;
        public int ItemTarget;
        public int ItemAtt;
        /// <summary>
        /// EffectVolume is an int here but a float in SkillData, so the two columns do not hold the
        /// same kind of value.
        /// </summary>
        public int EffectVolume;
        public int ItemPrice;
        public string ItemComment1;
        public string ItemComment2;
        public string ItemNameEn;
        public string ItemComment1En;
        public string ItemComment2En;
    }
}
