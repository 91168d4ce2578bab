using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Pages._1_List;
using TORVOTEC.WEB.Pages._2_Detail;
using TORVOTEC.WEB.Pages._4_Collections;
using static TORVOTEC.Tests.TestApp;

namespace TORVOTEC.Tests;

/// <summary>Jobs 9 and 10 and the collection rules, against the storage stand-in.</summary>
public class CollectionTests
{

    /// <summary>The member's collections as stored, once the stored copy holds an asset or not.</summary>
    static string Stored(BunitContext context, int equipmentId, bool holds)
    {
        var storage = context.Services.GetRequiredService<BlobStorageService>();
        var json = string.Empty;
        Assert.True(SpinWait.SpinUntil(() => (json = storage.ReadJson(Guid.Parse(MemberId)).Result).Contains($"{{\"E\":{equipmentId}}}") == holds, Wait));
        return json;
    }

    static IElement Button(IRenderedComponent<IComponent> page, string name) =>
        page.FindAll(".MachinePakDataDisplay").First(x => x.TextContent.Contains(name)).QuerySelector("button")!;

    [Fact]
    public async Task CardAndDetailButtonsAddToAndRemoveFromThePrimaryCollection()
    {
        using var context = TestApp.Create(await TestApp.SignIn());
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/?ManufacturerFilter=Acme%20Tools");
        var home = context.Render<EquipmentList>();
        home.WaitForAssertion(() => Assert.Contains("rz-danger", Button(home, "Acme Mill-101").ClassName), Wait);
        Assert.Contains("rz-primary", Button(home, "Acme Lathe-106").ClassName);

        Button(home, "Acme Lathe-106").Click();
        home.WaitForAssertion(() => Assert.Contains("rz-danger", Button(home, "Acme Lathe-106").ClassName), Wait);
        Stored(context, 6, holds: true);

        var detail = context.Render<EquipmentDetail>(p => p.Add(x => x.MachineId, 6));
        detail.WaitForAssertion(() => Assert.Contains("rz-danger", detail.Find(".CollectionInteraction button").ClassName), Wait);
        detail.Find(".CollectionInteraction button").Click();
        detail.WaitForAssertion(() => Assert.Contains("rz-primary", detail.Find(".CollectionInteraction button").ClassName), Wait);
        Stored(context, 6, holds: false);
    }

