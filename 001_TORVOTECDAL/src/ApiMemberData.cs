/*
 * Reads the signed-in member's data through BaseCache with the Instance source, and makes the
 * inherited authentication check callable inside the assembly.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("F2221B65-180A-4DBD-87DD-B9EE90E2C6AA")]
public sealed class ApiMemberData(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiMemberData> logger) : BaseCache<MemberData>(httpClient, jsRuntime, logger, LibrarySource.Instance, "/api/library/getMemberData")
{
    internal async Task<MemberData> GetMember()
    {
        var memberData = await GetItemInternal();

        return memberData.Item;
    }
    
    /// <summary>
    /// The new modifier hides the inherited IsAuthenticated with an internal method of the same
    /// name that only awaits it.
    /// </summary>
    internal async new Task<bool> IsAuthenticated()
    {
        return await base.IsAuthenticated();
    }
}
