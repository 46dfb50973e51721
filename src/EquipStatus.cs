/*
 * Loads the equipment table asset from Resources in Awake and copies each row of its first sheet
 * into listEquip, keeping the Japanese and English names and comments alongside stats, cards and
 * price. Other code then looks items up by ID through GetItemData or reads listEquip directly.
 */
using UnityEngine;
using System.Collections.Generic;

// 情報をExcelから追加
public class EquipStatus : MonoBehaviour {
    private Entity_EquipData equipData; // データ編集用
    /// <summary>
    /// Filled once in Awake, in sheet order.
    /// </summary>
    public List<EquipData>listEquip =new List<EquipData>(); // 作成したリストを格納

    // データ読み込み先のパス
    private string data_file = "Data/EquipData";

    // ダミーデータ
    private EquipData dummyEquipData= new EquipData();

    // ExcelDataクラスからデータを取得
    void GetExcelData()
    {
        // The "as" cast gives null both when nothing exists at Data/EquipData and when the asset
        // is not an Entity_EquipData; that case is only logged here.
        equipData = Resources.Load(data_file) as Entity_EquipData;
        if (equipData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }
    }

    void Awake() {
        GetExcelData();
        // シートのデータ数分回す
        for (int i = 0; i < equipData.sheets[0].list.Count; ++i)
        {
            // listEquipにシートの情報を余計な物を除いて移す
            listEquip.Add(new EquipData {
                EquipID = equipData.sheets[0].list[i].EquipID,
                EquipImage = equipData.sheets[0].list[i].EquipImage,
                EquipNameJp = equipData.sheets[0].list[i].EquipName,
                EquipRare = equipData.sheets[0].list[i].EquipRare,
                EquipType = equipData.sheets[0].list[i].EquipType,
                EquipAtt = equipData.sheets[0].list[i].EquipAtt,
                EquipCard1 = equipData.sheets[0].list[i].EquipCard1,
                EquipCard2 = equipData.sheets[0].list[i].EquipCard2,
                EquipCard3 = equipData.sheets[0].list[i].EquipCard3,
                EquipCard4 = equipData.sheets[0].list[i].EquipCard4,
                EquipAtk = equipData.sheets[0].list[i].EquipAtk,
                EquipDef = equipData.sheets[0].list[i].EquipDef,
                EquipMag = equipData.sheets[0].list[i].EquipMag,
                EquipAgi = equipData.sheets[0].list[i].EquipAgi,
                SpecialFunc = equipData.sheets[0].list[i].SpecialFunc,
                EquipPrice = equipData.sheets[0].list[i].EquipPrice,
                EquipKill = equipData.sheets[0].list[i].EquipKill,
                EquipDebuff = equipData.sheets[0].list[i].EquipDebuff,
                EquipStun = equipData.sheets[0].list[i].EquipStun,
                EquipComment1Jp = equipData.sheets[0].list[i].EquipComment1,
                EquipComment2Jp = equipData.sheets[0].list[i].EquipComment2,
                //-----EN-----
                EquipNameEn = equipData.sheets[0].list[i].EquipNameEn,
                EquipComment1En = equipData.sheets[0].list[i].EquipComment1En,
                EquipComment2En = equipData.sheets[0].list[i].EquipComment2En,
                                });

        }
        // Logs the first row's name as a check that loading worked.
        Debug.Log("アイテムの名前_"+this.listEquip[0].EquipName);
    }


    // Update is called once per frame
    void Update () {
        }

    /// <summary>
    /// Linear search returning the first entry whose EquipID matches, or null when none does; with
    /// duplicate IDs the earlier row wins.
    /// </summary>
    public EquipData GetItemData(int itemId)
    {
        foreach (EquipData equipData in listEquip)
        {
            if (equipData.EquipID == itemId)
            {
                return equipData;
            }
        }
        return null;
    }

}
