/*
 * Tests of sign-in and of member lookup, built on TestApp.Create with an id_token in session
 * storage or none. One renders App under bUnit's authorization double and catches the redirect to
 * the login route with a location-changing handler. A theory checks MemberUtils.GetMember for a
 * valid token, an expired token and no token. Another checks that a member the backend refused is
 * fetched again in a later context. The last renders EquipmentDetail for machine 6 while signed
 * in. Unsigned builds tokens whose claims are chosen by the test.
 */
using System.Text;
using Bunit;
using Bunit.TestDoubles;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.DependencyInjection;
using TORVOTEC.DAL;
using TORVOTEC.WEB;
using TORVOTEC.WEB.Pages._2_Detail;
using static TORVOTEC.Tests.TestApp;

namespace TORVOTEC.Tests;

/// <summary>Job 8 and the rules of BaseAuthorize, against the sign-in and backend stand-ins.</summary>
public class SignInTests
{
    [Fact]
    public void VisitorOfTheLibraryIsSentToSignInAndBack()
    {
        using var context = TestApp.Create();
        context.AddAuthorization();
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("collectionManager");
        // The sign-in page hands the browser over to the sign-in service: the app stops here.
        LocationChangingContext? signIn = null;
        // The handler records the change and cancels it, so the test stays in place and can read
        // the target and its state.
        using var leaving = navigation.RegisterLocationChangingHandler(change =>
        {
            signIn = change;
            change.PreventNavigation();
            return ValueTask.CompletedTask;
        });

        context.Render<App>();

        Assert.Equal("authentication/login", signIn!.TargetLocation);
        // HistoryEntryState holds InteractiveRequestOptions as JSON, and its ReturnUrl is the page
        // first asked for.
        Assert.Equal("http://localhost/collectionManager", JsonSerializer.Deserialize<InteractiveRequestOptions>(signIn.HistoryEntryState!)!.ReturnUrl);
    }

    [Theory]
    [InlineData("signed in", MemberId)]
    [InlineData("expired", null)]
    [InlineData("none", null)]
    public async Task TheMemberComesFromTheTokenWhileItIsValid(string token, string? memberId)
    {
        // "expired" carries an exp five minutes in the past, and "none" stores no token at all.
        var idToken = token switch
        {
            "signed in" => await TestApp.SignIn(),
            "expired" => Unsigned($"{{\"sub\":\"{MemberId}\",\"exp\":{DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds()}}}"),
            _ => null,
        };
        using var context = TestApp.Create(idToken);

        var member = await context.Services.GetRequiredService<MemberUtils>().GetMember();

        if (memberId is not null)
        {
            Assert.Equal(Guid.Parse(memberId), member.MemberId);
            Assert.Equal("member@tenant.example", member.Email);
        }
        else
        {
            // A visitor gets an anonymous id, kept in the browser.
            Assert.NotEqual(Guid.Parse(MemberId), member.MemberId);
            // Loose JSInterop records each invocation, and argument 1 of the single
            // localStorage.setItem call is the value stored.
            Assert.Equal(member.MemberId.ToString(), context.JSInterop.Invocations["localStorage.setItem"].Single().Arguments[1]!.ToString());
        }
    }

    [Fact]
    public async Task AMemberTheBackendRefusedIsFetchedAgain()
    {
        // This token is still unexpired but unsigned, so the backend refuses it and GetMember
        // returns Guid.Empty.
        var unsigned = Unsigned($"{{\"sub\":\"{MemberId}\",\"exp\":{DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds()}}}");
        using (var refused = TestApp.Create(unsigned))
        {
            // ClearCache first, so the member call starts from an empty cache.
            refused.Services.GetRequiredService<ApiMemberData>().ClearCache();
            Assert.Equal(Guid.Empty, (await refused.Services.GetRequiredService<MemberUtils>().GetMember()).MemberId);
        }

        // A fresh context with a valid token must get the real member, which shows the refusal was
        // not kept.
        using var context = TestApp.Create(await TestApp.SignIn());
        Assert.Equal(Guid.Parse(MemberId), (await context.Services.GetRequiredService<MemberUtils>().GetMember()).MemberId);
    }

    [Fact]
    public async Task SignedInMemberSeesTheSpecsOnTheDetailPage()
    {
        using var context = TestApp.Create(await TestApp.SignIn());
        // MachineId 6 selects the machine whose docs link ends in /6.
        var page = context.Render<EquipmentDetail>(p => p.Add(x => x.MachineId, 6));

        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".MachinePakSpecs ul")), Wait);
        Assert.Contains("Acme Lathe-106, built for daily work in the shop.", page.Find(".MachinePakSpecs").TextContent);
        // Order is asserted as well as presence, for the buttons here and for the labels below.
        Assert.Equal(["Dimensions", "Documents"], page.FindAll(".MachinePakSpecs a.btn").Select(x => x.TextContent));
        Assert.Equal(["Height", "Width", "Datasheet"], page.FindAll(".MachinePakSpecs li li b").Select(x => x.TextContent));
        Assert.Equal("Datasheet", page.Find(".MachinePakSpecs li li a[href='https://docs.example/6']").TextContent);
    }

    /// <summary>A token with the given claims and no valid signature, which BaseAuthorize does not check.</summary>
    static string Unsigned(string claims) =>
        string.Join('.', new[] { "{\"alg\":\"RS256\"}", claims, "x" }.Select(x => Convert.ToBase64String(Encoding.UTF8.GetBytes(x)).TrimEnd('=')));
}
