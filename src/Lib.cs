using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers shared by the scenes: colour tags, comma-separated int lists, random chance, and
/// sprite loading.
/// </summary>
public class Lib {

    /// <summary>
    ///  イメージカラーで使用するカラーコードを
    ///  UnityのTextメッシュProで使用する表記に変換
    /// </summary>
    /// <returns>The color string.</returns>
    /// <param name="color">Color.</param>
    public static string GetColorString(Color color) {
        // Each channel in 0..1 is scaled to 0..255 and truncated, e.g. (1, 0.5, 0, 1) gives
        // "#FF7F00FF" in RGBA order.
        byte[] colorCodeArray = new byte[4];
        colorCodeArray[0] = (byte)(255 * color.r);
        colorCodeArray[1] = (byte)(255 * color.g);
        colorCodeArray[2] = (byte)(255 * color.b);
        colorCodeArray[3] = (byte)(255 * color.a);
        return string.Format("#{0}", System.BitConverter.ToString(colorCodeArray).Replace("-", string.Empty));
    }

    /// <summary>
    /// 文字にタグを付けて返す
    /// </summary>
    /// <returns>The string with color tag.</returns>
    /// <param name="data">Data.</param>
    /// <param name="color">Color.</param>
    public static string GetStringWithColorTag(string data, Color color) {
        return string.Format("<color={0}>{1}</color>", GetColorString(color), data);
    }

    /// <summary>
    /// リストをカンマ区切りに変換
    /// </summary>
    /// <returns>The string by int list.</returns>
    /// <param name="list">List.</param>
    public static string GetStringByIntList(List<int> list) {
        string s = string.Empty;
        // An empty list gives an empty string; {3, 10} gives "3,10".
        foreach (int i in list) {
            if (s.Length > 0) {
                s = s + ",";
            }
            s = s + i.ToString();
        }
        return s;
    }

    /// <summary>
    /// リストをカンマ区切りに変換
    /// リストのサイズは参照用
    /// </summary>
    /// <returns>The string by int list.</returns>
    /// <param name="list">List.</param>
    public static string GetStringByIntList(int[] list) {
        string s = string.Empty;
        foreach (int i in list) {
            if (s.Length > 0) {
                s = s + ",";
            }
            s = s + i.ToString();
        }
        return s;
    }

    /// <summary>
    /// カンマ区切りの文字を数値リストに変換
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="data">Data.</param>
    public static void SetIntListByString(List<int> list, string data) {
        list.Clear();
        // Empty pieces are skipped, so "1,,2" gives {1, 2}; anything else that is not a number
        // makes int.Parse throw.
        string[] ss = data.Split(',');
        foreach (string s in ss) {
            if (s.Length > 0) {
                list.Add(int.Parse(s));
            }
        }
    }

    /// <summary>
    /// カンマ区切りの文字を数値リストに変換
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="data">Data.</param>
    public static void SetIntListByString(int[] list, string data) {
        // The array length is fixed: missing or empty pieces become 0 and extra pieces are
        // ignored, so "5,6" into a 3-element array gives {5, 6, 0}.
        string[] ss = data.Split(',');
        for (int i = 0; i < list.Length; ++i ){
            if (i < ss.Length && ss[i].Length > 0) {
                list[i] = int.Parse(ss[i]);
            } else {
                list[i] = 0;
            }
        }
    }

    /// <summary>
    /// 指定した確率で true を返す。
    /// </summary>
    /// <param name="percent">確率。0～100%</param>
    public static bool IsPercent100(int percent) {
        // Random.Range with ints excludes 100, so 0 always gives false and 100 or more always
        // gives true.
        return (Random.Range(0, 100) < percent);
    }

    /// <summary>
    /// bool フラグを int 0 or 1 にして返す。
    /// </summary>
    /// <returns>0 or 1.</returns>
    /// <param name="flag">フラグ.</param>
    public static int GetIntValueByBool(bool flag) {
        return (flag) ? (1) : (0);
    }

    /// <summary>
    /// int を bool フラグに変換する。
    /// </summary>
    /// <returns><c>true</c> if is flag by int the specified value; otherwise, <c>false</c>.</returns>
    /// <param name="value">Value.</param>
    public static bool IsFlagByInt(int value) {
        // Any nonzero value, including negatives, counts as true.
        return (value == 0) ? (false) : (true);
    }

    /// <summary>
    /// Resources.Load したイメージから Sprite を作って返す。<br />
    /// 作られる Sprite は 100 px / unit の扱いになる。
    /// </summary>
    /// <returns>作られた Sprite。ロードできなかったら null。</returns>
    /// <param name="path">パス名。<br />Resources からのパスで，拡張子は無し</param>
    public static Sprite LoadSprite(string path) {
        Texture2D tex = Resources.Load(path) as Texture2D;
        if (tex != null) {
            // A zero pivot puts the sprite's origin at its bottom-left corner.
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        }
        Debug.LogError("LoadSprite: no image = " + path);
        return null;
    }

    /// <summary>
    /// Image コンポーネントの Sprite を差し替える。
    /// </summary>
    /// <param name="image">差し替える対象となる Image コンポーネント。</param>
    /// <param name="path">Resources 以下のパス、拡張子なしで [例]："BossMonster/boss_head"</param>
    public static void ReplaceImageSprite(UnityEngine.UI.Image image, string path) {
        Sprite sprite = LoadSprite(path);
        if (sprite != null) {
            image.sprite = sprite;
        }
        else {
            Debug.LogError("ReplaceImageSprite: no image = " + path);
        }
    }
    
    /// <summary>
    /// Text の大きさを指定した数に切り替える</br>
    /// </summary>
    public static void ChangeFontSizeForEnglish(Text text, int size, float lineSpacing = -1f) {
        // Only runs in English; a negative lineSpacing (the default) leaves the line spacing as it
        // is.
        if (StringData.IsLangJp() == false
            && text != null) {
            text.fontSize = size;
            if (lineSpacing >= 0) {
                text.lineSpacing = lineSpacing;
            }
        }
    }
}
