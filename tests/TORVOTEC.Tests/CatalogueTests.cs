using System.Collections;
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Radzen.Blazor;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Pages._1_List;
using TORVOTEC.WEB.Pages._2_Detail;
using static TORVOTEC.Tests.TestApp;

namespace TORVOTEC.Tests;

/// <summary>Jobs 1 to 7: the catalogue pages against the library backend stand-in.</summary>
public class CatalogueTests
{

    /// <summary>The home page at the given query, as a tile or the search sets it.</summary>
    static IRenderedComponent<EquipmentList> Home(BunitContext context, string query)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/?" + query);
        return context.Render<EquipmentList>();
    }

    [Fact]
    public void HomeShowsTilesOfWhatHasAssetsWithViewAllAndViewLess()
    {
        using var context = TestApp.Create(width: 500);
        var page = context.Render<EquipmentList>();

        page.WaitForAssertion(() => Assert.Contains("Industries (4)", page.Markup), Wait);
        Assert.Contains("Manufacturers (5)", page.Markup);
        Assert.Contains("Categories (6)", page.Markup);
        Assert.Empty(page.FindAll(".MachinePakDataDisplay"));
        Assert.Equal(2, page.FindAll("#IndustryFilter .pastille").Count);

        page.Find("#IndustryFilter button:not([style*='display:none'])").Click();
        Assert.Equal(4, page.FindAll("#IndustryFilter .pastille").Count);
        page.Find("#IndustryFilter button:not([style*='display:none'])").Click();
        Assert.Equal(2, page.FindAll("#IndustryFilter .pastille").Count);
    }

    [Fact]
    public void HomeShowsALastPageOfUpToHalfAgainWhole()
    {
        // 2 columns and 2 rows of categories give 4 places; 6 categories are at most half again.
        using var context = TestApp.Create(width: 500);
        var page = context.Render<EquipmentList>();

        page.WaitForAssertion(() => Assert.Equal(6, page.FindAll("#CategoryFilter .pastille").Count), Wait);
        Assert.Contains("display:none", page.Find("#CategoryFilter button").GetAttribute("style"));

        // Each later render sets the tiles' parameters again.
        page.Render();
        Assert.Equal(6, page.FindAll("#CategoryFilter .pastille").Count);
    }

    [Fact]
    public void FilterShowsCardsAndCrumbsAndLoadsMoreWhenTheEndOfPageComesIntoView()
    {
        using var context = TestApp.Create();
        var page = Home(context, "IndustryFilter=Mining");

        // 1400 pixels give 5 columns of 3 rows.
        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".MachinePakDataDisplay").Count), Wait);
        Assert.Contains("Assets (20)", page.Find(".EquipmentHeader").TextContent);
        Assert.Contains("Mining", page.Find(".rz-breadcrumb").TextContent);
        Assert.Empty(page.FindAll("#IndustryFilter"));

        Assert.True(SpinWait.SpinUntil(() => context.JSInterop.Invocations["registerIntersectionObserver"].Any(), Wait));
        context.Services.GetRequiredService<BrowserUtils>().OnIntersectionObserverTriggered(1, "#scrollTrigger");
        page.WaitForAssertion(() => Assert.Equal(20, page.FindAll(".MachinePakDataDisplay").Count), Wait);
    }

    [Fact]
    public void AFilterChosenWhileThePageAwaitsTheAssetsIsApplied()
    {
        // A page load that has not fetched the assets yet; their request waits for the gate.
        ((IDictionary)typeof(EquipmentUtils).GetField("DictionaryCache", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
        var fetching = new TaskCompletionSource();
        var gate = new TaskCompletionSource();
        using var context = TestApp.Create();
        context.Services.ConfigureHttpClientDefaults(client => client.AddHttpMessageHandler(() => new Held(fetching, gate.Task)));
        context.Services.GetRequiredService<ApiEquipmentsGlobal>().ClearCache();
        var page = context.Render<EquipmentList>();
        Assert.True(fetching.Task.Wait(Wait));

        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/?IndustryFilter=Mining");
        Thread.Sleep(300);
        gate.SetResult();

        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".MachinePakDataDisplay").Count), Wait);
    }

    /// <summary>Holds the request for the assets until the gate opens.</summary>
    sealed class Held(TaskCompletionSource fetching, Task gate) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.RequestUri!.AbsolutePath.EndsWith("getEquipmentsForGlobal"))
            {
                fetching.TrySetResult();
                await gate;
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }

    [Fact]
    public void ManufacturerFilterShowsTheBannerWithTheManufacturerDetails()
    {
        using var context = TestApp.Create();
        var page = Home(context, "ManufacturerFilter=Acme%20Tools");

        page.WaitForAssertion(() => Assert.Contains("+1 555 0102", page.Find("#ManufacturerBanner").TextContent), Wait);
        Assert.Equal("Acme Tools", page.Find("#ManufacturerBanner h1").TextContent);
        Assert.Equal("https://social.example/2", page.Find(".ManufacturerSocialMedias a").GetAttribute("href"));
        Assert.All(page.FindAll(".MachinePakDescription a"), link => Assert.Equal("Acme Tools", link.TextContent.Trim()));
    }

    [Fact]
    public void CategoryFilterHidesObsoleteAssetsAndFindsASharedNameByItsUniqueName()
    {
        using var context = TestApp.Create();
        var milling = Home(context, "CategoryFilter=Milling%20machines");
        milling.WaitForAssertion(() => Assert.Equal(3, milling.FindAll(".MachinePakDataDisplay").Count), Wait);
        Assert.DoesNotContain("Mill-107", milling.Markup);

        var pumps = Home(context, "CategoryFilter=Pumps%2013");
        pumps.WaitForAssertion(() => Assert.Contains("Assets (5)", pumps.Find(".EquipmentHeader").TextContent), Wait);
        Assert.All(pumps.FindAll(".MachinePakDescription p"), name => Assert.Matches("Pump-1(03|09|15|21|27)$", name.TextContent.Trim()));
    }

    [Fact]
    public void SearchPreviewsGroupedNamesAndSubmitsTheSearchFilter()
    {
        using var context = TestApp.Create();
        var page = context.Render<EquipmentList>();
        page.WaitForAssertion(() => Assert.Contains("Industries (4)", page.Markup), Wait);

        var input = page.Find("input[name=SearchValue]");
        // The search bar loads its names after the page has them.
        page.WaitForAssertion(() =>
        {
            input.Input("pum");
            Assert.Equal(["Category", "Manufacturer"], page.FindAll("#SearchPreview optgroup").Select(x => x.GetAttribute("label")));
        }, Wait);
        Assert.Equal(["Pumps", "Zephyr Pumps"], page.FindAll("#SearchPreview option").Select(x => x.TextContent));
        input.Change("pum");
        page.Find("form").Submit();
        Assert.EndsWith("/?SearchFilter=pum", context.Services.GetRequiredService<NavigationManager>().Uri);

        var found = Home(context, "SearchFilter=pum");
        found.WaitForAssertion(() => Assert.Contains("Assets (12)", found.Find(".EquipmentHeader").TextContent), Wait);
        var none = Home(context, "SearchFilter=zzz");
        none.WaitForAssertion(() => Assert.Contains("No results found.", none.Find("#ContentEmpty").TextContent), Wait);
    }

    [Fact]
    public void ManufacturersDirectoryGroupsByFirstLetterAndLinksBackHome()
    {
        using var context = TestApp.Create();
        var page = context.Render<ManufacturerList>();

        page.WaitForAssertion(() => Assert.Equal(4, page.FindAll("h3").Count), Wait);
        Assert.Equal(["A", "B", "N", "Z"], page.FindAll("h3").Select(x => x.Id!["Directory".Length..]).Order());
        Assert.Equal(["/Manufacturers#DirectoryA", "/Manufacturers#DirectoryB", "/Manufacturers#DirectoryN", "/Manufacturers#DirectoryZ"],
            page.FindAll(".ManufacturerDirectory a").Select(x => x.GetAttribute("href")).Order());
        Assert.Contains("/?ManufacturerFilter=bergmann", page.FindAll("a.Link").Select(x => x.GetAttribute("href")));
        Assert.Equal(2, page.Find("#DirectoryA").NextElementSibling!.QuerySelectorAll(".pastille").Length);

        var input = page.Find("input[name=SearchValue]");
        input.Change("press");
        page.Find("form").Submit();
        Assert.EndsWith("/?SearchFilter=press", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void DetailShowsThePictureAndTheDiscontinuedTooltipToAVisitor()
    {
        using var context = TestApp.Create();
        var tooltip = context.Render<RadzenTooltip>();
        var page = context.Render<EquipmentDetail>(p => p.Add(x => x.MachineId, 7));

        page.WaitForAssertion(() => Assert.Contains("Bergmann Mill-107", page.Find(".rz-breadcrumb").TextContent), Wait);
        Assert.Equal("https://adminlh.portal.example/api/thumbnail/get/7/1024", page.Find(".MachinePakPicture img").GetAttribute("src"));
        Assert.Contains("Milling machines", page.Find(".rz-breadcrumb").TextContent);
        Assert.Empty(page.FindAll(".MachinePakSpecs *"));

        page.Find("tooltip").MouseEnter();
        tooltip.WaitForAssertion(() => Assert.Contains("no longer available for new projects", tooltip.Markup), Wait);
    }

    [Fact]
    public void PublicLibraryTableListsCategory496WithSearchAndFooter()
    {
        using var context = TestApp.Create();
        var page = context.Render<Table>();

        page.WaitForAssertion(() => Assert.Equal(20, page.FindAll(".rz-data-row").Count), Wait);
        Assert.Contains("Displayed assets: 23 of 23", page.Find("tfoot").TextContent);
        Assert.Contains("Gb", page.Find("tfoot").TextContent);

        page.Find(".searchFormInput").Change("lathe");
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".rz-data-row").Count), Wait);
        Assert.Contains("Displayed assets: 3 of 23", page.Find("tfoot").TextContent);

        // The size column sorts by the size in bytes: 1518, 45000030 and 2300000006 bytes.
        page.FindAll("th").First(x => x.TextContent.Contains("Size")).QuerySelector(".rz-sortable-column, .rz-column-title")!.Click();
        page.WaitForAssertion(() => Assert.Equal(["Acme Lathe-118", "Acme Lathe-130", "Acme Lathe-106"],
            page.FindAll(".rz-data-row").Select(x => x.QuerySelectorAll("td")[1].TextContent.Trim())), Wait);
    }

    [Fact]
    public void VirtualListShowsAssetCards()
    {
        using var context = TestApp.Create();
        var page = context.Render<VirtualList>();

        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("#VirtualList .MachinePakDataDisplay")), Wait);
        Assert.Equal("Acme Mill-101", page.Find("#VirtualList .MachinePakDescription p").TextContent);
        Assert.Equal("?ManufacturerFilter=Acme+Tools", page.Find("#VirtualList .MachinePakDescription a").GetAttribute("href"));
    }
}
