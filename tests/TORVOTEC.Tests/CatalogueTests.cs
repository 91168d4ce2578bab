using Bunit;
using TORVOTEC.WEB.Pages._1_List;

namespace TORVOTEC.Tests;

public class CatalogueTests
{
    [Fact]
    public void HomeShowsTilesOfWhatHasAssets()
    {
        using var context = TestApp.Create();
        var page = context.Render<EquipmentList>();

        page.WaitForAssertion(() => Assert.Contains("Manufacturers (5)", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Industries (4)", page.Markup);
        Assert.Contains("Categories (6)", page.Markup);
        Assert.Empty(page.FindAll(".MachinePakDataDisplay"));
    }
}
