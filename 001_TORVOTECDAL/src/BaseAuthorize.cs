/*
 * Base class for admin tool API clients. It points the shared HttpClient at the admin tool API
 * and, before each request, sets the Authorization header according to the LibrarySource chosen at
 * construction. Instance sources read, through JS interop, the OIDC login that the WebAssembly
 * authentication script keeps in browser session storage, and send its id token as a bearer token.
 * Global sources send a fixed Mutual credential, and None leaves the header as it is. Because the
 * header is written to DefaultRequestHeaders, it stays on the client for later requests until
 * another AppendAuth call replaces it.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace TORVOTEC.DAL;

public class BaseAuthorize
{
    private readonly IJSRuntime _jsRuntime;

    private readonly LibrarySource _librarySource;

    private readonly ILogger _logger;

    protected readonly HttpClient _httpClient;

    public BaseAuthorize(HttpClient httpClient, IJSRuntime jsRuntime, ILogger logger, LibrarySource librarySource)
    {
        _httpClient = httpClient;
        _jsRuntime = jsRuntime;
        // This overwrites any BaseAddress the injected client already had, so derived classes can
        // use relative paths.
        _httpClient.BaseAddress = new Uri(StaticValues.GetAdminToolApiUrl);
        _librarySource = librarySource;
        _logger = logger;
    }

    protected static JsonSerializerOptions DefaultJsonSerializerOptions
    {
        get
        {
            // Each read builds a new options instance with no naming policy, so JSON names equal
            // the C# property names.
            return new JsonSerializerOptions()
            {
                TypeInfoResolver = new DefaultJsonTypeInfoResolver()
                {
                    // To avoid serializing the cancellation token
                    Modifiers =
                    {
                        static typeInfo =>
                        {
                            if (typeInfo.Kind != JsonTypeInfoKind.Object)
                            {
                                return;
                            }

                            foreach (var property in typeInfo.Properties)
                            {
                                // The check looks only at the name, so a property called
                                // CancellationToken is skipped whatever its type.
                                if (property.Name == nameof(CancellationToken))
                                {
                                    property.ShouldSerialize = static (_, value) => false;
                                }
                            }
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Callers await this before each request and treat false as not authorized. Any LibrarySource
    /// value other than the three handled here throws NotImplementedException.
    /// </summary>
    protected async Task<bool> AppendAuth()
    {
        switch (_librarySource)
        {
            case LibrarySource.None:
                return true;
            case LibrarySource.Global:
                return AppendGuidToken();
            case LibrarySource.Instance:
                return await AppendAuthToken();
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns true only for the Instance source, and only when a stored login exists and the
    /// expiry of its id token is later than the current UTC time. A token that cannot be parsed is
    /// logged and gives false. Errors while reading session storage happen outside the try and
    /// propagate to the caller.
    /// </summary>
    protected async Task<bool> IsAuthenticated()
    {
        if (_librarySource == LibrarySource.Instance)
        {
            var userOidc = await GetUserOidc();

            if (userOidc != null)
            {
                try
                {
                    var token = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(userOidc.id_token);

                    return userOidc != null && token.ValidTo > DateTime.UtcNow;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Unable to process the JWT.");
                }
            }
        }

        return false;
    }

    private async Task<bool> AppendAuthToken()
    {
        var userOidc = await GetUserOidc();

        if (userOidc != null)
        {
            var token = userOidc.id_token;

            if (!string.IsNullOrEmpty(token))
            {
                // This writes to the shared client's default headers and replaces any earlier
                // value, including a Mutual one.
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return true;
            }
        }

        // A missing login or an empty id token leaves the existing header untouched and reports
        // false.
        return false;
    }

    /// <summary>
    /// Makes two reads. The first gets the cached settings, whose authority and client id form the
    /// key of the stored user; the second reads that user entry itself.
    /// </summary>
    private async Task<UserOidc?> GetUserOidc()
    {
        // The AuthenticationService.js is storing settings via sessionStorage.setItem
        var wasmAuthSettingKey = "Microsoft.AspNetCore.Components.WebAssembly.Authentication.CachedAuthSettings";
        // Now read the saved settings from the session storage via sessionStorage.getItem
        var wasmAuthSettings = await _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", wasmAuthSettingKey);

        // If the settings object is not null
        if (wasmAuthSettings != null)
        {
            // Deserialize it into a object
            var cachedAuthSettingsObj = JsonSerializer.Deserialize<CachedAuthSettings>(wasmAuthSettings);

            // If the deserialization is successful
            if (cachedAuthSettingsObj != null)
            {
                // Take the formatted key into a string
                var cachedAuthorityAndClientIdKey = cachedAuthSettingsObj.OIDCUserKey;

                // Fetch the derived key to get the required token
                var wasmOidcTokenSetting = await _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", cachedAuthorityAndClientIdKey);

                // An absent or empty entry means there is no login and gives null; malformed JSON
                // makes Deserialize throw.
                return string.IsNullOrEmpty(wasmOidcTokenSetting) ? null : JsonSerializer.Deserialize<UserOidc>(wasmOidcTokenSetting);
            }
        }

        return null;
    }

    private bool AppendGuidToken()
    {
        // The Global source always succeeds and always sends the same Mutual-scheme credential.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Mutual", "<api-member-id>");

        return true;
    }

    /// <summary>
    /// Property names copy the stored JSON keys exactly, because default deserialization is
    /// case-sensitive.
    /// </summary>
    private class CachedAuthSettings
    {
        /// <summary>
        /// The key is built from the deserialized values; for authority A and client_id C it is
        /// oidc.user:A:C.
        /// </summary>
        public string OIDCUserKey => $"oidc.user:{authority}:{client_id}";

        public string authority { get; set; } = string.Empty;

        public string metadataUrl { get; set; } = string.Empty;

        public string client_id { get; set; } = string.Empty;

        public string[] defaultScopes { get; set; } = Array.Empty<string>();

        public string redirect_uri { get; set; } = string.Empty;

        public string post_logout_redirect_uri { get; set; } = string.Empty;

        public string response_type { get; set; } = string.Empty;

        public string response_mode { get; set; } = string.Empty;

        public string scope { get; set; } = string.Empty;
    }

    /// <summary>
    /// Only id_token is read by this class. Profile is typed as object, so it deserializes as a
    /// JsonElement.
    /// </summary>
    private class UserOidc
    {
        public string access_token { get; set; } = string.Empty;

        public long expires_at { get; set; }

        public string id_token { get; set; } = string.Empty;

        public object profile { get; set; } = string.Empty;

        public string scope { get; set; } = string.Empty;

        public string token_type { get; set; } = string.Empty;
    }
}
