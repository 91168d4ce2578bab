/*
 * Starts the Blazor WebAssembly client by mounting App at the #app element and registering HTTP
 * clients, Radzen components, OIDC sign-in and shared utility singletons before building and
 * running the host. The host's base address feeds both the scoped HttpClient and the static admin
 * API URL.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using TORVOTEC.DAL;
using Microsoft.Extensions.Logging;
using TORVOTEC.WEB;
using Radzen;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");

        // HttpClient Scoped
        builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
        // Both this URL and the scoped HttpClient point at the origin the app was served from.
        StaticValues.SetAdminToolApiUrl(builder.HostEnvironment.BaseAddress);

        // Radzen
        builder.Services.AddRadzenComponents();

        // Typed clients come from the HTTP client factory, so the BaseAddress set on the scoped
        // HttpClient above does not apply to them.
        builder.Services.AddHttpClient<ApiAside>();
        builder.Services.AddHttpClient<ApiBrands>();
        builder.Services.AddHttpClient<ApiCategoriesGlobal>();
        builder.Services.AddHttpClient<ApiCategoriesInstance>();
        builder.Services.AddHttpClient<ApiEquipmentData>();
        builder.Services.AddHttpClient<ApiEquipmentsGlobal>();
        builder.Services.AddHttpClient<ApiEquipmentsInstance>();
        builder.Services.AddHttpClient<ApiIndustries>();
        builder.Services.AddHttpClient<ApiManufacturers>();
        builder.Services.AddHttpClient<ApiMemberData>();
        builder.Services.AddHttpClient<ApiRalbevelClient>();
        builder.Services.AddTransient<BlobStorageService>();
        builder.Services.AddOidcAuthentication(options =>
        {
            // Configuration is bound first, so the assignments below overwrite any configured
            // ResponseType, Authority and ClientId.
            builder.Configuration.Bind("Auth0", options.ProviderOptions);
            options.ProviderOptions.ResponseType = "id_token token";
            options.ProviderOptions.DefaultScopes.Add("offline_access");
            options.ProviderOptions.DefaultScopes.Add("email");
            options.UserOptions.NameClaim = "preferred_username";

            options.UserOptions.ScopeClaim = "openid profile email";
            options.ProviderOptions.Authority = "https://auth.tenant.example";
            options.ProviderOptions.ClientId = StaticValues.Auth0_ClientId;

            // The audience parameter is sent with each authorization request so that the issued
            // access token targets this API.
            options.ProviderOptions.AdditionalProviderParameters.Add("audience", "https://admin.app.example/api");

        });

        // In WebAssembly a singleton lasts the whole browser session, so any state these utilities
        // hold is shared by every component.
        builder.Services.AddSingleton<BreadcrumbUtils>();
        builder.Services.AddSingleton<BrowserUtils>();
        builder.Services.AddSingleton<CollectionUtils>();
        builder.Services.AddSingleton<EquipmentUtils>();
        builder.Services.AddSingleton<MemberUtils>();
        builder.Services.AddSingleton<ToastUtils>();

        builder.Logging.SetMinimumLevel(LogLevel.Debug);
        await builder.Build().RunAsync();
    }
}
