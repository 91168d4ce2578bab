/*
 * A named collection of machine records; TotalMachines is held apart from the array's length.
 */
namespace TORVOTEC.DAL;

public class FRalbevelDireqSyncCPP
{
    public string CollectionName { get; set; }

    public int TotalMachines { get; set; }

    public FMachineDataCPP[] MachineDataArray { get; set; } = Array.Empty<FMachineDataCPP>();
}
