/*
 * Bit flags for where equipment comes from; Both combines Global and Instance.
 */
namespace TORVOTEC.DAL
{
    [Flags]
    public enum LibrarySource
    {
        None = 0b0,
        Global = 0b1,
        Instance = 0b10,
        Both = Global | Instance,
    }
}
