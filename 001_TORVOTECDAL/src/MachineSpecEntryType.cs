/*
 * An id and a name that describe the kind of a spec entry.
 */
namespace TORVOTEC.DAL;

public class MachineSpecEntryType
{
    public int Id { get; set; }

    public string Name { get; set; }
}
