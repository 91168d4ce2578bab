/*
 * The member's id and email, as returned by ApiMemberData.GetMember.
 */
namespace TORVOTEC.DAL;

public class MemberData
{
    public Guid MemberId { get; set; } = Guid.Empty;

    public string Email { get; set; } = string.Empty;
}
