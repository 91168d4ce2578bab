/*
 * Supplies BaseDictionary with ManufacturerData for the Global source, and adds a lookup of one
 * manufacturer's details by id that returns null whenever the fetch does not succeed.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

[Guid("A17905EF-B744-4C17-8EE6-3E64AC47BBDC")]
public sealed class ApiManufacturers(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger<ApiManufacturers> logger) : BaseDictionary<ManufacturerData>(httpClient, jsRuntime, logger, LibrarySource.Global, "/api/library/getManufacturers")
{
    public async Task<ManufacturerInfo?> GetManufacturerInfo(int manufacturerId)
    {
        if (await AppendAuth())
        {
            try
            {
                // The relative path resolves against the client's BaseAddress; for id 42 it
                // requests /api/library/getManufacturer/42.
                using var response = await _httpClient.GetAsync($"/api/library/getManufacturer/{manufacturerId}");

                if (response.IsSuccessStatusCode)
                {
                    await using var stream = await response.Content.ReadAsStreamAsync();

                    // Default options match property names case-sensitively, so the JSON must use
                    // names such as WebSite and SocialMedias. A JSON null body gives null.
                    return await JsonSerializer.DeserializeAsync<ManufacturerInfo>(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ERROR happened while fetching data from backend. {ex.Message} {ex.InnerException} {ex.StackTrace}.");
            }
        }

        return null;
    }
}
