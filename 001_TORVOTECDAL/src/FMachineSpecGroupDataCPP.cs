/*
 * A group of spec entries with its own priority, and visibility flags for itself and its children.
 * Entries starts as an empty array, not null.
 */
namespace TORVOTEC.DAL;

public class FMachineSpecGroupDataCPP
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public int Priority { get; set; }

    public bool IsSelfVisible { get; set; }

    public bool AreChildrenVisible { get; set; }

    public string ComparisonKey { get; set; }

    public FMachineSpecEntryDataCPP[] Entries { get; set; } = Array.Empty<FMachineSpecEntryDataCPP>();
}
