/// <summary>
/// Data/GrowthTypeData の表（成長タイプ）
/// </summary>
public class Entity_GrowthTypeData : EntityTable<Entity_GrowthTypeData.Param>
{
    /// <summary>
    /// Data/GrowthTypeData の1行（成長タイプ）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        /// <summary>
        /// Each row pairs a type label with five integer stat values: Hp, Atk, Def, Mag and Agi.
        /// </summary>
        public int Id;
        public string Name;
        public int Hp;
        public int Atk;
        public int Def;
        public int Mag;
        public int Agi;
        public string NameEn;
    }
}
