/*
 * Talks to the Ralbevel client API: it fetches the asset list, and sends one or several equipment
 * records as JSON with PUT, returning each response body as text. A status that is not successful
 * throws HttpRequestException through EnsureSuccessStatusCode, unlike the admin tool classes,
 * which return empty values instead.
 */
using System.Net.Http;
using System.Text;

namespace TORVOTEC.DAL;

public class ApiRalbevelClient
{
    protected readonly HttpClient _httpClient;

    public ApiRalbevelClient(HttpClient httpClient)
    {
        _httpClient = httpClient;
        // Setting BaseAddress requires a client that has not yet sent a request; the relative
        // paths below resolve against it.
        _httpClient.BaseAddress = new Uri(StaticValues.RalbevelClientApiUrl);
    }

    internal async Task<string> GetAssetList()
    {
        var request = "/library/assets";

        using var response = await _httpClient.GetAsync(request);
        response.EnsureSuccessStatusCode();

        var stream = await response.Content.ReadAsStreamAsync();

        using var streamReader = new StreamReader(stream);

        return await streamReader.ReadToEndAsync();
    }

    internal async Task<string> PutEquipmentData(string json)
    {
        var request = "/library/put/single";

        // The caller supplies JSON that is already serialized; it is sent unchanged as UTF-8 with
        // a JSON content type.
        var content = new StringContent(json, Encoding.UTF8, "application/json");

        using var response = await _httpClient.PutAsync(request, content);
        response.EnsureSuccessStatusCode();

        var stream = await response.Content.ReadAsStreamAsync();

        using var streamReader = new StreamReader(stream);

        return await streamReader.ReadToEndAsync();
    }

    internal async Task<string> PutEquipmentDatas(string json)
    {
        var request = "/library/put/multiple";

        var content = new StringContent(json, Encoding.UTF8, "application/json");

        using var response = await _httpClient.PutAsync(request, content);
        response.EnsureSuccessStatusCode();

        var stream = await response.Content.ReadAsStreamAsync();

        using var streamReader = new StreamReader(stream);

        return await streamReader.ReadToEndAsync();
    }
}
