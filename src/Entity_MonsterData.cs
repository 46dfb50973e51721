/// <summary>
/// Data/MonsterData の表（モンスター情報）
/// </summary>
public class Entity_MonsterData : EntityTable<Entity_MonsterData.Param>
{
    /// <summary>
    /// Data/MonsterData の1行（モンスター情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        /// <summary>
        /// MonsterID is the row's key, but nothing in the table itself keeps IDs unique.
        /// </summary>
        public int MonsterID;
        public string MonsterName;
        public string MonsterImage;
        public int MonsterAtt;
        public int MonsterTurn;
        public int MonsterHp;
        public int MonsterAtk;
        public int MonsterDef;
        public int MonsterAgi;
        public int MonsterMag;
        /// <summary>
        /// The ten act rates are ten separate fields, so an eleventh would need both a new field
        /// here and a matching column in the sheet.
        /// </summary>
        public int ActRate01;
        public int ActRate02;
        public int ActRate03;
        public int ActRate04;
        public int ActRate05;
        public int ActRate06;
        public int ActRate07;
        public int ActRate08;
        public int ActRate09;
        public int ActRate10;
        /// <summary>
        /// Gold, experience, drop and drop rate are plain ints stored exactly as they appear in the
        /// sheet.
        /// </summary>
        public int MonsterGold;
        public int MonsterExp;
        public int MonsterDrop;
        public int DropRate;
        public string MonsterNameEn;
    }
}
