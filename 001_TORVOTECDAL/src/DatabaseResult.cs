/*
 * Pairs one fetched item with a flag that BaseBackEnd sets to false on failure.
 */
namespace TORVOTEC.DAL;

public struct DatabaseResult<TItem>(TItem item, bool success)
{
    public TItem Item { get; set; } = item;

    public bool Successfull { get; set; } = success;
}
