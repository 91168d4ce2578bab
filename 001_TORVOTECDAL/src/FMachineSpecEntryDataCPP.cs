/*
 * One named value in a spec group, with a Priority number and a MachineSpecEntryType object.
 */
namespace TORVOTEC.DAL;

public class FMachineSpecEntryDataCPP
{
    public int Id { get; set; }

    public string Name { get; set; }
    
    public string Value { get; set; }
    
    public int Priority { get; set; }

    public string ComparisonKey { get; set; }

    public bool IsVisible { get; set; }

    public MachineSpecEntryType Type { get; set; }
}
