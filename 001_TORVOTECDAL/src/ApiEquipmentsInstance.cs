/*
 * Binds BaseCache to MachinePakData with the Instance library source and the instance equipments
 * endpoint.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("9469DAA8-4DF1-4B66-A2F3-961FC74EF4B5")]
public sealed class ApiEquipmentsInstance(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiEquipmentsInstance> logger) : BaseCache<MachinePakData>(httpClient, jsRuntime, logger, LibrarySource.Instance, "/api/library/getEquipmentsForInstance")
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
