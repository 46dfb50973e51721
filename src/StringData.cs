/*
 * A singleton that survives scene loads and holds the UI string table and the current language.
 * Awake claims the instance, loads the table while turning literal "\n" sequences into real line
 * breaks, and then restores the saved language, falling back to the system language. The static
 * accessors reach the singleton through GetInstance and log an error when it is absent.
 * SetLanguage persists each change.
 */
using UnityEngine;
using PreviewLabs;

/// <summary>
/// UIの文字列管理クラス
/// </summary>
public class StringData : MonoBehaviour
{

    const string data_file = "Data/StringData";
    const string KEY_LANGUAGE = "StringData.Language";

    public enum Lang
    {
        Japanese,
        English,
    }

    private static StringData instance = null;
    private Entity_StringData data = null;
    private Lang lang = Lang.Japanese;

    public Lang Language
    {
        get { return lang; }
    }

    public static StringData GetInstance()
    {
        if (instance == null)
        {
            // The fallback lookup works only if a GameObject is named exactly "StringData";
            // otherwise callers receive null.
            GameObject obj = GameObject.Find("StringData");
            if (obj != null)
            {
                instance = obj.GetComponent<StringData>();
            }
        }

        return instance;
    }

    /// <summary>
    /// 呼び出され最初期に呼び出されるメソッド：一度だけ
    /// </summary>
    void Awake()
    {
        // A second copy, for example from reloading a scene that contains this object, destroys
        // itself before loading, so the first copy's data and language are kept.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            Debug.Log("StringData is already exist! This object was destroyed.");
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        GetExcelData();

        Load();
    }

    /// <summary>
    /// エクセルデータの取得
    /// </summary>
    private void GetExcelData()
    {
        data = Resources.Load(data_file) as Entity_StringData;
        if (data == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }

        // 改行処理
        foreach (Entity_StringData.Param param in data.sheets[0].list)
        {
            // Turns the two characters backslash and n into a newline, so "A\\nB" is shown on two
            // lines.
            param.Jp = param.Jp.Replace("\\n","\n");
            param.En = param.En.Replace("\\n", "\n");
        }
    }

    /// <summary>
    /// 呼び出される後期に呼び出されるメソッド：一度だけ有効
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// 呼び出される後期に呼び出されるメソッド：毎フレーム有効か判定
    /// </summary>
    void Update()
    {

    }

    // 外部参照用
    public static string Get(Str id)
    {
        StringData data = GetInstance();

        string result = string.Empty;
        if (data != null)
        {
            // The Str value is used directly as a row index, so each Str value's integer must
            // equal its row's position in the sheet.
            result = data.GetStringData((int)id);
        }

        return result;
    }

    // 日本語判定
    public static bool IsLangJp()
    {
        StringData data = GetInstance();
        if(data != null)
        {
            return data.lang == Lang.Japanese;
        }

        Debug.LogError("IsLangJp: No String Data");
        return true;
    }

    // 言語を取得
    public static Lang GetLanguage()
    {
        StringData data = GetInstance();
        if (data != null)
        {
            return data.lang;
        }

        Debug.LogError("GetLanguage: No String Data");
        return Lang.Japanese;
    }

    // 言語を設定
    public static void SetLanguage(Lang lang)
    {
        StringData data = GetInstance();
        if (data != null)
        {
            data.lang = lang;

            // 保存
            data.Save();
        }
        else
        {
            Debug.LogError("SetLanguage: No String Data");
        }
    }

    /// <summary>
    /// データ取得
    /// </summary>
    public string GetStringData(int id)
    {
        int idCnt = data.sheets[0].list.Count;
        // With 10 rows, ids 0 to 9 are valid; an id of 10 or a negative id logs an error and
        // returns an empty string.
        if(id >= 0 && id < idCnt)
        {
            Entity_StringData.Param param = data.sheets[0].list[id];
            string str = string.Empty;
            switch(lang)
            {
                case Lang.Japanese:
                    str = param.Jp;
                    break;
                case Lang.English:
                    str = param.En;
                    break;
                default:
                    break;
            }

            return str;
        }

        Debug.LogError("GetStringData: id is invalidate! " + id);

        return string.Empty;
    }

    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        // The language is stored as its enum integer (Japanese 0, English 1), so reordering Lang
        // would change what saved values mean.
        PreviewLabs.PlayerPrefs.SetInt(KEY_LANGUAGE, (int)lang);
        Debug.Log("Save: Lang = " + lang.ToString());
    }

    /// <summary>
    /// ロード
    /// </summary>
    private void Load()
    {
        // Any system language other than Japanese defaults to English.
        Lang def = Application.systemLanguage == SystemLanguage.Japanese ? Lang.Japanese : Lang.English;
        Debug.LogFormat("systen lang:{0}", def.ToString());

        // The system default is used only when no language has been saved yet; a saved choice
        // always wins.
        lang = (Lang)PreviewLabs.PlayerPrefs.GetInt(KEY_LANGUAGE, (int)def);
        Debug.Log("Load: Lang = " + lang.ToString());
    }
}
