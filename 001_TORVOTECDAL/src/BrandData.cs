/*
 * A library brand entry that adds nothing to BaseData's name, id and logo.
 */
namespace TORVOTEC.DAL;

public class BrandData : BaseData
{

}
