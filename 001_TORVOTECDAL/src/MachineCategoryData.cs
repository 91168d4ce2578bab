/*
 * A library machine category entry with nothing beyond BaseData's members.
 */
namespace TORVOTEC.DAL;

public class MachineCategoryData : BaseData
{

}
