/*
 * Equipment pak listing entry. It holds the machine, the pak id, hash and size, and the category,
 * brand, manufacturer and industry ids, plus objects for those references.
 */
namespace TORVOTEC.DAL;

public class MachinePakData
{
    public int MachineId { get; set; }

    public string MachineName { get; set; } = string.Empty;

    public Guid MachineAssetId { get; set; } = Guid.Empty;

    public Guid MachinePakId { get; set; } = Guid.Empty;

    public string MachinePakHash { get; set; } = string.Empty;

    public int CategoryPrimary { get; set; }

    public int CategorySecondary { get; set; }

    public long MachinePakSize { get; set; }

    public int BrandId { get; set; }

    public int ManufacturerId { get; set; }

    public bool IsObsolete { get; set; }

    /// <summary>
    /// Industries holds ids and IndustryDatas holds entries; nothing here keeps the two in step.
    /// </summary>
    public IEnumerable<int> Industries { get; set; } = Array.Empty<int>();

    public string SearchWords { get; set; } = string.Empty;

    /// <summary>
    /// The reference objects start as empty instances, so they are not null when the JSON leaves
    /// them out.
    /// </summary>
    public MachineCategoryData PrimaryCategoryData { get; set; } = new MachineCategoryData();

    public MachineCategoryData SecondaryCategoryData { get; set; } = new MachineCategoryData();

    public BrandData BrandData { get; set; } = new BrandData();

    public IEnumerable<IndustryData> IndustryDatas { get; set; } = Array.Empty<IndustryData>();

    public ManufacturerData ManufacturerData { get; set; } = new ManufacturerData();
}
