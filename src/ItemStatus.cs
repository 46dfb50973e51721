/*
 * Loads the item table from a Resources asset at Awake and copies every row of the first sheet
 * into the public listItem, in sheet order. The Japanese name and comment columns fill the Jp
 * fields, and the En columns fill the English ones. GetItemData searches that list by id, so
 * lookups only succeed once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemStatus : MonoBehaviour
 {
    private Entity_ItemData itemData;

    public List<ItemData> listItem = new List<ItemData> ();

    // 読み込むExcelファイルの指定
    private string data_file = "Data/ItemData";
	// Use this for initialization

	void Awake () {
        GetExcelData ();
		// シートの行数分ループ
		for (int i = 0; i < itemData.sheets [0].list.Count; i++) {
			// アイテム情報
			listItem.Add (new ItemData {
				ItemID  	= itemData.sheets [0].list [i].ItemID,
                ItemNameJp     = itemData.sheets [0].list [i].ItemName,
                ItemImage  		= itemData.sheets [0].list [i].ItemImage,
                ItemType        = itemData.sheets [0].list [i].ItemType,
                ItemRare     = itemData.sheets [0].list [i].ItemRare,
                ItemTarget     = itemData.sheets [0].list [i].ItemTarget,
				ItemAtt 		= itemData.sheets [0].list [i].ItemAtt,
                EffectVolume        = itemData.sheets[0].list[i].EffectVolume,
				ItemPrice    = itemData.sheets [0].list [i].ItemPrice,
                ItemComment1Jp     = itemData.sheets [0].list [i].ItemComment1,
                ItemComment2Jp     = itemData.sheets [0].list [i].ItemComment2,
                ItemNameEn     = itemData.sheets [0].list [i].ItemNameEn,
                ItemComment1En     = itemData.sheets [0].list [i].ItemComment1En,
                ItemComment2En     = itemData.sheets [0].list [i].ItemComment2En
			});

		}
        Debug.Log("アイテムの名前_" + listItem[0].ItemName);
        
	}
	
	// Update is called once per frame
	void Update () {}

    /// <summary>
    /// Linear search that returns the first entry whose ItemID equals itemId, or null when none
    /// match. ItemWindowController.UpdateItemDescription treats that null as no item and shows its
    /// placeholder labels.
    /// </summary>
    public ItemData GetItemData (int itemId) {
        
        foreach (var itemData in listItem)
        {
            if (itemData.ItemID == itemId)
                return itemData;
        }
        return null;
    }

    // ExcelData取得
    private void GetExcelData () {
        this.itemData = Resources.Load (data_file) as Entity_ItemData;

		// Excelファイル読み込みエラー
		if (itemData == null)
		{
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}

}
