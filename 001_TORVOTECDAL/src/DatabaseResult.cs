namespace TORVOTEC.DAL;

/// <summary>
/// Single-item backend reply paired with a success flag.
/// </summary>
public struct DatabaseResult<TItem>(TItem items, bool success)
{
    public TItem Item { get; set; } = items;

    public bool Successfull { get; set; } = success;
}
