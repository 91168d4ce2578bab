/*
 * Holds a single URL string, set through a JSON constructor whose parameter name matches the Url
 * property.
 */
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL
{
    /// <inheritdoc />
    /// <summary>
    /// AsideInfo
    /// </summary>
    public class AsideInfo
    {
        [JsonConstructor]
        public AsideInfo(string url)
        {
            Url = url;
        }

        [JsonInclude]
        public string Url { get; set; }
    }
}
