using UnityEngine;
using System.Collections.Generic;

public static class Probability
{
    /// <summary>
    /// パーセントを指定して確率イベントを判定
    /// </summary>
    /// <param name="percent">パーセント 0.0 ~ 100.0</param>
    /// <returns>発動したかどうか</returns>
    public static bool DetectFromPercent(int percent)
    {
        return DetectFromPercent((float)percent);
    }

    /// <summary>
    /// Scales by the number of decimal places so fractional percents work with an integer roll,
    /// e.g. 12.5 gives factor 10, range 0..999 and hit when below 125.
    /// </summary>
    public static bool DetectFromPercent(float percent)
    {
        // 小数点以下の桁数取得
        int keisuuLength;
        // The digit count comes from the float's invariant string form (always a '.' separator),
        // so it depends on float rounding.
        string numStr = percent.ToString(System.Globalization.CultureInfo.InvariantCulture);
        var index = numStr.IndexOf(".");
        if (index > 0)
        {
            keisuuLength = numStr.Split('.')[1].Length;
        }
        else
        {
            keisuuLength = 0;
        }

        // 小数点以下の桁数分の係数計算
        int keisuu = (int)Mathf.Pow(10f, keisuuLength);

        // Random.Rangeの分母部 100 * 係数分
        int randomRange = 100 * keisuu;

        // Random.Rangeの分子部 係数分を反映した判定確率値
        int detectPercent = (int)(keisuu * percent);

        // Random.Range with int bounds excludes the upper bound, so 100 always hits and 0 never
        // does.
        return Random.Range(0, randomRange) < detectPercent;
    }

    /// <summary>
    /// パーセントDictionaryを指定してランダムに要素を取得
    /// </summary>
    /// <typeparam name="T">Dictionaryに使用した型</typeparam>
    /// <param name="targetDict">パーセントで指定したDictionary</param>
    /// <returns>指定したDictionaryからランダムに選択したKey</returns>
    public static T DetermineFromDict<T>(Dictionary<T, int> targetDict)
    {
        // 引数のDictionaryを判定用の型でラップ
        var wrapDict = new Dictionary<T, float>();
        foreach (var pair in targetDict)
        {
            wrapDict.Add(pair.Key, pair.Value);
        }

        return DetermineFromDict(wrapDict);
    }

    /// <summary>
    /// パーセントDictionaryを指定してランダムに要素を取得
    /// </summary>
    /// <typeparam name="T">Dictionaryに使用した型</typeparam>
    /// <param name="targetDict">パーセントで指定したDictionary</param>
    /// <returns>指定したDictionaryからランダムに選択したKey</returns>
    public static T DetermineFromDict<T>(Dictionary<T, float> targetDict)
    {
        float maxValue = 0.0f;
        foreach (var pair in targetDict)
        {
            maxValue += pair.Value;
        }

        // The float roll can return maxValue itself, in which case no subtraction goes below 0 and
        // the fallback picks the first key.
        float hitValue = Random.Range(0f, maxValue);

        foreach (var pair in targetDict)
        {
            hitValue -= pair.Value;
            if (hitValue < 0.0f)
            {
                return pair.Key;
            }
        }

        // どれにも該当しなかった場合は先頭の要素を返す
        return new List<T>(targetDict.Keys)[0];
    }
}
