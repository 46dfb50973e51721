/// <summary>
/// Data/StringData の表
/// </summary>
public class Entity_StringData : EntityTable<Entity_StringData.Param>
{
    /// <summary>
    /// Data/StringData の1行（行番号は Str の値）
    /// </summary>
    [System.SerializableAttribute]
    public class Param
    {
        public string Jp;
        public string En;
    }
}
