/*
 * Supplies BaseDictionary with IndustryData, the Global library source and the industries
 * endpoint, and adds no members of its own.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("CB3DE29B-1092-414C-8B90-3ECA47B00107")]
public sealed class ApiIndustries(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiIndustries> logger) : BaseDictionary<IndustryData>(httpClient, jsRuntime, logger, LibrarySource.Global, "/api/library/getIndustries") { }
