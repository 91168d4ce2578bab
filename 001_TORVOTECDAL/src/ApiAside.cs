/*
 * Fetches a list of AsideInfo entries as JSON from a fixed absolute address with a query value
 * appended. It returns an empty sequence when the status is not successful or the body is JSON
 * null, and deserialization errors reach the caller.
 */
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace TORVOTEC.DAL;

[Guid("98DF4E2B-5E4B-4BAD-8F38-B607529989D1")]
public sealed class ApiAside
{
    private readonly HttpClient _httpClient;

    public ApiAside(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<IEnumerable<AsideInfo>> GetAsideInfos()
    {
        const string buildNumber = "0x8DC6842302FA5C5";

        // The address is absolute, so any BaseAddress set on the injected client plays no part
        // here.
        var request = "https://theme.example/aside/aside.json?e=" + buildNumber;

        using var response = await _httpClient.GetAsync(request);

        if (response.IsSuccessStatusCode)
        {
            await using var stream = await response.Content.ReadAsStreamAsync();

            var result = await JsonSerializer.DeserializeAsync<IEnumerable<AsideInfo>>(stream);

            return result ?? Array.Empty<AsideInfo>();
        }

        return Array.Empty<AsideInfo>();
    }
}
