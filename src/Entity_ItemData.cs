using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data/ItemData の表（アイテム情報）
/// </summary>
public class Entity_ItemData : ScriptableObject
{
    public List<Sheet> sheets = new List<Sheet>();

    [System.SerializableAttribute]
    public class Sheet
    {
        public string name = string.Empty;
        public List<Param> list = new List<Param>();
    }

    /// <summary>
    /// Data/ItemData の1行（アイテム情報）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        public int ItemID;
        public string ItemName;
        public string ItemImage;
        public int ItemType;
        public int ItemRare;
        public int ItemTarget;
        public int ItemAtt;
        public int EffectVolume;
        public int ItemPrice;
        public string ItemComment1;
        public string ItemComment2;
        public string ItemNameEn;
        public string ItemComment1En;
        public string ItemComment2En;
    }
}
