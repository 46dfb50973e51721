/*
 * A plain holder for one stage's parameters. Its Name and NoEventMessage properties pick the
 * Japanese or English field through StringData.IsLangJp.
 */
using UnityEngine;

public class StageData
{
    /// <summary>
    /// エクセルで管理しているステージのパラメータ
    /// </summary>
    public int Id;
    public int Length;
    public int Boss1Length;
    public int Boss2Length;
    public int Boss3Length;
    public int Boss4Length;
    public int Boss5Length;
    public int ShopItemRareLv;
    public string NameJp;
    public string NoEventMessageJp;
    public string NameEn;
    public string NoEventMessageEn;


    /// <summary>
    /// 名前を日本語・英語の自動判別して取得
    /// </summary>
    public string Name
    {
        // When no StringData instance exists, IsLangJp returns true, so the Japanese name is used.
        get { return StringData.IsLangJp() ? NameJp : NameEn; }
    }

    /// <summary>
    /// NoEventメッセージを日本語・英語の自動判別して取得
    /// </summary>
    public string NoEventMessage
    {
        get { return StringData.IsLangJp() ? NoEventMessageJp : NoEventMessageEn; }
    }

}
