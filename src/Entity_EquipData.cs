/// <summary>
/// Data/EquipData の表（武具情報）
/// </summary>
public class Entity_EquipData : EntityTable<Entity_EquipData.Param>
{
    /// <summary>
    /// Data/EquipData の1行（武具情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        public int EquipID;
        public string EquipImage;
        public string EquipName;
        public int EquipRare;
        /// <summary>
        /// Holds the numbers of EquipData.Type, from 0 for Dagger up to 12 for Wand.
        /// </summary>
        public int EquipType;
        /// <summary>
        /// 0 means no attribute, and 1 to 4 are the values of EquipData.AttributeType.
        /// </summary>
        public int EquipAtt;
        public int EquipCard1;
        public int EquipCard2;
        public int EquipCard3;
        public int EquipCard4;
        public int EquipAtk;
        public int EquipDef;
        public int EquipMag;
        public int EquipAgi;
        /// <summary>
        /// A single code from 1 to 5 marks one resistance, which EquipData's IsResist methods test.
        /// </summary>
        public int SpecialFunc;
        /// <summary>
        /// EquipData.SellPrice is one fifth of this value, rounded down.
        /// </summary>
        public int EquipPrice;
        public int EquipKill;
        public int EquipDebuff;
        public int EquipStun;
        public string EquipComment1;
        public string EquipComment2;
        public string EquipNameEn;
        public string EquipComment1En;
        public string EquipComment2En;
    }
}
