/*
 * Loads the skill table asset from Resources once in Awake, then sorts its first sheet by Number
 * in descending order so that lookups scan it in that order. GetSkillData finds an entry by effect
 * type and number. The static helpers return either the Japanese or the English text of an entry,
 * depending on the language StringData reports.
 */
using UnityEngine;

/// <summary>
/// スキルデータ
/// </summary>
public class SkillLoad : MonoBehaviour
{

    const string data_file = "Data/SkillData";
    private Entity_SkillData skillData = null;


    /// <summary>
	/// エクセルデータの取得
	/// </summary>
    private void GetExcelData()
    {
        skillData = Resources.Load(data_file) as Entity_SkillData;
        if(skillData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }

        // The comparer puts higher numbers first, so entries numbered 1, 3, 2 end up ordered 3, 2,
        // 1.
        skillData.sheets[0].list.Sort((a, b) => b.Number - a.Number);

    }

    // Use this for initialization
    void Awake()
    {
        GetExcelData();
    }

    /// <summary>
    /// 始まり
    ///</summary>
	void Start()
    {
        
    }

    /// <summary>
    /// 更新
    /// </summary>
	void Update()
    {

    }

    /// <summary>
    /// スキルデータの取得
    /// </summary>
    public Entity_SkillData.Param GetSkillData(CardStatus.Effect type, int num)
    {
        // A linear scan that returns the first entry matching both the effect type and the number,
        // or null when no entry matches.
        foreach (Entity_SkillData.Param param in skillData.sheets[0].list)
        {    
            if (param.EffectType == (int)type &&
                param.Number == num)
            {
                return param;
            }
        }

        return null;
    }
    // 名前
    static public string GetName(Entity_SkillData.Param skillData)
    {
        // IsLangJp reports true when no StringData instance can be found, so these helpers fall
        // back to the Japanese fields.
        return StringData.IsLangJp() ? skillData.Name : skillData.NameEn;
    }

    // 説明
    static public string GetDescription(Entity_SkillData.Param skillData)
    {
        return StringData.IsLangJp() ? skillData.Description : skillData.DescriptionEn;
    }

    // メッセージ取得
    static public string GetMessage(Entity_SkillData.Param skillData)
    {
        return StringData.IsLangJp() ? skillData.Message : skillData.MessageEn;
    }
}
