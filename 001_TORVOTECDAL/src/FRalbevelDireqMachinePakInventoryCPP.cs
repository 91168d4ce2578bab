/*
 * Wraps pak entries under the JSON name machineDataArray; the array starts empty, not null.
 */
using System.Text.Json.Serialization;

namespace TORVOTEC.DAL;

public class FRalbevelDireqMachinePakInventoryCPP
{
    [JsonPropertyName("machineDataArray")]
    public FRalbevelDireqMachinePakCPP[] MachineDataArray { get; set; } = Array.Empty<FRalbevelDireqMachinePakCPP>();
}
