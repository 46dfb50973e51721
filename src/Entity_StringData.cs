using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data/StringData の表
/// </summary>
public class Entity_StringData : ScriptableObject
{
    public List<Sheet> sheets = new List<Sheet>();

    [System.SerializableAttribute]
    public class Sheet
    {
        public string name = string.Empty;
        public List<Param> list = new List<Param>();
    }

    /// <summary>
    /// Data/StringData の1行（行番号は Str の値）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        public string Jp;
        public string En;
    }
}
