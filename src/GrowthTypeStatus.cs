/*
 * Loads the growth type table from a Resources asset at Awake and copies every row of its first
 * sheet, in sheet order, into a private list of GrowthTypeData. GetData then looks rows up in that
 * list by id. GetData only finds rows once Awake has filled the list, so it should not be called
 * earlier.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrowthTypeStatus : MonoBehaviour
 {
    private Entity_GrowthTypeData growthTypeData;

    private List<GrowthTypeData> listGrowthType = new List<GrowthTypeData>();

    // 読み込むExcelファイルの指定
    private string data_file = "Data/GrowthTypeData";

    // Use this for initialization
    void Awake() {
        GetExcelData();

        // シートの行数分ループ
        for (int i = 0; i < growthTypeData.sheets [0].list.Count; i++) {
            listGrowthType.Add (new GrowthTypeData {
                Id          = growthTypeData.sheets [0].list [i].Id,
                NameJp      = growthTypeData.sheets [0].list [i].Name,
                Hp          = growthTypeData.sheets [0].list [i].Hp,
                Atk         = growthTypeData.sheets [0].list [i].Atk,
                Def         = growthTypeData.sheets [0].list [i].Def,
                Mag         = growthTypeData.sheets [0].list [i].Mag,
                Agi         = growthTypeData.sheets [0].list [i].Agi,
                NameEn      = growthTypeData.sheets [0].list [i].NameEn
            });
        }
    }

    // ExcelData取得
    private void GetExcelData () {
        growthTypeData = Resources.Load (data_file) as Entity_GrowthTypeData;

        // Excelファイル読み込みエラー
        if (growthTypeData == null)
        {
            Debug.Log ("Excel Data Read Error!");
            return;
        }
    }

    /// <summary>
    /// Compares the enum's integer value with each row's Id in load order and returns the first
    /// match, or null when no row has that id. For example, a growth type whose value is 2 matches
    /// the row whose Id is 2.
    /// </summary>
    public GrowthTypeData GetData(PlayerData.GrowthType growthType)
    {
        foreach(var growthTypeData in listGrowthType)
        {
            if ((int)growthType == growthTypeData.Id)
                return growthTypeData;
        }
        return null;
    }
}
