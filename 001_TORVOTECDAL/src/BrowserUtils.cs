using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace TORVOTEC.DAL;

/// <summary>
/// a small Blazor helper Utility Class that connects the run-time to static initiation
/// </summary>
public sealed class BrowserUtils
{
    /// <summary>
    /// the runtime is a static instance, so we pray that the SingleThread processing saves us
    /// </summary>
    private IJSRuntime? _jsRuntime = null;
    /// <summary>
    /// let us know when we need to re-create a table or list to conform to a new browser size; yes there are
    /// techniques to go from larger to smaller without a recompute, but we will not do that now
    /// </summary>
    public event EventHandler<int>? BreakPointChanged;
    /// <summary>
    /// Event triggered when an HTML element enters or exits the viewport.
    /// Handlers receive the sender and the intersection threshold.
    /// </summary>
    private event Func<object, float, Task>? IntersectionObserverTriggered;
    /// <summary>
    /// For each registered handler, the handler attached to the event: it passes on only the
    /// callbacks of the selector it was registered for.
    /// </summary>
    private readonly Dictionary<Func<object, float, Task>, Func<object, float, Task>> IntersectionObserverHandlers = new();
    /// <summary>
    /// The one reference to this instance that JavaScript calls back on.
    /// </summary>
    private DotNetObjectReference<BrowserUtils>? _reference = null;
    /// <summary>
    /// Last breakpoint reported, starting at 1; BreakPointChanged only fires when a new value
    /// differs from it.
    /// </summary>
    int breakpoint = 1;

    /// <summary>
    /// store the runtime
    /// </summary>
    /// <param name="js"></param>
    public BrowserUtils(IJSRuntime js)
    {
        _jsRuntime = js;
    }

    /// <summary>
    /// the breakpoint helps Bootstrap to show a certain number of columns. We need this because when we create tables, we 
    /// create a fixed-size table row
    /// </summary>
    /// <returns></returns>
    public async Task<int> GetBreakpoint()
    {
        if (Dimension == null)
        {
            // The resize callback is registered only on the first call, while no dimensions are
            // known yet.
            await _jsRuntime!.InvokeAsync<string>("registerViewportChangeCallback", DotNetObjectReference.Create(this));
            Dimension = await GetDimensions();
        }
        var width = Dimension.Width;

        // Width steps: up to 576 gives 1, 768 gives 2, 1024 gives 3, 1280 gives 4, 1920 gives 5,
        // 2560 gives 6, wider gives 7.
        if (width <= 576)
            return 1;
        if (width <= 768)
            return 2;
        if (width <= 1024)
            return 3;
        if (width <= 1280)
            return 4;
        if (width <= 1920)
            return 5;
        if (width <= 2560)
            return 6;
        return 7;
    }

    /// <summary>
    /// The bootstrap breakpoint needed to get the column count for a row
    /// </summary>
    /// <returns></returns>
    public async Task<int> GetColumns()
    {
        // Breakpoint to column-count map: 1 and 2 give 1, 3 gives 2, 4 gives 3, 5 gives 4, 6 gives
        // 6, 7 gives 12.
        int br = await GetBreakpoint();
        if (br == 1)
            return 1;
        if (br == 2)
            return 1;
        if (br == 3)
            return 2;
        if (br == 4)
            return 3;
        if (br == 5)
            return 4;
        if (br == 6)
            return 6;
        return 12;
    }

    /// <summary>
    /// this is the callback to the register callback JavaScript when the browser changes size
    /// </summary>
    /// <param name="jsBrowserWidth"></param>
    /// <param name="jsBrowserHeight"></param>
    [JSInvokable]
    public void OnBrowserDimensionsChanged(int jsBrowserWidth, int jsBrowserHeight)
    {
        // https://learn.microsoft.com/en-us/aspnet/core/blazor/javascript-interoperability/call-dotnet-from-javascript?view=aspnetcore-6.0#static-versus-instance-net-methods
        if (Dimension == null)
            Dimension = new BrowserDimension();
        // Dimensions are stored before the breakpoint is computed, so GetBreakpoint sees them and
        // does not register again.
        Dimension.Width = jsBrowserWidth;
        Dimension.Height = jsBrowserHeight;

        // Dimension is already set here, so GetBreakpoint has completed synchronously and blocking
        // on it does not wait on JavaScript.
        var newBreakpoint = GetBreakpoint().GetAwaiter().GetResult();
        if (newBreakpoint != breakpoint)
        {
            breakpoint = newBreakpoint;
            BreakPointChanged?.Invoke(this, newBreakpoint);
        }
    }

    /// <summary>
    /// the callback from the register IntersectionObserver
    /// </summary>
    /// <param name="threshold"></param>
    /// <param name="selector">the selector of the observed element</param>
    [JSInvokable]
    public void OnIntersectionObserverTriggered(float threshold, string selector)
    {
        // The Task returned by the handlers is neither awaited nor observed.
        IntersectionObserverTriggered?.Invoke(selector, threshold);
    }

    /// <summary>
    /// ask javascript to register an interaction observer so that we know when an img enters the viewport
    /// </summary>
    /// <param name="selector"></param>
    /// <param name="eventHandler"></param>
    public async Task RegisterIntersectionObserver(string selector, Func<object, float, Task> eventHandler)
    {
        if (_jsRuntime != null)
        {
            // Handlers add up across calls, each called for its own selector only, and every
            // registration passes the same object reference to JavaScript.
            IntersectionObserverHandlers[eventHandler] = (sender, threshold) => Equals(sender, selector) ? eventHandler(this, threshold) : Task.CompletedTask;
            IntersectionObserverTriggered += IntersectionObserverHandlers[eventHandler];

            await _jsRuntime.InvokeVoidAsync("registerIntersectionObserver", _reference ??= DotNetObjectReference.Create(this), selector);
        }
    }

    /// <summary>
    /// unregister the intersection observer
    /// </summary>
    /// <param name="eventHandler"></param>
    public void UnRegisterIntersectionObserver(Func<object, float, Task> eventHandler)
    {
        // Only detaches the .NET handler; the JavaScript observer is left registered.
        if (IntersectionObserverHandlers.Remove(eventHandler, out var handler))
        {
            IntersectionObserverTriggered -= handler;
        }
    }

    /// <summary>
    /// the errors that occur imbedded in the html need to be handled in code
    /// </summary>
    /// <param name="selector"></param>
    /// <param name="newImageUrl"></param>
    /// <returns></returns>
    public async Task RegisterImageErrorHandler(string selector, string newImageUrl)
    {
        if (_jsRuntime != null)
        {
            await _jsRuntime.InvokeVoidAsync("addImageErrorHandlers", selector, newImageUrl);
        }
    }

    #region Browser Dimension data

    /// <summary>
    /// the dimensions of the browser as it changes
    /// </summary>
    private BrowserDimension? Dimension = null;

    /// <summary>
    /// the runtime can retrieve the browser dimensions
    /// </summary>
    /// <returns></returns>
    private async Task<BrowserDimension> GetDimensions()
    {
        // Without a runtime, a zero-sized dimension is returned, which maps to breakpoint 1.
        if (_jsRuntime != null)
        {
            // had to use JSRuntimeExtensions
            return await _jsRuntime!.InvokeAsync<BrowserDimension>("getWindowDimensions");
        }
        // this happens when we are in static mode.
        return new BrowserDimension();
    }

    /// <summary>
    /// the browser dimensions data container
    /// </summary>
    private class BrowserDimension
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    #endregion
}
