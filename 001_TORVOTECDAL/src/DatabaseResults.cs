/*
 * Holds items plus a count kept separately; BaseBackEnd's failure value is empty with a count of
 * 0.
 */
namespace TORVOTEC.DAL;

public struct DatabaseResults<TItem>(IEnumerable<TItem> items, int totalItemCount)
{
    public IEnumerable<TItem> Items { get; set; } = items;

    public int TotalItemCount { get; set; } = totalItemCount;
}
