/*
 * Loads the stage table asset from Resources in Awake, copies each row of its first sheet into a
 * list of StageData, and answers lookups by stage id. GetMeterPhase maps a distance count to a
 * boss phase using that row's boss length limits.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージの情報を保持
/// </summary> 
public class StageDataStatus : MonoBehaviour
{
    /// <summary>
    /// Excel情報
    /// </summary>
    Entity_StageData stageData; //Excelリストデータ名に合わせて名前は変える

    /// <summary>
    /// ステージ情報のリスト
    /// </summary>
    private List<StageData> listStageData = new List<StageData>();

    //DataExcel保存先ファイル
    private string data_file = "Data/StageData";

    /// <summary>
    /// Resources.Load with as gives null when no asset at data_file is an Entity_StageData; this
    /// method then only logs and leaves stageData null.
    /// </summary>
    private void GetExcelData()
    {
        stageData = Resources.Load(data_file) as Entity_StageData;
        if (stageData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }
    }

    private void Awake()
    {
        GetExcelData();

        //行数
        for (int i = 0; i < stageData.sheets[0].list.Count; i++)
        {
            listStageData.Add(new StageData
            {
                Id = stageData.sheets[0].list[i].Id,
                NameJp = stageData.sheets[0].list[i].Name,
                Length = stageData.sheets[0].list[i].Length,
                Boss1Length = stageData.sheets[0].list[i].Boss1Length,
                Boss2Length = stageData.sheets[0].list[i].Boss2Length,
                Boss3Length = stageData.sheets[0].list[i].Boss3Length,
                Boss4Length = stageData.sheets[0].list[i].Boss4Length,
                Boss5Length = stageData.sheets[0].list[i].Boss5Length,
                ShopItemRareLv = stageData.sheets[0].list[i].ShopItemRareLv,
                NoEventMessageJp = stageData.sheets[0].list[i].NoEventMessage,
                NameEn = stageData.sheets[0].list[i].NameEn,
                NoEventMessageEn = stageData.sheets[0].list[i].NoEventMessageEn
            });
        }
        Debug.Log("ステージの名前_" + listStageData[0].Name);
    }
    public StageData GetData(int id)
    {
        // Linear search in sheet order; with duplicate ids the first row wins, and an unknown id
        // gives null.
        foreach (StageData data in listStageData)
        {
            if (data.Id == id)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Unknown ids give an empty string rather than null.
    /// </summary>
    public string GetStageName(int id)
    {
        StageData data = GetData(id);
        if (data != null)
        {
            return data.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Limits are tested in order and the first one not below meterCount decides; with Boss1Length
    /// 100 and Boss2Length 200, a count of 100 gives 1, 150 gives 2, and anything above Boss4Length
    /// gives 5, as Boss5Length is not read.
    /// </summary>
    public int GetMeterPhase(int stageNumber, int meterCount)
    {
        StageData stageData = GetData(stageNumber);
        if (meterCount <= stageData.Boss1Length)
        {
            return 1;
        }
        else if (meterCount <= stageData.Boss2Length)
        {
            return 2;
        }
        else if (meterCount <= stageData.Boss3Length)
        {
            return 3;
        }
        else if (meterCount <= stageData.Boss4Length)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }
}
