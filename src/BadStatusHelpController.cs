/*
 * Shows a help panel for one of six bad statuses. ShowHelp casts its int argument to Type and
 * builds the description from a localized format string filled with current PlayerData values. It
 * then shows only the matching icon and opens the base panel, and HideHelp closes it again. Both
 * play the button sound, so Start must have fetched the SoundManager and PlayerData singletons
 * before either is called. The text is rebuilt on every call, so it reflects the player's values
 * at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// バッドステータスヘルプ制御
/// </summary>
public class BadStatusHelpController : MonoBehaviour
{
    /// <summary>
    /// バッドステータスの種類
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Order matters: ShowHelp casts its int straight to Type, so 0 is Confuse and 5 is Curse.
        /// </summary>
        Confuse,    // 混乱
        Bleed,      // 出血
        Poison,     // 猛毒
        Paralysis,  // 麻痺
        Stone,      // 石化
        Curse       // 呪い
    }

    [SerializeField]
    private GameObject badStatusBasePanel;

    [SerializeField]
    private GameObject badStatusWindow;

    // 説明文テキスト
    [SerializeField]
    private Text textDescription;

    // 「混乱」アイコン
    [SerializeField]
    private GameObject iconConfuse;

    // 「出血」アイコン
    [SerializeField]
    private GameObject iconBleed;

    // 「猛毒」アイコン
    [SerializeField]
    private GameObject iconPoison;

    // 「麻痺」アイコン
    [SerializeField]
    private GameObject iconParalysis;

    // 「石化」アイコン
    [SerializeField]
    private GameObject iconStone;

    // 「呪い」アイコン
    [SerializeField]
    private GameObject iconCurse;

    /// <summary>
    /// Both are set in Start, so ShowHelp and HideHelp require Start to have run first.
    /// </summary>
    SoundManager soundManager;
    PlayerData playerData;

    // Use this for initialization
    void Start()
    {
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 説明文を表示する
    /// </summary>
    public void ShowHelp(int type)
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // An int outside 0 to 5 still casts; both lookups then fall through their switches, giving
        // an empty message and a null icon.
        string msg = GetMessage((Type)type);
        GameObject icon = GetIconObject((Type)type);

        // 該当するアイコンだけを表示する
        foreach (GameObject obj in new GameObject[] { iconConfuse, iconBleed, iconPoison, iconParalysis, iconStone, iconCurse })
        {
            // Comparing each icon with the chosen one also hides any icon left on from an earlier
            // call; with a null icon every icon is hidden.
            obj.SetActive(obj == icon);
        }

        textDescription.text = msg;
        badStatusBasePanel.SetActive(true);
    }

    /// <summary>
    /// 説明文を非表示にする
    /// </summary>
    public void HideHelp()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        badStatusBasePanel.SetActive(false);
    }

    /// <summary>
    /// アイコンゲームオブジェクトを取得する
    /// </summary>
    private GameObject GetIconObject(Type type)
    {
        GameObject ret = null;

        switch (type)
        {
            case Type.Confuse:
                ret = iconConfuse;
                break;
            case Type.Bleed:
                ret = iconBleed;
                break;
            case Type.Poison:
                ret = iconPoison;
                break;
            case Type.Paralysis:
                ret = iconParalysis;
                break;
            case Type.Stone:
                ret = iconStone;
                break;
            case Type.Curse:
                ret = iconCurse;
                break;
        }

        return ret;
    }

    /// <summary>
    /// 説明文を取得する
    /// </summary>
    private string GetMessage(Type type)
    {
        // Starts empty, so an unmatched Type yields an empty description rather than null.
        string ret = string.Empty;

        switch (type)
        {
            case Type.Confuse:
                // Argument order must match each format string's placeholders: here {0} is the
                // current confuse count and {1} the maximum turns.
                ret = string.Format(
                    StringData.Get(Str.BSHC_CONFUSE),
                    (playerData.CountConfuse),
                    (playerData.MaxTurnConfuse));
                break;

            case Type.Bleed:
                // Fractions are scaled to whole percent and truncated, e.g. a BleedDamagePercent
                // of 0.255 becomes 25.
                ret = string.Format(
                    StringData.Get(Str.BSHC_BLEED),
                    (playerData.CountBleed),
                    (int)(playerData.BleedDamagePercent * 100.0f),
                    (playerData.MaxTurnBleed));
                break;

            case Type.Poison:
                ret = string.Format(
                    StringData.Get(Str.BSHC_POISON),
                    (int)(playerData.PoisonDamagePercent * 100.0f));
                break;

            case Type.Paralysis:
                ret = string.Format(
                    StringData.Get(Str.BSHC_PARALYSIS),
                    (int)(playerData.ParalysisPercent * 100.0f));
                break;

            case Type.Stone:
                ret = string.Format(
                    StringData.Get(Str.BSHC_STONE),
                    (playerData.CountStone),
                    (playerData.StoneMinusPercent),
                    (playerData.MaxTurnStone));
                break;

            case Type.Curse:
                ret = string.Format(
                    StringData.Get(Str.BSHC_CURSE),
                    (playerData.CountCurse),
                    (playerData.MaxTurnCurse));
                break;
        }

        return ret;
    }
}
