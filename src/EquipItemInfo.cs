/*
 * Wraps one owned EquipData together with a plus value that adds to attack only. Every read-out
 * falls back to 0 or an empty string when the data is null, and after construction the plus value
 * changes only through random rolls.
 */
using UnityEngine;

/// <summary>
/// 所持している武具1個分（武具データ＋強化値）
/// </summary>
public class EquipItemInfo
{
    // 強化値の上限
    private const int MaxPlusAtk = 9;

    private EquipData equipData;
    private int plusAtk;

    public EquipItemInfo(EquipData data, int plusAtk)
    {
        this.equipData = data;
        this.plusAtk = plusAtk;
    }

    public EquipData EquipData { get { return equipData; } }

    public int Id { get { return equipData == null ? 0 : equipData.EquipID; } }

    public int PlusAtk { get { return plusAtk; } }

    /// <summary>
    /// 強化値の表示（"+2"、0なら空）
    /// </summary>
    public string PlusNumber { get { return plusAtk == 0 ? string.Empty : "+" + plusAtk; } }

    /// <summary>
    /// 強化値付きの名前
    /// </summary>
    public string Name { get { return (equipData == null ? string.Empty : equipData.EquipName) + PlusNumber; } }

    public int Atk { get { return (equipData == null ? 0 : equipData.EquipAtk) + plusAtk; } }
    public int Def { get { return equipData == null ? 0 : equipData.EquipDef; } }
    public int Mag { get { return equipData == null ? 0 : equipData.EquipMag; } }

    /// <summary>
    /// 拾った武具の初期強化値（0～2）
    /// </summary>
    public void SetInitPlusAtk()
    {
        // The int Random.Range excludes 3, giving 0, 1 or 2, and this replaces any value set by
        // the constructor.
        plusAtk = Random.Range(0, 3);
    }

    public bool IsCanPowerUp()
    {
        // At 9 this returns false, so callers can check it before PowerUp.
        return equipData != null && plusAtk < MaxPlusAtk;
    }

    /// <summary>
    /// 鍛冶屋での強化（0～2上がる、上限まで）
    /// </summary>
    public void PowerUp()
    {
        // Example: at 8 a roll of 2 gives Min(10, 9) = 9, and a roll of 0 leaves the value
        // unchanged.
        plusAtk = Mathf.Min(plusAtk + Random.Range(0, 3), MaxPlusAtk);
    }
}
