/*
 * Posts equipment pak requests, one at a time or as a collection, to the admin tool API and
 * returns the response body as raw text. Each call first runs AppendAuth with the Instance source,
 * which sets a bearer token from the browser's stored OIDC login. If there is no login, or the
 * status is not successful, the result is an empty string. Network and serialization errors are
 * not caught and reach the caller.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

public class ApiEquipmentData(HttpClient httpClient, IJSRuntime jsRuntime, ILogger<ApiEquipmentData> logger)
    : BaseAuthorize(httpClient, jsRuntime, logger, LibrarySource.Instance)
{
    internal async Task<string> GetEquipmentData(GetEquipmentPak request)
    {
        var url = "/api/library/getEquipmentData";

        var appendAuth = await AppendAuth();

        if (appendAuth)
        {
            // Serializing with the runtime type and DefaultJsonSerializerOptions leaves out any
            // property named CancellationToken; a null request throws at GetType.
            var json = JsonContent.Create(request, request.GetType(), null, DefaultJsonSerializerOptions);

            using var response = await _httpClient.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                var stream = await response.Content.ReadAsStreamAsync();

                using var streamReader = new StreamReader(stream);

                return await streamReader.ReadToEndAsync();
            }
        }

        return string.Empty;
    }

    internal async Task<string> GetEquipmentDatas(IEnumerable<GetEquipmentPak> request)
    {
        var url = "/api/library/getEquipmentDatas";

        var appendAuth = await AppendAuth();

        if (appendAuth)
        {
            // For a collection the runtime type is used, so the body is a JSON array of the paks.
            var json = JsonContent.Create(request, request.GetType(), null, DefaultJsonSerializerOptions);

            using var response = await _httpClient.PostAsync(url, json);

            if (response.IsSuccessStatusCode)
            {
                var stream = await response.Content.ReadAsStreamAsync();

                using var streamReader = new StreamReader(stream);

                return await streamReader.ReadToEndAsync();
            }
        }

        return string.Empty;
    }
}
