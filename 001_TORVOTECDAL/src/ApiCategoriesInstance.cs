/*
 * Supplies BaseDictionary with MachineCategoryData, the Instance library source and the instance
 * categories endpoint, so it differs from ApiCategoriesGlobal only in source and path.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("FFB85D3B-A65F-465C-8461-B2361017F577")]
public sealed class ApiCategoriesInstance(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiCategoriesInstance> logger) : BaseDictionary<MachineCategoryData>(httpClient, jsRuntime, logger, LibrarySource.Instance, "/api/library/getCategoriesForInstance") { }
