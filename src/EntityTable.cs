/*
 * Generic ScriptableObject asset shape shared by the Entity_ tables: a list of named sheets, each
 * holding its rows of TParam.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data/ の表の共通の形（シートごとに TParam の行のリスト）
/// </summary>
public class EntityTable<TParam> : ScriptableObject
{
    public List<Sheet> sheets = new List<Sheet>();

    [System.SerializableAttribute]
    public class Sheet
    {
        public string name = string.Empty;
        public List<TParam> list = new List<TParam>();
    }
}
