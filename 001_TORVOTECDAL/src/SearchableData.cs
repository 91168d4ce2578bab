/*
 * Copies the identifying fields of any BaseData into a new object and tags it with a type name for
 * search.
 */
namespace TORVOTEC.DAL
{
    public class SearchableData : BaseData
    {
        public string TypeName { get; set; } = string.Empty;
        public SearchableData(BaseData baseData, string typeName)
        {
            Id = baseData.Id;
            Name = baseData.Name;
            UniqueName = baseData.UniqueName;
            CloudLogo = baseData.CloudLogo;
            TypeName = typeName;
        }
    }
}
