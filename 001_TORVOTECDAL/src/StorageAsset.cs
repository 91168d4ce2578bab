/*
 * A cloud-stored file; BaseData.BackgroundStyle appends Hash to Url as the h query value.
 */
namespace TORVOTEC.DAL;

public class StorageAsset
{
    public string Hash { get; set; } = string.Empty;

    public DateTime Date { get; set; }

    public string Url { get; set; } = string.Empty;

    public long Size { get; set; }
}
