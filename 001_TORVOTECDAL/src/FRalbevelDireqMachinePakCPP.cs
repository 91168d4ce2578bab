/*
 * Holds a pak id and hash under fixed camelCase JSON names, so these names stay the same whatever
 * naming policy the options use.
 */
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL;

public class FRalbevelDireqMachinePakCPP
{
    [JsonPropertyName("machinePakId")]
    [JsonConverter(typeof(GuidConverter))]
    public Guid MachinePakId { get; set; }

    [JsonPropertyName("machinePakHash")]
    public string MachinePakHash { get; set; }
}
