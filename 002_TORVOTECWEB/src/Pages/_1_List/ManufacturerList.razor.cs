/*
 * Builds a page listing manufacturers grouped by the upper-cased first letter of their names, with
 * a letter index that jumps to each group. OnInitializedAsync fills DataDictionary from
 * BreadcrumbUtils, then hides the spinner. BuildRenderTree reads that dictionary twice: once for
 * the index links and once for the per-letter sections. The shared "Directory" + letter text ties
 * each link to its heading. The toolbar search box hands its input to the home page as a query
 * parameter instead of filtering this list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Components;
using Radzen;
using Radzen.Blazor;

namespace TORVOTEC.WEB.Pages._1_List
{
    [Route("/Manufacturers")]
    public class ManufacturerList : ComponentBase
    {
        [Inject] private BreadcrumbUtils BreadcrumbUtils { get; set; }
        [Inject] private CollectionUtils CollectionUtils { get; set; }

        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Starts true so the spinner shows during the first render, which can happen before
        /// loading finishes; OnInitializedAsync sets it false once every manufacturer is grouped.
        /// </summary>
        private bool SpinnerVisibility { get; set; } = true;

        /// <summary>
        /// Maps a one-character upper-case key to the manufacturers whose names start with it, kept
        /// in the order the loader returned them; for example "acme" and "Apex" both land in the
        /// list under "A".
        /// </summary>
        private readonly Dictionary<string, List<BaseData>> DataDictionary = new();
        /// <summary>
        /// Used as the heading, the second breadcrumb and the path in the index links, so it must
        /// stay equal to the route segment for those links to point back at this page.
        /// </summary>
        private readonly string BaseName = "Manufacturers";

        protected override async Task OnInitializedAsync()
        {
            foreach (var manufacturer in await BreadcrumbUtils.GetManufacturers())
            {
                // Upper-casing merges lower- and upper-case initials into one key; ToUpper uses
                // the current culture.
                string firstLetter = manufacturer.Name.Substring(0, 1).ToUpper();

                if (DataDictionary.TryGetValue(firstLetter, out var existingList))
                {
                    // Dont need to recreate the list, just add the element in the correct spot
                    existingList.Add(manufacturer);
                }
                else
                {
                    // Create a new list in the dictionary of objects
                    DataDictionary.Add(firstLetter, new List<BaseData>(1) {manufacturer});
                }
            }

            // Set only after the loop so the spinner stays visible until the dictionary is
            // complete; the framework re-renders once this method returns.
            SpinnerVisibility = false;
        }


        /// <summary>
        /// Sends the search term to the root page as its SearchFilter query parameter rather than
        /// filtering the manufacturers here.
        /// </summary>
        private async Task OnSearchChanged(string searchValue)
        {

            NavigationManager.NavigateTo(NavigationManager.GetUriWithQueryParameters("/",
                new Dictionary<string, object>()
                    {{"SearchFilter", searchValue}}));
            // Only keeps the method awaitable so it fits the EventCallback<string> built for the
            // search bar.
            await Task.CompletedTask;

        }

        /// <summary>
        /// Emits the title, the toolbar, the manufacturer panel and finally the spinner; every Open
        /// call must be matched by a Close call in reverse order, or the nesting breaks.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "List of our many partners")));
            builder.CloseComponent();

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
            builder.AddComponentParameter(14, "JustifyContent", JustifyContent.Start);
            builder.AddComponentParameter(15, "AlignItems", AlignItems.Center);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildToolbarRow);
            builder.CloseComponent();
            // Closes formal-container, col-12, row, container-fluid and the Toolbar div, innermost
            // first.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "id", "ManufacturerList");
            builder.AddAttribute(19, "class", "container-fluid");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-12");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "formal-container");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "ManufacturerPanel shadow");

            builder.OpenComponent<RadzenStack>(28);
            builder.AddComponentParameter(29, "class", "ManufacturerHeader");
            builder.AddComponentParameter(30, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(31, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(32, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenText>(34);
                header.AddComponentParameter(35, "TextStyle", TextStyle.H2);
                header.AddComponentParameter(36, "Text", BaseName);
                header.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "ManufacturerDirectory");
            // One anchor per key in dictionary enumeration order; nothing here sorts the letters.
            foreach (var letter in DataDictionary.Keys)
            {
                builder.OpenElement(39, "a");
                // For key "A" this gives "/Manufacturers#DirectoryA", matching the id of the "A"
                // heading written below.
                builder.AddAttribute(40, "href", "/" + BaseName + "#Directory" + letter);
                builder.AddContent(41, letter);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Walks the keys a second time, so each heading and selector lines up with an index
            // link.
            foreach (var letter in DataDictionary.Keys)
            {
                // The key comes from Keys, so the lookup always finds a list.
                DataDictionary.TryGetValue(letter, out var entries);

                builder.OpenElement(42, "h3");
                builder.AddAttribute(43, "id", "Directory" + letter);
                builder.AddContent(44, letter);
                builder.CloseElement();

                builder.OpenComponent<BreadcrumbSelector>(45);
                builder.AddComponentParameter(46, "class", "unselectable");
                builder.AddComponentParameter(47, "QueryString", "ManufacturerFilter");
                builder.AddComponentParameter(48, "DataList", entries);
                builder.AddComponentParameter(49, "ShowText", false);
                builder.AddComponentParameter(50, "Shadow", true);
                builder.AddComponentParameter(51, "HoverAnimation", BreadcrumbSelector.AnimationType.ScaleCard);
                builder.AddComponentParameter(52, "RowsArg", int.MaxValue);
                builder.CloseComponent();
            }

            // Closes ManufacturerPanel, formal-container, col-12, row and the ManufacturerList
            // div, innermost first.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Placed after the panel and driven by SpinnerVisibility, so it shows only until
            // loading completes.
            builder.OpenComponent<SpinnerEndOfPage>(53);
            builder.AddComponentParameter(54, "Visibility", SpinnerVisibility);
            builder.CloseComponent();
        }

        /// <summary>
        /// Fills the toolbar row with two columns: breadcrumbs to the home page and this page, then
        /// the search bar.
        /// </summary>
        private void BuildToolbarRow(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddComponentParameter(1, "Size", 12);
            // Full width, 12 of 12, on the narrowest screens, and four of twelve from the SM
            // breakpoint up.
            row.AddComponentParameter(2, "SizeSM", 4);
            row.AddComponentParameter(3, "OffsetSM", 0);
            row.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenBreadCrumb>(5);
                column.AddAttribute(6, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<RadzenBreadCrumbItem>(7);
                    crumbs.AddComponentParameter(8, "Path", "/");
                    crumbs.AddComponentParameter(9, "Text", "Home");
                    crumbs.CloseComponent();

                    crumbs.OpenComponent<RadzenBreadCrumbItem>(10);
                    crumbs.AddComponentParameter(11, "Path", "/" + BaseName);
                    crumbs.AddComponentParameter(12, "Text", BaseName);
                    crumbs.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(13);
            row.AddComponentParameter(14, "Size", 12);
            row.AddComponentParameter(15, "SizeSM", 4);
            row.AddComponentParameter(16, "OffsetSM", 0);
            row.AddAttribute(17, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<SearchBarSimple>(18);
                // Creating the callback with this as receiver re-renders the page after
                // OnSearchChanged runs.
                column.AddComponentParameter(19, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearchChanged));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

    }
}
