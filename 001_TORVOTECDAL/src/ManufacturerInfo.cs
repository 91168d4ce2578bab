/*
 * Details of one manufacturer returned by ApiManufacturers.GetManufacturerInfo, with SocialMedias
 * defaulting to an empty array.
 */
namespace TORVOTEC.DAL;

public class ManufacturerInfo
{
    public string WebSite { get; set; } = string.Empty;

    public string Address { get; set; } = string.Empty;

    public string Phone { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public SocialMedia[] SocialMedias { get; set; } = Array.Empty<SocialMedia>();
}
