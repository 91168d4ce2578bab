/*
 * Shared shape for named library entries that have an id and a cloud-stored logo, plus a CSS
 * background rule built from that logo.
 */
using System.Web;

namespace TORVOTEC.DAL;

public abstract class BaseData
{
    public string Name { get; set; } = string.Empty;

    public string UniqueName { get; set; } = string.Empty;

    public int Id { get; set; }

    public StorageAsset CloudLogo { get; set; } = new StorageAsset();

    public string BackgroundStyle
    {
        get
        {
            // A null CloudLogo or a blank Url gives an empty string; Url /a.png with Hash h1
            // yields background-image: url(/a.png?h=h1);.
            if (!string.IsNullOrWhiteSpace(CloudLogo?.Url))
            {
                var encodedUrl = HttpUtility.UrlPathEncode(CloudLogo.Url + "?h=" + CloudLogo.Hash);

                return "background-image: url(" + encodedUrl + ");";
            }

            return string.Empty;
        }
    }
}
