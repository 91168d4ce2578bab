/*
 * One social media entry: an icon reference and a link.
 */
namespace TORVOTEC.DAL;

public class SocialMedia
{
    public string Icon { get; set; } = string.Empty;

    public string Link { get; set; } = string.Empty;
}
