using System.Net;
using System.Net.Sockets;
using Azure.Core;
using Azure.Core.Pipeline;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Radzen;
using StandIns;
using TORVOTEC.DAL;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORVOTEC.Tests;

/// <summary>
/// Runs the stand-ins of stubs/StandIns in this process and gives a bUnit context holding the app's
/// services as Program.cs registers them. Every request goes to the stand-ins, the way the browser's
/// host-resolver rule sends it there: *.example to the HTTPS part, localhost:1443 to the desktop part.
/// </summary>
public static class TestApp
{
    const int HttpsPort = 17443, DesktopPort = 11443, ClosedPort = 11444;

    /// <summary>The stand-in data's member, who signs in.</summary>
    public const string MemberId = "0b7c1f3e-8d2a-4c55-9a61-2f4e6d8b1a90";

    /// <summary>How long a test waits for the app to load and render.</summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    static readonly Lazy<WebApplication> StandIn = new(() =>
    {
        var app = StandIns.StandIn.Build(HttpsPort, DesktopPort);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    });

    public static SocketsHttpHandler Handler(bool desktop = true)
    {
        _ = StandIn.Value;
        return new SocketsHttpHandler
        {
            AllowAutoRedirect = false,
            SslOptions = { RemoteCertificateValidationCallback = delegate { return true; } },
            ConnectCallback = async (context, token) =>
            {
                var port = context.DnsEndPoint.Port != 1443 ? HttpsPort : desktop ? DesktopPort : ClosedPort;
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                await socket.ConnectAsync(IPAddress.Loopback, port, token);
                return new NetworkStream(socket, ownsSocket: true);
            },
        };
    }

    /// <summary>An id_token from the sign-in stand-in, as the browser gets it after the redirect.</summary>
    public static async Task<string> SignIn()
    {
        using var client = new HttpClient(Handler());
        using var response = await client.GetAsync("https://auth.tenant.example/authorize?client_id=YOUR_AUTH0_CLIENT_ID"
            + "&redirect_uri=http%3A%2F%2Flocalhost%2Fauthentication%2Flogin-callback&response_type=id_token%20token&nonce=n&state=s");
        var fragment = response.Headers.Location!.Fragment.TrimStart('#').Split('&');
        return fragment.First(x => x.StartsWith("id_token=")).Substring("id_token=".Length);
    }

    /// <param name="idToken">Stored where the authentication script keeps the signed-in user, when given.</param>
    /// <param name="desktop">Whether the Ralbevel desktop client answers.</param>
    /// <param name="width">The browser window's width.</param>
    public static BunitContext Create(string? idToken = null, bool desktop = true, int width = 1400)
    {
        ClientOptions.Default.Transport = new HttpClientTransport(Handler(desktop));
        ClientOptions.Default.Retry.MaxRetries = 0;

        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        if (idToken is not null)
        {
            context.JSInterop.Setup<string>("sessionStorage.getItem", "Microsoft.AspNetCore.Components.WebAssembly.Authentication.CachedAuthSettings")
                .SetResult("{\"authority\":\"https://auth.tenant.example\",\"client_id\":\"YOUR_AUTH0_CLIENT_ID\"}");
            context.JSInterop.Setup<string>("sessionStorage.getItem", "oidc.user:https://auth.tenant.example:YOUR_AUTH0_CLIENT_ID")
                .SetResult($"{{\"id_token\":\"{idToken}\",\"token_type\":\"Bearer\"}}");
        }

        var services = context.Services;
        services.ConfigureHttpClientDefaults(client => client.ConfigurePrimaryHttpMessageHandler(() => Handler(desktop)));
        services.AddRadzenComponents();
        services.AddHttpClient<ApiAside>();
        services.AddHttpClient<ApiBrands>();
        services.AddHttpClient<ApiCategoriesGlobal>();
        services.AddHttpClient<ApiCategoriesInstance>();
        services.AddHttpClient<ApiEquipmentData>();
        services.AddHttpClient<ApiEquipmentsGlobal>();
        services.AddHttpClient<ApiEquipmentsInstance>();
        services.AddHttpClient<ApiIndustries>();
        services.AddHttpClient<ApiManufacturers>();
        services.AddHttpClient<ApiMemberData>();
        services.AddHttpClient<ApiRalbevelClient>();
        services.AddTransient<BlobStorageService>();
        services.AddSingleton<BreadcrumbUtils>();
        // The window reports its size, as its resize callback does.
        services.AddSingleton(provider =>
        {
            var browserUtils = new BrowserUtils(provider.GetRequiredService<IJSRuntime>());
            browserUtils.OnBrowserDimensionsChanged(width, 1000);
            return browserUtils;
        });
        services.AddSingleton<CollectionUtils>();
        services.AddSingleton<EquipmentUtils>();
        services.AddSingleton<MemberUtils>();
        services.AddSingleton<ToastUtils>();
        return context;
    }
}
