/// <summary>
/// Data/StageData の表（ステージ情報）
/// </summary>
public class Entity_StageData : EntityTable<Entity_StageData.Param>
{
    /// <summary>
    /// Data/StageData の1行（ステージ情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        public int Id;
        public string Name;
        public int Length;
        /// <summary>
        /// Five separate boss length fields, one per boss, sit next to the stage Length.
        /// </summary>
        public int Boss1Length;
        public int Boss2Length;
        public int Boss3Length;
        public int Boss4Length;
        public int Boss5Length;
        public int ShopItemRareLv;
        public string NoEventMessage;
        /// <summary>
        /// NameEn and NoEventMessageEn are the English counterparts of Name and NoEventMessage,
        /// following the Jp/En pairing that EquipData uses.
        /// </summary>
        public string NameEn;
        public string NoEventMessageEn;
    }
}
