using TORVOTEC.DAL;

namespace TORVOTEC.Tests;

/// <summary>The size strings and the breakpoints the pages are laid out by.</summary>
public class RulesTests
{
    [Theory]
    [InlineData(85L, true, "85 b")]
    [InlineData(1500000L, true, "<span class='number'>1.43</span> <span class='unit'>Mb</span>")]
    [InlineData(1500L, false, "<span class='number'>1.5</span> <span class='unit'>Ko</span>")]
    public void SizeStringsScaleByTheirUnit(long bytes, bool isISO, string expected)
    {
        Assert.Equal(expected, bytes.ToSizeString(isISO));
    }

    [Theory]
    [InlineData(576, 1, 1)]
    [InlineData(768, 2, 1)]
    [InlineData(1024, 3, 2)]
    [InlineData(1280, 4, 3)]
    [InlineData(1920, 5, 4)]
    [InlineData(2560, 6, 6)]
    [InlineData(2561, 7, 12)]
    public async Task BreakpointAndColumnsFollowTheWindowWidth(int width, int breakpoint, int columns)
    {
        var browserUtils = new BrowserUtils(null!);
        browserUtils.OnBrowserDimensionsChanged(width, 800);

        Assert.Equal(breakpoint, await browserUtils.GetBreakpoint());
        Assert.Equal(columns, await browserUtils.GetColumns());
    }

    [Fact]
    public void BreakPointChangedIsRaisedOnlyWhenTheBreakpointChanges()
    {
        var browserUtils = new BrowserUtils(null!);
        var raised = new List<int>();
        browserUtils.BreakPointChanged += (_, breakpoint) => raised.Add(breakpoint);

        foreach (var width in new[] { 500, 1000, 1010, 300 })
        {
            browserUtils.OnBrowserDimensionsChanged(width, 800);
        }

        Assert.Equal([3, 1], raised);
    }
}