    [Fact]
    public async Task LibraryShowsThePrimaryCollectionSearchesAndRemoves()
    {
        var idToken = await TestApp.SignIn();
        using (var context = TestApp.Create(idToken))
        {
            var page = context.Render<CollectionManager>();
            page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".MachinePakDataDisplay").Count), Wait);

            page.Find(".searchFormInput").Change("pump");
            page.WaitForAssertion(() => Assert.Equal("Bergmann Pump-102", page.Find(".MachinePakDescription p").TextContent.Trim()), Wait);
            Assert.Single(page.FindAll(".MachinePakDataDisplay"));
            page.Find(".searchFormInput").Change("zzz");
            page.WaitForAssertion(() => Assert.Contains("No results found.", page.Find("#ContentEmpty").TextContent), Wait);
        }
        using (var context = TestApp.Create(idToken))
        {
            var page = context.Render<CollectionManager>();
            page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".MachinePakDataDisplay").Count), Wait);

            page.Find(".MachinePakInterract button").Click();
            page.WaitForAssertion(() => Assert.Single(page.FindAll(".MachinePakDataDisplay")), Wait);
            Stored(context, 1, holds: false);

            await context.Services.GetRequiredService<CollectionUtils>().AddToPrimaryCollection(new MachinePakData { MachineId = 1 });
            Stored(context, 1, holds: true);
        }
    }

    [Fact]
    public void AnAssetIsInACollectionOnce()
    {
        var collection = new AssetCollection("Mine", [], true);
        var changes = 0;
        collection.OnChange += () => changes++;

        collection.AddRangeAsset([new MachinePakData { MachineId = 1 }, new MachinePakData { MachineId = 1 }, new MachinePakData { MachineId = 2 }]);
        collection.AddAsset(new MachinePakData { MachineId = 2 });

        Assert.Equal([1, 2], collection.GetEquipmentIds());
        Assert.Equal(1, changes);
    }

    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public async Task ACollectionListHasOnePrimaryTheFirstWhenNoneIs(bool firstPrimary, bool secondPrimary)
    {
        var anonymousId = Guid.NewGuid();
        using var context = TestApp.Create();
        context.JSInterop.Setup<string>("localStorage.getItem", "anonMemberId").SetResult(anonymousId.ToString());
        var stored = $"[{{\"N\":\"a\",\"L\":[],\"P\":{firstPrimary.ToString().ToLower()}}},{{\"N\":\"b\",\"L\":[],\"P\":{secondPrimary.ToString().ToLower()}}}]";
        Assert.True(await context.Services.GetRequiredService<BlobStorageService>().WriteJson(anonymousId, stored));

        var collections = await context.Services.GetRequiredService<CollectionUtils>().ListCollection();

        Assert.Equal([true, false], collections.Select(x => x.IsPrimary));
    }

    [Fact]
    public async Task ACollectionListThatFailedToLoadIsLoadedNextTime()
    {
        var anonymousId = Guid.NewGuid();
        using var context = TestApp.Create();
        var anonMemberId = context.JSInterop.Setup<string>("localStorage.getItem", "anonMemberId").SetException(new JSException("localStorage is not available."));
        Assert.True(await context.Services.GetRequiredService<BlobStorageService>().WriteJson(anonymousId, "[{\"N\":\"a\",\"L\":[{\"E\":3}],\"P\":true}]"));
        var collections = context.Services.GetRequiredService<CollectionUtils>();
        Assert.Empty(await collections.ListCollection());

        anonMemberId.SetResult(anonymousId.ToString());

        Assert.Equal([3], (await collections.ListCollection()).Single().GetEquipmentIds());
    }

    [Fact]
    public async Task AMemberWithoutCollectionsKeepsTheAnonymousOnes()
    {
        var anonymousId = Guid.NewGuid();
        using var context = TestApp.Create(await TestApp.SignIn());
        context.JSInterop.Setup<string>("localStorage.getItem", "anonMemberId").SetResult(anonymousId.ToString());
        var storage = context.Services.GetRequiredService<BlobStorageService>();
        var own = await storage.ReadJson(Guid.Parse(MemberId));
        try
        {
            Assert.True(await storage.WriteJson(Guid.Parse(MemberId), ""));
            Assert.True(await storage.WriteJson(anonymousId, "[{\"N\":\"Visitor\",\"L\":[{\"E\":30}],\"P\":true}]"));

            var collections = await context.Services.GetRequiredService<CollectionUtils>().ListCollection();

            Assert.Equal("Visitor", collections.Single().GetName());
            Assert.Contains("{\"E\":30}", await storage.ReadJson(Guid.Parse(MemberId)));
        }
        finally
        {
            await storage.WriteJson(Guid.Parse(MemberId), own);
        }
    }

    [Fact]
    public async Task TheMembersOwnCollectionsComeBeforeTheAnonymousOnes()
    {
        var anonymousId = Guid.NewGuid();
        using var context = TestApp.Create(await TestApp.SignIn());
        context.JSInterop.Setup<string>("localStorage.getItem", "anonMemberId").SetResult(anonymousId.ToString());
        Assert.True(await context.Services.GetRequiredService<BlobStorageService>().WriteJson(anonymousId, "[{\"N\":\"Visitor\",\"L\":[{\"E\":30}],\"P\":true}]"));

        var collections = await context.Services.GetRequiredService<CollectionUtils>().ListCollection();

        Assert.Equal("My Library", collections.Single().GetName());
        Assert.Empty(context.JSInterop.Invocations["localStorage.removeItem"]);
    }
}
