/*
 * Unit tests for the DAL helpers. They check the byte-size strings from ToSizeString, the
 * breakpoint and column counts BrowserUtils derives from window width, the dispatch of
 * intersection callbacks by selector, an FDateTime JSON round trip under a non-UTC zone, and
 * BreakPointChanged firing only on a real change.
 */
using System.Text.Json;
using Bunit;
using TORVOTEC.DAL;

namespace TORVOTEC.Tests;

/// <summary>The size strings and the breakpoints the pages are laid out by.</summary>
public class RulesTests
{
    /// <summary>
    /// By these rows, isISO true divides by 1024 (1500000 / 1048576 ≈ 1.43 Mb) and false divides by
    /// 1000 (1500 / 1000 = 1.5 Ko), while a value below one unit stays plain with no spans.
    /// </summary>
    [Theory]
    [InlineData(85L, true, "85 b")]
    [InlineData(1500000L, true, "<span class='number'>1.43</span> <span class='unit'>Mb</span>")]
    [InlineData(1500L, false, "<span class='number'>1.5</span> <span class='unit'>Ko</span>")]
    public void SizeStringsScaleByTheirUnit(long bytes, bool isISO, string expected)
    {
        Assert.Equal(expected, bytes.ToSizeString(isISO));
    }

    /// <summary>
    /// Breakpoint and columns are not one-to-one: breakpoints 1 and 2 both give 1 column. The width
    /// 2561, one past 2560, moves to breakpoint 7 with 12 columns.
    /// </summary>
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
        // A null runtime is enough here, because setting dimensions and reading breakpoint and
        // columns make no JS call.
        var browserUtils = new BrowserUtils(null!);
        browserUtils.OnBrowserDimensionsChanged(width, 800);

        Assert.Equal(breakpoint, await browserUtils.GetBreakpoint());
        Assert.Equal(columns, await browserUtils.GetColumns());
    }

    [Fact]
    public async Task AnIntersectionReachesOnlyTheHandlerOfItsSelector()
    {
        // Loose mode answers the observer-registration JS calls with defaults, so no setup is
        // needed.
        var browserUtils = new BrowserUtils(new BunitJSInterop { Mode = JSRuntimeMode.Loose }.JSRuntime);
        var reached = new List<string>();
        await browserUtils.RegisterIntersectionObserver("#a", (_, _) => { reached.Add("#a"); return Task.CompletedTask; });
        await browserUtils.RegisterIntersectionObserver("#b", (_, _) => { reached.Add("#b"); return Task.CompletedTask; });

        // Only the selector argument picks the handler, so the handler for #a must not run.
        browserUtils.OnIntersectionObserverTriggered(1, "#b");

        Assert.Equal(["#b"], reached);
    }

    [Fact]
    public void ATimestampReadBackIsWrittenTheSameOffUtc()
    {
        // The TZ value is saved so finally can restore it, and ClearCachedData makes
        // TimeZoneInfo.Local reread the zone after each change.
        var zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
        TimeZoneInfo.ClearCachedData();
        try
        {
            // The value has no offset, so deserialising and serialising it again must not shift it
            // by the Paris offset.
            const string written = "\"2024-04-03T10:00:00.000\"";
            Assert.Equal(written, JsonSerializer.Serialize(JsonSerializer.Deserialize<FDateTime>(written)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void BreakPointChangedIsRaisedOnlyWhenTheBreakpointChanges()
    {
        var browserUtils = new BrowserUtils(null!);
        var raised = new List<int>();
        browserUtils.BreakPointChanged += (_, breakpoint) => raised.Add(breakpoint);

        // Traced: 500 keeps the starting breakpoint 1 and raises nothing, 1000 moves to 3, 1010
        // stays at 3, and 300 drops back to 1, giving [3, 1].
        foreach (var width in new[] { 500, 1000, 1010, 300 })
        {
            browserUtils.OnBrowserDimensionsChanged(width, 800);
        }

        Assert.Equal([3, 1], raised);
    }
}
