/*
 * Generic admin tool client for one fixed endpoint. It authorizes through AppendAuth, sends a GET
 * to the url, and deserializes the body as a single DatabaseResult or as a DatabaseResults set.
 * Failures in the request, the status or the JSON are logged to the console and replaced by a
 * fallback value.
 */
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

/// <summary>
/// T needs a parameterless constructor so that the failure path can build an empty item.
/// </summary>
public class BaseBackEnd<T>(
    HttpClient httpClient,
    IJSRuntime jsRuntime,
    ILogger logger,
    LibrarySource librarySource,
    string url) : BaseAuthorize(httpClient, jsRuntime, logger, librarySource) where T : class, new()
{
    private string Url { get; } = url;

    protected async Task<DatabaseResult<T>> GetResultFromBackend()
    {
        // AppendAuth runs outside the try, so errors while reading the stored login reach the
        // caller instead of becoming the fallback value.
        if (await AppendAuth())
        {
            try
            {
                using var response = await _httpClient.GetAsync(Url);

                if (response.IsSuccessStatusCode)
                {
                    await using var stream = await response.Content.ReadAsStreamAsync();

                    // A body of JSON null cannot become the struct: it throws, and the failure value
                    // below is returned.
                    return await JsonSerializer.DeserializeAsync<DatabaseResult<T>>(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ERROR happened while fetching data from backend [{Url}]. {ex.Message} {ex.InnerException} {ex.StackTrace}.");
            }
        }

        return new DatabaseResult<T>(new T(), false);
    }

    protected async Task<DatabaseResults<T>> GetResultsFromBackend()
    {
        if (await AppendAuth())
        {
            try
            {
                using var response = await _httpClient.GetAsync(Url);

                if (response.IsSuccessStatusCode)
                {
                    await using var stream = await response.Content.ReadAsStreamAsync();

                    // As with the single result, a JSON null body throws and falls back to an
                    // empty sequence with a count of 0.
                    return await JsonSerializer.DeserializeAsync<DatabaseResults<T>>(stream);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ERROR happened while fetching datas from backend [{Url}]. {ex.Message} {ex.InnerException} {ex.StackTrace}.");
            }
        }

        return new DatabaseResults<T>(Enumerable.Empty<T>(), 0);
    }
}
