/*
 * A library industry entry that adds a text industry category to BaseData.
 */
namespace TORVOTEC.DAL;

public class IndustryData : BaseData
{
    public string IndustryCategory { get; set; } = string.Empty;
}
