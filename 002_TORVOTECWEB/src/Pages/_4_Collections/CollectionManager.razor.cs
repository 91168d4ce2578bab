/*
 * Shows the machine paks of the primary asset collection, filters them by a search term taken from
 * the query string, and sends paks from every listed collection to Ralbevel when Ralbevel does not
 * already hold them. Initialisation loads the collections, loads the primary collection's pak
 * data, and sets the column count from the browser breakpoint. It also subscribes to later
 * breakpoint changes. Search edits only change the URL, so each new SearchFilter arrives as a
 * parameter and OnParametersSetAsync re-filters the list and refetches the Ralbevel inventory.
 * Synchronization compares against that cached inventory and extends it after a successful send.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;
using Radzen;
using Radzen.Blazor;
using TORVOTEC.WEB.Components;

namespace TORVOTEC.WEB.Pages._4_Collections;

[Authorize]
[Route("/collectionManager")]
public partial class CollectionManager : ComponentBase
{
    #region Services
    [Inject]
    BrowserUtils BrowserUtils { get; set; } = default!;

    [Inject]
    CollectionUtils CollectionUtils { get; set; } = default!;

    [Inject]
    EquipmentUtils EquipmentUtils { get; set; } = default!;

    [Inject]
    NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    ToastUtils ToastUtils { get; set; } = default!;
    #endregion

    #region Variables
    EditTextDialog EditCollectionName = new EditTextDialog();

    IEnumerable<AssetCollection> CollectionList = Array.Empty<AssetCollection>();
    /// <summary>
    /// Assigned only when UpdatePrimaryCollection receives a non-null collection.
    /// </summary>
    AssetCollection PrimaryAssetCollection { get; set; } = default!;
    IEnumerable<MachinePakData> MachinePakDataList = Array.Empty<MachinePakData>();
    /// <summary>
    /// The subset shown on the page, derived from MachinePakDataList by ApplyFiltering;
    /// RemoveItemFromCollection keeps both sequences in step.
    /// </summary>
    IEnumerable<MachinePakData> MachinePakDataFiltered = Array.Empty<MachinePakData>();

    string SynchronizeCollectionsClass { get; set; } = string.Empty;
    /// <summary>
    /// Column count for the grid, never below 1: a breakpoint of 0 gives 1 column.
    /// </summary>
    int Cols { get; set; } = 1;
    [Parameter, SupplyParameterFromQuery]
    public string SearchFilter { get; set; } = string.Empty;
    bool SpinnerVisibility { get; set; } = true;
    bool SynchronizeCollectionsProcessing { get; set; } = false;
    bool MultiCollectionEnabled { get; set; } = false;

    /// <summary>
    /// Null when the inventory fetch returned nothing; SynchronizeCollections then treats every pak
    /// as new.
    /// </summary>
    FRalbevelDireqMachinePakInventoryCPP? RalbevelClientLocalPaks { get; set; }
    #endregion

    #region Lifecycle
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Collection
        CollectionList = await CollectionUtils.ListCollection();
        // OnParametersSetAsync runs after this method, so the first ApplyFiltering already sees
        // the loaded list.
        await UpdatePrimaryCollection(CollectionUtils.GetPrimaryCollection());

        // Initialise breakpoint
        Cols = int.Max(await BrowserUtils.GetBreakpoint(), 1);

        // Register on breakpoint change
        BrowserUtils.BreakPointChanged += BrowserWidthUpdate;
    }

    protected void BrowserWidthUpdate(object? sender, int breakpoint)
    {
        // Raised by the browser event, so the page re-renders explicitly to pick up the new column
        // count.
        Cols = int.Max(breakpoint, 1);
        StateHasChanged();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs on every parameter change, including each search navigation, so the Ralbevel
        // inventory is also fetched again after every search.
        await ApplyFiltering();

        RalbevelClientLocalPaks = await EquipmentUtils.GetRalbevelClientLocalPaks();

        // A null inventory disables the Send to Ralbevel button in the markup.
        if(RalbevelClientLocalPaks == null)
        {
            ToastUtils.ShowError("Connection to Ralbevel failed. Please ensure your application is open and try again.", 3);
        }
    }
    #endregion

    #region Action
    async Task ApplyFiltering()
    {
        // The one-millisecond delay and the re-render let the spinner appear before the filtered
        // sequence is assigned.
        if (!string.IsNullOrEmpty(SearchFilter))
        {
            SpinnerVisibility = true;
            await Task.Delay(1);

            await InvokeAsync(StateHasChanged);

            // Case-insensitive substring match on SearchWords, so "pump" matches "Water PUMP 3";
            // Where is lazy and is evaluated again on each enumeration.
            MachinePakDataFiltered = MachinePakDataList.Where(x => x.SearchWords!.Contains(SearchFilter, StringComparison.InvariantCultureIgnoreCase));
        }
        else
        {
            MachinePakDataFiltered = MachinePakDataList;
        }

        SpinnerVisibility = false;
    }

    private async Task OnSearchChanged(string searchValue)
    {
        // Navigating to the same page with a new query value triggers OnParametersSetAsync, which
        // applies the filter; replace is false, so each search adds a history entry.
        string url = NavigationManager.GetUriWithQueryParameter("SearchFilter", searchValue);
        NavigationManager.NavigateTo(url, replace: false, forceLoad: false);

        await Task.CompletedTask;
    }
    #endregion

    #region Collection
    async Task CreateCollection()
    {
        var modalResult = await EditCollectionName.ShowInlineDialog("Create collection", string.Empty);

        // A null or uncommitted result means the dialog was cancelled and nothing changes.
        if (modalResult != null && modalResult.Commited)
        {
            await CollectionUtils.AddCollection(modalResult.TextBoxValue);
        }
    }

    async Task RenameCollection(AssetCollection assetCollection)
    {
        var modalResult = await EditCollectionName.ShowInlineDialog("Rename collection", assetCollection.GetName());

        if (modalResult != null && modalResult.Commited)
        {
            assetCollection.RenameCollection(modalResult.TextBoxValue);
        }
    }

    async Task RemoveItemFromCollection(MachinePakData machinePak)
    {
        // Removes the pak from the collection, then drops it from both displayed sequences by
        // reference, so the page updates without reloading the collection.
        PrimaryAssetCollection.RemoveFromCollection(machinePak);

        MachinePakDataList = MachinePakDataList.Where(x => x != machinePak);
        MachinePakDataFiltered = MachinePakDataFiltered.Where(x => x != machinePak);

        await Task.CompletedTask;
    }

    async Task SynchronizeCollections(MouseEventArgs mouseEventArgs)
    {
        SynchronizeCollectionsProcessing = true;

        // All paks in selected collections
        var allPaks = CollectionList.SelectMany(x => x.GetEquipmentList());
        var machinePakData = await EquipmentUtils.GetMachinePakDatas(allPaks);

        // Calculate new paks to sync
        var localPaks = RalbevelClientLocalPaks?.MachineDataArray ?? Array.Empty<FRalbevelDireqMachinePakCPP>();
        // A pak counts as new unless the inventory has an entry with both the same id and the same
        // hash: with local (7, "a") and collection (7, "b"), pak 7 is sent again.
        var getEquipmentPak = machinePakData
            .Where(x => !localPaks.Any(y =>y.MachinePakId == x.MachinePakId && y.MachinePakHash == x.MachinePakHash))
            .Select(x => new GetEquipmentPak { MachinePakId = x.MachinePakId, MachinePakHash = x.MachinePakHash })
            .ToArray();

        // Only sync if there are new paks
        if (getEquipmentPak is { Length: > 0 })
        {
            try
            {
                // Sync with Ralbevel
                await EquipmentUtils.SyncEquipmentDatas(getEquipmentPak);

                // CSS class that colours the button; it is cleared after the two-second delay
                // below.
                SynchronizeCollectionsClass = "bg-success";
                ToastUtils.ShowSuccess($"{getEquipmentPak.Length} assets were successfully sent to Ralbevel.", 3);

                // Update local
                var synchronizedPakList = getEquipmentPak.Select(x => new FRalbevelDireqMachinePakCPP { MachinePakId = x.MachinePakId, MachinePakHash = x.MachinePakHash } ).ToArray();
                if(RalbevelClientLocalPaks == null)
                {
                    RalbevelClientLocalPaks = new FRalbevelDireqMachinePakInventoryCPP { MachineDataArray = synchronizedPakList };
                }
                else
                {
                    // Appends the sent paks to the cached inventory so a second click does not
                    // resend them without asking Ralbevel again.
                    RalbevelClientLocalPaks.MachineDataArray = [.. RalbevelClientLocalPaks.MachineDataArray, .. synchronizedPakList];
                }
            }
            catch (Exception e)
            {
                SynchronizeCollectionsClass = "bg-danger";
                ToastUtils.ShowError($"Failed to send assets to Ralbevel. Please try again later or contact support. {e.Message}.", 3);
            }
        }
        else
        {
            ToastUtils.ShowError("No new assets available to send.", 3);
        }

        // Clean UI
        SynchronizeCollectionsProcessing = false;
        // Renders the end of processing and the result colour now; Blazor renders again when the
        // handler finishes, which removes the colour after the delay.
        StateHasChanged();
        await Task.Delay(2000);
        SynchronizeCollectionsClass = string.Empty;
    }
    #endregion

    #region Equipment
    /// <summary>
    /// A null collection empties the list; in both cases the filtered view is reset to the full
    /// list until ApplyFiltering runs again.
    /// </summary>
    async Task UpdatePrimaryCollection(AssetCollection assetCollection)
    {
        if (assetCollection != null)
        {
            PrimaryAssetCollection = assetCollection;

            var allPaks = PrimaryAssetCollection.GetEquipmentList();
            MachinePakDataList = await EquipmentUtils.GetMachinePakDatas(allPaks);
        }
        else
        {
            MachinePakDataList = Array.Empty<MachinePakData>();
        }

        MachinePakDataFiltered = MachinePakDataList;
    }

    void ShowEquipmentDetail(int machineId)
    {
        // Opens the detail route for the given id and keeps the current page in history.
        NavigationManager.NavigateTo($"/equipment/{machineId}", replace: false, forceLoad: false);
    }
    #endregion
}
