/// <summary>
/// Data/SkillData の表（スキル情報）
/// </summary>
public class Entity_SkillData : EntityTable<Entity_SkillData.Param>
{
    /// <summary>
    /// Data/SkillData の1行（スキル情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        /// <summary>
        /// This table's key column is called Number, not Id as in GrowthTypeData and StageData.
        /// </summary>
        public int Number;
        public int EffectType;
        /// <summary>
        /// A float here, unlike the int EffectVolume in ItemData.
        /// </summary>
        public float EffectVolume;
        public string Name;
        public string Description;
        public string Message;
        public string NameEn;
        public string DescriptionEn;
        public string MessageEn;
    }
}
