/*
 * Renders the root-route page that lists equipment, narrowed by four query-string filters, with
 * selector panels for the industries, manufacturers and categories that still match. Every time
 * parameters are set, ApplyFiltering loads all equipment, applies each filter that is present,
 * rebuilds the three selector lists from what remains, and sets how many cards to show. That card
 * count starts at one screenful (Cols*Rows) when a filter is active. It grows by a screenful each
 * time the scroll observer fires, and it is raised again when a breakpoint change alters Cols. The
 * render tree is built by hand from the fields these handlers leave behind, and Dispose removes
 * both browser subscriptions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Components;
using Radzen;
using Radzen.Blazor;

namespace TORVOTEC.WEB.Pages._1_List;

[Route("/")]
public class EquipmentList : ComponentBase, IDisposable
{
    /// <summary>
    /// Starts true so the end-of-page spinner shows until the first filtering pass clears it.
    /// </summary>
    private bool SpinnerVisibility { get; set; } = true;
    /// <summary>
    /// Loaded only when EnableAsides is true; otherwise it stays empty and nothing enumerates it.
    /// </summary>
    private IEnumerable<AsideInfo> AsideInfoList = [];
    /// <summary>
    /// Cols comes from the browser breakpoint and Rows is fixed, so Cols*Rows is one screenful of
    /// cards: with Cols 4 that is 12.
    /// </summary>
    private int Cols { get; set; } = 1;
    private int Rows { get; set; } = 3;

    /// <summary>
    /// Each filter is bound from the query-string key that matches its property name. The
    /// breadcrumbs, selectors and OnSearchChanged all pass nameof these properties, so renaming one
    /// changes its query key.
    /// </summary>
    [Parameter][SupplyParameterFromQuery] public string IndustryFilter { get; set; } = string.Empty;
    [Parameter][SupplyParameterFromQuery] public string ManufacturerFilter { get; set; } = string.Empty;
    [Parameter][SupplyParameterFromQuery] public string CategoryFilter { get; set; } = string.Empty;
    [Parameter][SupplyParameterFromQuery] public string SearchFilter { get; set; } = string.Empty;

    [Inject] private ApiAside ApiAside { get; set; } = null!;
    [Inject] private BreadcrumbUtils BreadcrumbUtils { get; set; } = null!;
    [Inject] private BrowserUtils BrowserUtils { get; set; } = null!;
    [Inject] private CollectionUtils CollectionUtils { get; set; } = null!;
    [Inject] private EquipmentUtils EquipmentUtils { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Holds only entries referenced by at least one record that survived the current filters.
    /// </summary>
    private IEnumerable<IndustryData> IndustryDataList = [];
    private IEnumerable<ManufacturerData> ManufacturerDataList = [];

    private IEnumerable<MachineCategoryData> CategoryDataList = [];

    /// <summary>
    /// A deferred LINQ chain over the loaded records, so every Any, Count or Take re-runs the
    /// filters at render time.
    /// </summary>
    private IEnumerable<MachinePakData> EquipmentDataList = [];

    /// <summary>
    /// Zero hides the header and cards, and int.MaxValue means "view all". Any other value is the
    /// number of cards taken from EquipmentDataList.
    /// </summary>
    private int EquipmentTake { get; set; } = 0;
    /// <summary>
    /// True when any of the four filters has a value; it controls the Home crumb and whether cards
    /// are shown at all.
    /// </summary>
    private bool PageHasActiveFilter { get; set; } = false;
    /// <summary>
    /// False while a filtering pass runs, so RenderContent shows no selectors or cards built from
    /// stale lists.
    /// </summary>
    private bool PageFilteringCompleted { get; set; } = false;
    /// <summary>
    /// Guards ApplyFiltering. A call that arrives while a run is awaiting data skips the filtering
    /// block and sets PageFilteringRerun, so the run filters again once it is done.
    /// </summary>
    private bool PageFilteringLock { get; set; } = false;
    private bool PageFilteringRerun { get; set; } = false;
    /// <summary>
    /// When true, the content column narrows to 9 of 12 on medium screens, an aside column is added
    /// and the card grid uses one column fewer.
    /// </summary>
    private bool EnableAsides { get; set; } = false;
    /// <summary>
    /// Set by ApplyFiltering to the matched manufacturer, or null when there is no manufacturer
    /// filter, which hides the banner.
    /// </summary>
    private ManufacturerData? ManufacturerBannerData = null;


    #region Override Methods

    /// <summary>
    /// Subscribes to breakpoint changes, then applies the current breakpoint once. This ordering
    /// means Cols is correct before OnParametersSetAsync first runs ApplyFiltering.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        BrowserUtils.BreakPointChanged += BrowserWidthUpdate;
        this.BrowserWidthUpdate(this, await BrowserUtils.GetBreakpoint());

        if (EnableAsides)
        {
            AsideInfoList = await ApiAside.GetAsideInfos();
        }

    }

    /// <summary>
    /// Registers the intersection observer only once, after the first render and a short delay;
    /// LoadMoreResults is the callback for "#scrollTrigger".
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await Task.Delay(50);
            await BrowserUtils.RegisterIntersectionObserver("#scrollTrigger", LoadMoreResults);
        }
    }

    /// <summary>
    /// Runs on first load and again whenever navigation changes the query string, so every filter
    /// change re-runs ApplyFiltering.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await ApplyFiltering();
    }

    #endregion Override Methods

    #region Rendering

    /// <summary>
    /// Sequence numbers are constant per call site so the renderer can diff renders. Each helper
    /// keeps its own range (0–4, 10–54, 100–177, 200–228), and RenderEquipmentCard restarts at 0
    /// only because it writes into its own fragment builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            title.AddContent(2, "List of assets available from our many partners")));
        builder.CloseComponent();

        RenderToolbar(builder);
        RenderContent(builder);

        builder.OpenComponent<SpinnerEndOfPage>(3);
        builder.AddComponentParameter(4, "Visibility", SpinnerVisibility);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the breadcrumb trail and the search bar. The Home crumb shows only while a filter is
    /// active, and each caret receives its query key and current value.
    /// </summary>
    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "id", "Toolbar");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "container-fluid");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "row");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "col-12");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "formal-container");

        builder.OpenComponent<RadzenRow>(20);
        builder.AddComponentParameter(21, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(22, "JustifyContent", JustifyContent.Start);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<RadzenColumn>(24);
            row.AddComponentParameter(25, "Size", 12);
            row.AddComponentParameter(26, "SizeSM", 4);
            row.AddComponentParameter(27, "OffsetSM", 0);
            row.AddAttribute(28, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenBreadCrumb>(29);
                column.AddAttribute(30, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<RadzenBreadCrumbItem>(31);
                    crumbs.AddComponentParameter(32, "Path", "/");
                    crumbs.AddComponentParameter(33, "Text", "Home");
                    crumbs.AddComponentParameter(34, "Visible", PageHasActiveFilter);
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<BreadcrumbCarret>(35);
                    crumbs.AddComponentParameter(36, "QueryString", nameof(IndustryFilter));
                    crumbs.AddComponentParameter(37, "Filter", IndustryFilter);
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<BreadcrumbCarret>(38);
                    crumbs.AddComponentParameter(39, "QueryString", nameof(ManufacturerFilter));
                    crumbs.AddComponentParameter(40, "Filter", ManufacturerFilter);
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<BreadcrumbCarret>(41);
                    crumbs.AddComponentParameter(42, "QueryString", nameof(CategoryFilter));
                    crumbs.AddComponentParameter(43, "Filter", CategoryFilter);
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<BreadcrumbCarret>(44);
                    crumbs.AddComponentParameter(45, "QueryString", nameof(SearchFilter));
                    crumbs.AddComponentParameter(46, "Filter", SearchFilter);
                    crumbs.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(47);
            row.AddComponentParameter(48, "Size", 12);
            row.AddComponentParameter(49, "SizeSM", 4);
            row.AddComponentParameter(50, "OffsetSM", 0);
            row.AddAttribute(51, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<SearchBarSimple>(52);
                // Search input goes to OnSearchChanged, which changes the URL instead of filtering
                // directly, so filtering still happens through OnParametersSetAsync.
                column.AddComponentParameter(53, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearchChanged));
                column.AddComponentParameter(54, "SearchValue", SearchFilter);
                column.CloseComponent();
            }));
            row.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Nothing inside the formal container renders until PageFilteringCompleted. After that come
    /// the optional banner, the three selectors, and then either the cards or, when the list is
    /// empty and search text exists, a "No results found." status; an empty list without search
    /// text shows nothing.
    /// </summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "id", "EquipmentList");
        builder.AddAttribute(102, "class", "container-fluid");
        builder.OpenElement(103, "div");
        builder.AddAttribute(104, "class", "row");
        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", EnableAsides ? "col-12 col-md-9" : "col-12");
        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "formal-container");

        if (PageFilteringCompleted)
        {
            if (ManufacturerBannerData != null)
            {
                builder.OpenComponent<ManufacturerBanner>(110);
                builder.AddComponentParameter(111, "ManufacturerData", ManufacturerBannerData);
                builder.CloseComponent();
            }

            builder.OpenComponent<BreadcrumbSelector>(112);
            builder.AddComponentParameter(113, "class", "unselectable");
            builder.AddComponentParameter(114, "QueryString", nameof(ManufacturerFilter));
            builder.AddComponentParameter(115, "DataList", ManufacturerDataList);
            builder.AddComponentParameter(116, "Filter", ManufacturerFilter);
            builder.AddComponentParameter(117, "Title", "Manufacturers");
            builder.AddComponentParameter(118, "ShowText", false);
            builder.AddComponentParameter(119, "Shadow", true);
            builder.AddComponentParameter(120, "HoverAnimation", BreadcrumbSelector.AnimationType.ScaleCard);
            // Manufacturer and industry/category selectors receive opposite offsets depending on
            // EnableAsides.
            builder.AddComponentParameter(121, "ColOffset", EnableAsides ? -1 : 0);
            builder.AddComponentParameter(122, "TitleLink", "/Manufacturers");
            builder.CloseComponent();

            builder.OpenComponent<BreadcrumbSelector>(123);
            builder.AddComponentParameter(124, "class", "unselectable");
            builder.AddComponentParameter(125, "QueryString", nameof(IndustryFilter));
            builder.AddComponentParameter(126, "DataList", IndustryDataList);
            builder.AddComponentParameter(127, "Filter", IndustryFilter);
            builder.AddComponentParameter(128, "Title", "Industries");
            builder.AddComponentParameter(129, "ShowText", true);
            builder.AddComponentParameter(130, "HoverAnimation", BreadcrumbSelector.AnimationType.BackGroundMovement);
            builder.AddComponentParameter(131, "ColOffset", !EnableAsides ? 1 : 0);
            builder.CloseComponent();

            builder.OpenComponent<BreadcrumbSelector>(132);
            builder.AddComponentParameter(133, "class", "unselectable");
            builder.AddComponentParameter(134, "QueryString", nameof(CategoryFilter));
            builder.AddComponentParameter(135, "DataList", CategoryDataList);
            builder.AddComponentParameter(136, "Filter", CategoryFilter);
            builder.AddComponentParameter(137, "Title", "Categories");
            builder.AddComponentParameter(138, "ShowText", true);
            builder.AddComponentParameter(139, "Shadow", true);
            builder.AddComponentParameter(140, "HoverAnimation", BreadcrumbSelector.AnimationType.BackGroundColor);
            builder.AddComponentParameter(141, "RowsArg", 2);
            builder.AddComponentParameter(142, "ColOffset", !EnableAsides ? 1 : 0);
            builder.CloseComponent();

            // Cards render only when matches exist and EquipmentTake is positive, which
            // ApplyFiltering sets only while a filter is active.
            if (EquipmentDataList.Any())
            {
                if (EquipmentTake > 0)
                {
                    RenderEquipmentHeader(builder);
                    RenderEquipmentBody(builder);
                }
            }
            else if (!string.IsNullOrEmpty(SearchFilter))
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "id", "ContentEmpty");
                builder.AddAttribute(152, "role", "status");
                builder.OpenComponent<RadzenStack>(153);
                builder.AddComponentParameter(154, "Orientation", Orientation.Vertical);
                builder.AddComponentParameter(155, "AlignItems", AlignItems.Center);
                builder.AddComponentParameter(156, "JustifyContent", JustifyContent.Center);
                builder.AddComponentParameter(157, "class", "rz-mt-6 rz-mb-2");
                builder.AddAttribute(158, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<RadzenText>(159);
                    stack.AddComponentParameter(160, "TextStyle", TextStyle.H1);
                    stack.AddComponentParameter(161, "Text", "No results found.");
                    stack.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        builder.CloseElement();

        if (EnableAsides)
        {
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "col-3 d-none d-md-block");
            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "id", "ApiAside");
            // One image per aside entry, each with an empty alt attribute.
            foreach (var item in AsideInfoList)
            {
                builder.OpenElement(174, "img");
                builder.AddAttribute(175, "src", item.Url);
                builder.AddAttribute(176, "class", "img-fluid");
                builder.AddAttribute(177, "alt");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the asset count and two toggles that are hidden by style, not removed. "View all" is
    /// hidden once everything fits, for example 7 records with EquipmentTake 12; "View less" is
    /// shown only in the int.MaxValue state.
    /// </summary>
    private void RenderEquipmentHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenStack>(200);
        builder.AddComponentParameter(201, "class", "EquipmentHeader");
        builder.AddComponentParameter(202, "Orientation", Orientation.Horizontal);
        builder.AddComponentParameter(203, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(204, "JustifyContent", JustifyContent.SpaceBetween);
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenComponent<RadzenText>(206);
            header.AddComponentParameter(207, "TextStyle", TextStyle.H2);
            // Count() re-enumerates the deferred filter chain on each render.
            header.AddComponentParameter(208, "Text", $"Assets ({EquipmentDataList.Count()})");
            header.AddComponentParameter(209, "class", "unselectable");
            header.CloseComponent();

            header.OpenComponent<RadzenButton>(210);
            header.AddComponentParameter(211, "Text", "View all");
            // int.MaxValue makes Take return everything and makes LoadMoreResults stop growing the
            // count.
            header.AddComponentParameter(212, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => { EquipmentTake = int.MaxValue; }));
            header.AddComponentParameter(213, "Style", EquipmentTake == int.MaxValue || EquipmentTake >= EquipmentDataList.Count() ? "display:none" : string.Empty);
            header.CloseComponent();

            header.OpenComponent<RadzenButton>(214);
            header.AddComponentParameter(215, "Text", "View less");
            // Resets to one screenful at the current Cols, for example 3 columns × 3 rows = 9.
            header.AddComponentParameter(216, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => { EquipmentTake = Cols * Rows; }));
            header.AddComponentParameter(217, "Style", EquipmentTake == int.MaxValue ? string.Empty : "display:none");
            header.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the first EquipmentTake records. Each card is keyed by MachineId so its component
    /// state follows the record when the list changes; the renderer requires those keys to be
    /// unique among siblings.
    /// </summary>
    private void RenderEquipmentBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RadzenRow>(220);
        builder.AddComponentParameter(221, "class", "EquipmentBody");
        builder.AddComponentParameter(222, "Gap", "0");
        builder.AddComponentParameter(223, "RowGap", "0");
        builder.AddComponentParameter(224, "cols", Cols);
        builder.AddAttribute(225, "ChildContent", (RenderFragment)(body =>
        {
            foreach (var item in GetEquipmentDataList)
            {
                body.OpenComponent<RadzenColumn>(226);
                body.SetKey(item.MachineId);
                body.AddComponentParameter(227, "class", "MachinePakDataDisplay shadow");
                body.AddAttribute(228, "ChildContent", (RenderFragment)(card => RenderEquipmentCard(card, item)));
                body.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Clicking anywhere in the card's outer div opens the detail page. item.ManufacturerData must
    /// be non-null because its Name and GetPath are read directly, and the link is hidden when Name
    /// is empty.
    /// </summary>
    private void RenderEquipmentCard(RenderTreeBuilder builder, MachinePakData item)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "MachinePakDialog");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEquipmentDetail(item)));

        builder.OpenComponent<RadzenStack>(3);
        builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
        builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(6, "JustifyContent", JustifyContent.Center);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<RadzenImage>(8);
            stack.AddComponentParameter(9, "Path", item.GetThumbnailSmallUrl());
            stack.AddComponentParameter(10, "class", "MachinePakPicture");
            stack.AddComponentParameter(11, "AlternateText", item.MachineName);
            stack.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "MachinePakDescription");

        builder.OpenComponent<RadzenText>(14);
        builder.AddComponentParameter(15, "TextStyle", TextStyle.Body1);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, item.MachineName)));
        builder.CloseComponent();

        builder.OpenComponent<RadzenLink>(18);
        builder.AddComponentParameter(19, "Text", item.ManufacturerData.Name);
        builder.AddComponentParameter(20, "Visible", !string.IsNullOrEmpty(item.ManufacturerData.Name));
        builder.AddComponentParameter(21, "Path", item.ManufacturerData.GetPath());
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<CollectionInteraction>(22);
        builder.AddComponentParameter(23, "MachinePakData", item);
        builder.CloseComponent();

        builder.CloseElement();
    }

    #endregion Rendering

    #region Event Callback Methods

    /// <summary>
    /// Grows the card count only while some cards are shown and more remain; for example, 30
    /// records with Cols 4 go 12 → 24 → 36, Take caps the result at 30, and further calls do
    /// nothing.
    /// </summary>
    private async Task LoadMoreResults(object? sender, float threshold)
    {
        if (EquipmentTake > 0 &&
            EquipmentTake < EquipmentDataList.Count())
        {
            // The first render shows the spinner, the brief delay lets it paint, and the second
            // render shows the extra cards. InvokeAsync runs StateHasChanged on the component's
            // dispatcher whatever thread the observer callback uses.
            SpinnerVisibility = true;
            await Task.Delay(1);
            await this.InvokeAsync(StateHasChanged);
            SpinnerVisibility = false;

            EquipmentTake += (Cols * Rows);

            await Task.Delay(1);
            await this.InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// Maps the breakpoint to a column count with a floor of 1 and adds a column when asides are
    /// off: breakpoint 3 gives 2 + 1 = 3 columns, and breakpoint 0 or 1 gives 1 + 1 = 2.
    /// </summary>
    private void BrowserWidthUpdate(object? sender, int breakpoint)
    {
        Cols = Int32.Max((breakpoint - 1), 1);

        if (!EnableAsides)
        {
            Cols += 1;
        }

        // Raises a visible count to at least one full screenful after the columns grow. A count of
        // 0 stays hidden and int.MaxValue is never lowered.
        if (
                EquipmentTake > 0 &&
                EquipmentTake < Cols * Rows)
        {
            EquipmentTake = Cols * Rows;
        }

        StateHasChanged();
    }
    /// <summary>
    /// Builds a URL that keeps the new search text and removes the other three filters, because a
    /// null value drops that key from the query string. Navigating without forceLoad keeps this
    /// component, adds a history entry and triggers OnParametersSetAsync.
    /// </summary>
    private async Task OnSearchChanged(string searchValue)
    {
        string url = NavigationManager.GetUriWithQueryParameters(new Dictionary<string, object?>
        {
            { nameof(this.IndustryFilter), null },
            { nameof(this.ManufacturerFilter), null },
            { nameof(this.CategoryFilter), null },
            { nameof(this.SearchFilter), searchValue }
        });

        this.NavigationManager.NavigateTo(url, replace: false, forceLoad: false);

        // Nothing is awaited here; this only satisfies the Task signature that the EventCallback
        // expects.
        await Task.CompletedTask;
    }

    /// <summary>
    /// Shows the spinner and renders before taking the lock, so even a call that only flags a rerun
    /// shows the spinner. Filters are applied in this order: search, industry, manufacturer,
    /// category, then obsolete records are removed.
    /// </summary>
    private async Task ApplyFiltering()
    {
        SpinnerVisibility = true;
        await Task.Delay(1);
        await this.InvokeAsync(StateHasChanged);

        if (!PageFilteringLock)
        {
            PageFilteringLock = true;
            PageFilteringCompleted = false;
            PageHasActiveFilter = !string.IsNullOrEmpty(SearchFilter) 
                                    || !string.IsNullOrWhiteSpace(IndustryFilter) 
                                    || !string.IsNullOrWhiteSpace(ManufacturerFilter) 
                                    || !string.IsNullOrWhiteSpace(CategoryFilter);

            // Starts from the full equipment set on every pass; earlier results are never narrowed
            // further.
            IEnumerable<MachinePakData> filteredEquipment = await EquipmentUtils.GetMachinePakDatas();

            // Case-insensitive substring match on SearchWords under the current culture.
            // IsNullOrEmpty is used here, so whitespace-only search text still filters, whereas
            // the other three checks ignore whitespace.
            if (!string.IsNullOrEmpty(SearchFilter))
            {
                filteredEquipment = filteredEquipment.Where(x =>
                    x.SearchWords.Contains(SearchFilter, StringComparison.CurrentCultureIgnoreCase));
            }

            if (!string.IsNullOrWhiteSpace(IndustryFilter))
            {
                // The lookup result's Id is read inside a deferred lambda, so it is evaluated when
                // the list is enumerated and requires a non-null result.
                IndustryData industryData = await BreadcrumbUtils.GetIndustryData(IndustryFilter);

                // A record matches when any of its industry ids equals the selected industry.
                filteredEquipment = filteredEquipment.Where(x =>
                    x.Industries.Any(y => y == industryData.Id));
            }

            if (!string.IsNullOrWhiteSpace(ManufacturerFilter))
            {
                ManufacturerData manufacturerData = await BreadcrumbUtils.GetManufacturerData(ManufacturerFilter);

                filteredEquipment = filteredEquipment.Where(x =>
                    x.ManufacturerId == manufacturerData.Id);

                ManufacturerBannerData = manufacturerData;
            }
            else
            {
                ManufacturerBannerData = null;
            }

            if (!string.IsNullOrWhiteSpace(CategoryFilter))
            {
                MachineCategoryData categoryData = await BreadcrumbUtils.GetCategoryData(CategoryFilter);

                // Categories match on CategorySecondary only.
                filteredEquipment = filteredEquipment.Where(x =>
                    x.CategorySecondary == categoryData.Id);
            }

            // Keeps only options referenced by the filtered records: if those records cover
            // industry ids {2, 5}, only industries 2 and 5 remain. These lists are built before
            // obsolete records are excluded, and they stay deferred until the selectors enumerate
            // them.
            IndustryDataList = (await BreadcrumbUtils.GetIndustries())
                .Where(x => filteredEquipment.SelectMany(y => y.Industries)
                    .Any(y => y == x.Id));

            ManufacturerDataList = (await BreadcrumbUtils.GetManufacturers())
                .Where(x => filteredEquipment.Any(y => y.ManufacturerId == x.Id));

            CategoryDataList = (await BreadcrumbUtils.GetCategories())
                .Where(x => filteredEquipment.Any(y => y.CategorySecondary == x.Id));

            // Obsolete records are removed only from the card list, not from the selector lists
            // above.
            EquipmentDataList = filteredEquipment.Where(x => !x.IsObsolete);

            PageFilteringCompleted = true;

            // With no active filter the page shows only the selectors; a filter starts the grid at
            // one screenful.
            if (PageHasActiveFilter)
            {
                EquipmentTake = Cols * Rows;
            }
            else
            {
                EquipmentTake = 0;
            }

            // Only the run that holds the lock releases it.
            PageFilteringLock = false;
            SpinnerVisibility = false;
            // The rerun reads the filter properties again, so it applies whatever parameters
            // arrived while this pass was awaiting data.
            if (PageFilteringRerun)
            {
                PageFilteringRerun = false;
                await ApplyFiltering();
            }
        }
        else
        {
            PageFilteringRerun = true;
        }
    }

    #endregion Event Callback Methods

    /// <summary>
    /// Take(0) yields nothing and Take(int.MaxValue) yields every record.
    /// </summary>
    private IEnumerable<MachinePakData> GetEquipmentDataList => EquipmentDataList.Take(EquipmentTake);

    #region IDisposable

    /// <summary>
    /// Standard dispose pattern; the renderer calls Dispose when the page is removed.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            // Removes both subscriptions so BrowserUtils no longer calls back into this disposed
            // component.
            BrowserUtils.UnRegisterIntersectionObserver(LoadMoreResults);
            BrowserUtils.BreakPointChanged -= BrowserWidthUpdate;
        }
    }

    #endregion IDisposable

    /// <summary>
    /// Opens the detail route for this record's MachineId, adding a history entry without a full
    /// page reload.
    /// </summary>
    void ShowEquipmentDetail(MachinePakData item)
    {
        NavigationManager.NavigateTo($"/equipment/{item.MachineId}", false, false);
    }
}
