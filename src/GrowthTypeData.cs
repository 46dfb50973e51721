/// <summary>
/// Holds one growth type's id, five stat values and a name chosen by language from NameJp or
/// NameEn.
/// </summary>
public class GrowthTypeData {

    // ID
    public int Id;

    public int Hp;
    public int Atk;
    public int Def;
    public int Mag;
    public int Agi;

    // 日本語項目
    public string NameJp;

    // 英語項目
    public string NameEn;

    // 日本語 英語での名前
    public string Name
    {
        get
        {
            return StringData.IsLangJp() ? NameJp : NameEn;
        }
    }
}
