/*
 * A library manufacturer entry; ApiManufacturers fetches its details separately as
 * ManufacturerInfo.
 */
namespace TORVOTEC.DAL;

public class ManufacturerData : BaseData
{

}
