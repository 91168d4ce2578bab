/*
 * Supplies BaseDictionary with MachineCategoryData, the Global library source and the global
 * categories endpoint; ApiCategoriesInstance pairs the same item type with the Instance source.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("39CADB11-B956-4935-973A-F8AA9FEC904E")]
public sealed class ApiCategoriesGlobal(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiCategoriesGlobal> logger) : BaseDictionary<MachineCategoryData>(httpClient, jsRuntime, logger, LibrarySource.Global, "/api/library/getCategoriesForGlobal") { }
