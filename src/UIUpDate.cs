/*
 * Writes the enemy's remaining turns and its HP ratio into a Text and an Image assigned in the
 * inspector, and GetInstance returns the instance set by the most recent Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵の残りターンとHPゲージの表示
/// </summary>
public class UIUpDate : MonoBehaviour
{
    private static UIUpDate instance = null;

    // 敵の攻撃までの残りターン
    [SerializeField]
    private Text textEnemyTurn;

    // 敵のHPゲージ
    [SerializeField]
    private Image imageEnemyLife;

    public static UIUpDate GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 残りターンを表示
    /// </summary>
    public void EnemyTurn(int turnsLeft)
    {
        textEnemyTurn.text = turnsLeft.ToString();
    }

    /// <summary>
    /// HPゲージを表示（0～1）
    /// </summary>
    public void EnemyLife(float ratio)
    {
        // The Image clamps fillAmount to the range 0 to 1.
        imageEnemyLife.fillAmount = ratio;
    }
}
