/*
 * Binds BaseCache to MachinePakData with the Global library source and the global equipments
 * endpoint.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("CCB0BAC5-E8E6-47D8-8DDB-1D10E6C6494D")]
public sealed class ApiEquipmentsGlobal(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiEquipmentsGlobal> logger) : BaseCache<MachinePakData>(httpClient, jsRuntime, logger, LibrarySource.Global, "/api/library/getEquipmentsForGlobal")
{
    /// <summary>
    /// Exposes the inherited GetItemsInternal to the rest of the assembly and returns its result
    /// unchanged.
    /// </summary>
    internal async Task<DatabaseResults<MachinePakData>> GetItems()
    {
        return await GetItemsInternal();
    }
}
