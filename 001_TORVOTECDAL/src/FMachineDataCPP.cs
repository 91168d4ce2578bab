/*
 * Machine record with its spec groups. Uuid and AssetId are written as hex without hyphens, and
 * LastRevisionDate as UTC text, through the FGuid and FDateTime converters.
 */
namespace TORVOTEC.DAL;

public class FMachineDataCPP
{
    public string Name { get; set; }

    public int Id { get; set; }

    public FGuid Uuid { get; set; }

    public FGuid AssetId { get; set; }

    public int Revision { get; set; }

    public FDateTime LastRevisionDate { get; set; }

    public string MachineName { get; set; }

    public string Description { get; set; }

    public string Category { get; set; }

    public string SubCategory { get; set; }

    public string Type { get; set; }

    public bool IsBuiltIn { get; set; }

    public bool IsShownInLibrary { get; set; }

    public bool IsShownInBoM { get; set; }

    public bool AreHintsEnabled { get; set; }

    public bool IsCollisionEnabled { get; set; }

    public bool IsZPosFixRequiredAfterSnap { get; set; }

    public string MirroringAxes { get; set; }

    public int[] VariantIds { get; set; }

    public int MasterVariantId { get; set; }

    /// <summary>
    /// Only SpecGroups starts out non-null. The strings, FGuid and FDateTime values, and VariantIds
    /// stay null unless they are set.
    /// </summary>
    public FMachineSpecGroupDataCPP[] SpecGroups { get; set; } = Array.Empty<FMachineSpecGroupDataCPP>();

    public bool MachineSpecEnabled { get; set; }

    public double ElevationOffset { get; set; }
}
