/*
 * Loads the card table asset from Resources in Awake, keeps the rows whose CardID / 10 is 1 as the
 * deal pool, looks rows up by ID with a linear scan, and hands a random pool row to a CardManager
 * slot with saving turned off.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カードデータ
/// </summary>
public class CardLoad : MonoBehaviour
{
    const string data_file = "Data/CardData";
    private Entity_CardData cardData = null;

    // 配るカードの候補（レベル1）
    private List<Entity_CardData.Param> listDeal = new List<Entity_CardData.Param>();

    /// <summary>
    /// エクセルデータの取得（CardManager.Awakeより前に読む）
    /// </summary>
    void Awake()
    {
        cardData = Resources.Load(data_file) as Entity_CardData;
        if (cardData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }

        // 配るのはレベル1（ID 11～16）だけ。合成とレベルアップで+10ずつ上がる
        foreach (Entity_CardData.Param param in cardData.sheets[0].list)
        {
            // Integer division picks the level-1 band: CardID 10 to 19 gives 1 and joins the pool,
            // while 21 gives 2 and 9 gives 0, so neither does.
            if (param.CardID / 10 == 1)
            {
                listDeal.Add(param);
            }
        }
    }

    /// <summary>
    /// カードデータの取得（無いIDはnull）
    /// </summary>
    public Entity_CardData.Param GetCardData(int id)
    {
        foreach (Entity_CardData.Param param in cardData.sheets[0].list)
        {
            if (param.CardID == id)
            {
                return param;
            }
        }
        return null;
    }

    /// <summary>
    /// ランダムなカードを配る
    /// </summary>
    /// <param name="index">0-4</param>
    public void ShowCard(int index)
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count - 1.
        Entity_CardData.Param param = listDeal[Random.Range(0, listDeal.Count)];
        CardManager.GetInstance().SetCardData(index, param, isSave: false);
    }
}
