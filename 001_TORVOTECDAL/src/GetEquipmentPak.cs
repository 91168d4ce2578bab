/*
 * Request body for ApiEquipmentData, defaulting to an empty Guid and an empty hash.
 */
namespace TORVOTEC.DAL;

public class GetEquipmentPak
{
    public Guid MachinePakId { get; set; } = Guid.Empty;

    public string MachinePakHash { get; set; } = string.Empty;
}
