/*
 * Two bUnit tests render the Toast and CollectionManager components in one context and drive the
 * "Send to Ralbevel" button. The first waits for the loaded collection, sends, checks the success
 * toast, reads the desktop's asset list over a client built on TestApp.Handler, and then sends
 * again. The second builds the context with desktop: false and expects a failure toast and a
 * disabled button.
 */
using Bunit;
using TORVOTEC.WEB.Components;
using TORVOTEC.WEB.Pages._4_Collections;
using static TORVOTEC.Tests.TestApp;

namespace TORVOTEC.Tests;

/// <summary>Job 11: "Send to Ralbevel" against the desktop client stand-in.</summary>
public class RalbevelTests
{

    [Fact]
    public async Task SendToRalbevelSendsOnlyThePaksTheDesktopLacksOrHoldsWithAnotherHash()
    {
        using var context = TestApp.Create(await TestApp.SignIn());
        var toast = context.Render<Toast>();
        var page = context.Render<CollectionManager>();
        // Both waits must pass before the click, so the send works on the enabled button and on
        // both paks already listed.
        page.WaitForAssertion(() => Assert.False(page.Find(".CollectionActions button").HasAttribute("disabled")), Wait);
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".MachinePakDataDisplay").Count), Wait);

        // The desktop holds pak 1 with its hash and pak 2 with an older one.
        page.Find(".CollectionActions button").Click();
        // The count is 1 because only pak 2 goes out: its hash differs on the desktop, while pak 1
        // matches and is skipped.
        toast.WaitForAssertion(() => Assert.Contains("1 assets were successfully sent to Ralbevel.", toast.Markup), Wait);
        Assert.Equal("toast-show", toast.Find("#Toast").ClassName);
        Assert.Contains("toast-message-success", toast.Find(".toast-message-box").ClassName);
        // Handler routes port 1443 to the desktop listener, so this reads the same asset list the
        // app just wrote to.
        using var desktop = new HttpClient(TestApp.Handler());
        Assert.Contains("{\"machinePakId\":\"00000000-0000-0000-0000-000000005002\",\"machinePakHash\":\"sha-0002\"}",
            await desktop.GetStringAsync("http://localhost:1443/library/assets"));
        toast.WaitForAssertion(() => Assert.Equal("toast-hide", toast.Find("#Toast").ClassName), Wait);

        // By now the desktop holds both paks with their current hashes, so a second send finds
        // nothing to send.
        page.Find(".CollectionActions button").Click();
        toast.WaitForAssertion(() => Assert.Contains("No new assets available to send.", toast.Markup), Wait);
    }

    [Fact]
    public async Task WithoutTheDesktopClientTheLibrarySaysSoAndCannotSend()
    {
        // With desktop: false, Handler sends connections for port 1443 to the closed port, so
        // every call to the desktop fails.
        using var context = TestApp.Create(await TestApp.SignIn(), desktop: false);
        var toast = context.Render<Toast>();
        var page = context.Render<CollectionManager>();

        // No click is needed, because the failure toast appears as soon as the page loads.
        toast.WaitForAssertion(() => Assert.Contains("Connection to Ralbevel failed.", toast.Markup), Wait);
        Assert.Contains("toast-message-failure", toast.Find(".toast-message-box").ClassName);
        Assert.True(page.Find(".CollectionActions button").HasAttribute("disabled"));
    }
}
