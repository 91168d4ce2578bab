/*
 * Shows one machine's detail page: it loads a data/spec pair for the routed id, then renders a
 * breadcrumb toolbar and a two-column layout with a picture column and a spec column of
 * collapsible groups. OnInitializedAsync subscribes to browser breakpoint changes, sets Gap from
 * the current breakpoint, and fills the shared properties that BuildRenderTree reads on each
 * render. Dispose removes the same handler. Spec entries of the Hyperlink type are sanitized and
 * rendered as markup, and every other value is rendered as encoded text.
 */
using Ganss.Xss;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Components;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TORVOTEC.WEB.Pages._2_Detail
{
    /// <summary>
    /// The int constraint means only integer segments match this page; the value is bound to
    /// MachineId.
    /// </summary>
    [Route("/equipment/{machineId:int}")]
    public class EquipmentDetail : ComponentBase, IDisposable
    {
        [Inject]
        private BreadcrumbUtils BreadcrumbUtils { get; set; } = null!;
        [Inject]
        private BrowserUtils BrowserUtils { get; set; } = null!;
        [Inject]
        private EquipmentUtils EquipmentUtils { get; set; } = null!;
        /// <summary>
        /// Stays empty until data loads, so the breadcrumb carret gets an empty filter on the first
        /// render.
        /// </summary>
        private string CategoryFilter { get; set; } = string.Empty;
        private string MachineName { get; set; } = string.Empty;
        /// <summary>
        /// Replaced in BrowserWidthUpdate by a breakpoint-based string; for example, breakpoint 2
        /// gives "2rem;".
        /// </summary>
        private string Gap { get; set; } = "1rem";
        /// <summary>
        /// Set together with EquipmentSpec from one tuple, and null until loading finishes or when
        /// the fetch returns null.
        /// </summary>
        private MachinePakData? EquipmentData { get; set; }
        private FMachineDataCPP? EquipmentSpec { get; set; }
        /// <summary>
        /// One sanitizer for every render, with its default rules.
        /// </summary>
        private static readonly HtmlSanitizer Sanitizer = new();
        [Parameter]
        public int MachineId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The handler is subscribed here and removed in Dispose, so the service's event stops
            // referencing this page once it is gone.
            BrowserUtils.BreakPointChanged += BrowserWidthUpdate;
            // Applies the current breakpoint right away, with a null sender, so Gap is set before
            // any change event arrives.
            BrowserWidthUpdate(null, await BrowserUtils.GetBreakpoint());
            // An id of zero or less skips loading, so the page shows only the Home crumb, an empty
            // name and an empty spec container.
            if (MachineId > 0)
            {
                var datapacket = await EquipmentUtils.GetMachinePakData(MachineId);
                // A null tuple leaves both properties null.
                if (datapacket != null)
                {
                    EquipmentData = datapacket.Item1;
                    EquipmentSpec = datapacket.Item2;
                }
                // Checks EquipmentData rather than the tuple because Item1 can itself be null.
                if (EquipmentData is not null)
                {
                    CategoryFilter = EquipmentData.SecondaryCategoryData.Name;
                    MachineName = EquipmentData.MachineName;
                }
            }
        }

        /// <summary>
        /// Serves as both the event handler and the initial call; StateHasChanged re-renders so the
        /// row's Gap attribute picks up the new value.
        /// </summary>
        private void BrowserWidthUpdate(object? sender, int breakpoint)
        {
            Gap = $"{breakpoint}rem;";
            StateHasChanged();
        }

        public void Dispose()
        {
            BrowserUtils.BreakPointChanged -= BrowserWidthUpdate;
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position, which Blazor uses to diff
        /// renders; every Open call must be matched by a Close call in reverse order. Numbers
        /// repeated inside loops are expected, because each iteration shares one source position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "List of assets available from our many partners");
            }));
            builder.CloseComponent();

            // The toolbar opens five nested divs and a RadzenRow, and they are closed in reverse
            // below.
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", "Toolbar");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "container-fluid");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-12");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "formal-container");
            builder.OpenComponent<RadzenRow>(13);
            builder.AddAttribute(14, "JustifyContent", JustifyContent.Start);
            builder.AddAttribute(15, "AlignItems", AlignItems.Center);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(17);
                row.AddAttribute(18, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenBreadCrumb>(19);
                    column.AddAttribute(20, "ChildContent", (RenderFragment)(crumbs =>
                    {
                        crumbs.OpenComponent<RadzenBreadCrumbItem>(21);
                        crumbs.AddAttribute(22, "Path", "/");
                        crumbs.AddAttribute(23, "Text", "Home");
                        crumbs.CloseComponent();

                        // Receives the query-string key name and the loaded category name as its
                        // filter.
                        crumbs.OpenComponent<BreadcrumbCarret>(24);
                        crumbs.AddAttribute(25, "QueryString", "CategoryFilter");
                        crumbs.AddAttribute(26, "Filter", CategoryFilter);
                        crumbs.CloseComponent();

                        // The final crumb has no Path and shows MachineName, which is empty before
                        // loading.
                        crumbs.OpenComponent<RadzenBreadCrumbItem>(27);
                        crumbs.AddAttribute(28, "Text", MachineName);
                        crumbs.CloseComponent();
                    }));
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

            // The detail section has its own four nested divs around a RadzenRow whose spacing
            // follows Gap.
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "id", "EquipmentDetail");
            builder.AddAttribute(31, "class", "container-fluid");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "row");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col-12");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "formal-container");
            builder.OpenComponent<RadzenRow>(38);
            builder.AddAttribute(39, "JustifyContent", JustifyContent.Start);
            builder.AddAttribute(40, "AlignItems", AlignItems.Start);
            builder.AddAttribute(41, "Gap", Gap);
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(43);
                // Each column takes half the row from the small breakpoint up and the full width
                // on extra-small screens.
                row.AddAttribute(44, "SizeSM", 6);
                row.AddAttribute(45, "SizeXS", 12);
                row.AddAttribute(46, "ChildContent", (RenderFragment)(pictureColumn =>
                {
                    pictureColumn.OpenComponent<RadzenStack>(47);
                    pictureColumn.AddAttribute(48, "Orientation", Orientation.Horizontal);
                    pictureColumn.AddAttribute(49, "AlignItems", AlignItems.Center);
                    pictureColumn.AddAttribute(50, "class", "MachinePakPicture shadow");
                    pictureColumn.AddAttribute(51, "ChildContent", (RenderFragment)(picture =>
                    {
                        // The image, obsolete marker and collection controls render only once
                        // machine data exists.
                        if (EquipmentData is not null)
                        {
                            picture.OpenComponent<RadzenImage>(52);
                            picture.AddAttribute(53, "Path", EquipmentData.GetThumbnailHighUrl());
                            picture.AddAttribute(54, "AlternateText", EquipmentData.MachineName);
                            picture.CloseComponent();

                            picture.OpenComponent<MachinePakObsolete>(55);
                            picture.AddAttribute(56, "IsObsolete", EquipmentData.IsObsolete);
                            picture.CloseComponent();

                            picture.OpenComponent<CollectionInteraction>(57);
                            picture.AddAttribute(58, "MachinePakData", EquipmentData);
                            picture.CloseComponent();
                        }
                    }));
                    pictureColumn.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(59);
                row.AddAttribute(60, "SizeSM", 6);
                row.AddAttribute(61, "SizeXS", 12);
                row.AddAttribute(62, "ChildContent", (RenderFragment)(specColumn =>
                {
                    specColumn.OpenElement(63, "div");
                    specColumn.AddAttribute(64, "class", "MachinePakSpecs");
                    // The spec block renders only when a spec was loaded; the null-forgiving use
                    // of EquipmentData below assumes it came from the same tuple.
                    if (EquipmentSpec is not null)
                    {
                        specColumn.OpenElement(65, "div");

                        specColumn.OpenComponent<RadzenLink>(66);
                        // Hides the manufacturer link when its name is null or empty.
                        specColumn.AddAttribute(67, "Visible", !string.IsNullOrEmpty(EquipmentData!.ManufacturerData.Name));
                        specColumn.AddAttribute(68, "Text", EquipmentData.ManufacturerData.Name);
                        specColumn.AddAttribute(69, "Path", EquipmentData.ManufacturerData.GetPath());
                        specColumn.CloseComponent();

                        specColumn.OpenComponent<RadzenText>(70);
                        specColumn.AddAttribute(71, "Visible", !string.IsNullOrEmpty(EquipmentSpec.MachineName));
                        specColumn.AddAttribute(72, "TextStyle", TextStyle.DisplayH4);
                        specColumn.AddAttribute(73, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(74, EquipmentSpec.MachineName);
                        }));
                        specColumn.CloseComponent();

                        specColumn.OpenComponent<RadzenText>(75);
                        specColumn.AddAttribute(76, "Visible", !string.IsNullOrEmpty(EquipmentSpec.Description));
                        specColumn.AddAttribute(77, "TextStyle", TextStyle.Body1);
                        specColumn.AddAttribute(78, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(79, EquipmentSpec.Description);
                        }));
                        specColumn.CloseComponent();

                        specColumn.CloseElement();

                        // A null or empty group list renders nothing; groups render in ascending
                        // Priority order.
                        if (EquipmentSpec.SpecGroups != null && EquipmentSpec.SpecGroups.Any())
                        {
                            foreach (var group in EquipmentSpec.SpecGroups.OrderBy(g => g.Priority))
                            {
                                // A group with IsSelfVisible false is skipped together with all of
                                // its entries.
                                if (!group.IsSelfVisible)
                                {
                                    continue;
                                }

                                // Each group becomes a ul/li pair holding a toggle anchor whose
                                // href "#"+Id targets the inner list with that id; for example, Id
                                // 7 gives href "#7" and id "7".
                                specColumn.OpenElement(80, "ul");
                                specColumn.AddAttribute(81, "class", "list-group");
                                specColumn.OpenElement(82, "li");
                                specColumn.AddAttribute(83, "class", "list-group-item");

                                specColumn.OpenElement(84, "a");
                                specColumn.AddAttribute(85, "href", "#" + group.Id.ToString());
                                specColumn.AddAttribute(86, "data-bs-toggle", "collapse");
                                specColumn.AddAttribute(87, "role", "button");
                                // The group starts collapsed: aria-expanded is false and the inner
                                // list carries the "collapse" class.
                                specColumn.AddAttribute(88, "aria-expanded", "false");
                                specColumn.AddAttribute(89, "aria-controls", group.Id);
                                specColumn.AddAttribute(90, "class", "dropdown-toggle btn");
                                specColumn.AddContent(91, group.Name);
                                specColumn.CloseElement();

                                // A group without entries renders only its header anchor.
                                if (group.Entries != null && group.Entries.Any())
                                {
                                    specColumn.OpenElement(92, "ul");
                                    specColumn.AddAttribute(93, "class", "collapse list-unstyled");
                                    specColumn.AddAttribute(94, "id", group.Id);
                                    // Entries render in ascending Priority order, and invisible
                                    // ones are skipped.
                                    foreach (var entry in group.Entries.OrderBy(e => e.Priority))
                                    {
                                        if (!entry.IsVisible)
                                        {
                                            continue;
                                        }

                                        specColumn.OpenElement(95, "li");
                                        specColumn.AddAttribute(96, "class", "list-group-item");
                                        specColumn.OpenElement(97, "b");
                                        specColumn.AddContent(98, entry.Name);
                                        specColumn.CloseElement();
                                        // Inserted as raw markup between the bold name and the
                                        // value.
                                        specColumn.AddMarkupContent(99, ":\r\n");
                                        // Matched by exact type name. Hyperlink values go through
                                        // the sanitizer's default rules and are then wrapped in
                                        // MarkupString so their HTML renders. Other values use
                                        // AddContent, which encodes them as text.
                                        if (entry.Type.Name == "Hyperlink")
                                        {
                                            specColumn.AddContent(100, (MarkupString)Sanitizer.Sanitize(entry.Value));
                                        }
                                        else
                                        {
                                            specColumn.AddContent(101, entry.Value);
                                        }
                                        // Closes the entry li.
                                        specColumn.CloseElement();
                                    }
                                    // Closes the inner collapsible list.
                                    specColumn.CloseElement();
                                }

                                // Closes the group's li and then its outer ul.
                                specColumn.CloseElement();
                                specColumn.CloseElement();
                            }
                        }
                    }
                    // Closes the MachinePakSpecs div, whether or not a spec was loaded.
                    specColumn.CloseElement();
                }));
                row.CloseComponent();
            }));
            // Closes the RadzenRow and the four divs of the detail section.
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
