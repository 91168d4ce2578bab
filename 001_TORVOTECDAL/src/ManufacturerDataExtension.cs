/*
 * Turns a manufacturer's name into a URL-encoded ManufacturerFilter query string, or an empty
 * string when the name is null or empty.
 */
using System.Web;

namespace TORVOTEC.DAL
{
    public static class ManufacturerDataExtension
    {
        public static string GetPath(this ManufacturerData manufacturerData)
        {
            if(!string.IsNullOrEmpty(manufacturerData.Name))
                return "?ManufacturerFilter=" + HttpUtility.UrlEncode(manufacturerData.Name);

            return string.Empty;
        }
    }
}
