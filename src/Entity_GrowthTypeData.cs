using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data/GrowthTypeData の表（成長タイプ）
/// </summary>
public class Entity_GrowthTypeData : ScriptableObject
{
    public List<Sheet> sheets = new List<Sheet>();

    [System.SerializableAttribute]
    public class Sheet
    {
        public string name = string.Empty;
        public List<Param> list = new List<Param>();
    }

    /// <summary>
    /// Data/GrowthTypeData の1行（成長タイプ）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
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
