/*
 * Shows a search box with a live preview drawn from the categories, industries and manufacturers
 * loaded at startup. Typing runs HandleInput, which filters the preview. On key-up, the text box
 * value is either submitted through OnSearch or, on Escape, the value and preview are cleared and
 * focus moves to the submit button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using TORVOTEC.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TORVOTEC.WEB.Components
{
    public partial class SearchBarSimple
    {
        [Parameter] public EventCallback<string> OnSearch { get; set; }
        [Parameter] public string SearchValue { get; set; } = string.Empty;
        private ElementReference SubmitButton { get; set; }
        [Inject] private BreadcrumbUtils BreadcrumbUtils { get; set; }
        /// <summary>
        /// Filled once in OnInitializedAsync, and every preview filters this list.
        /// </summary>
        private List<SearchableData> SearchableList = new();
        private IEnumerable<SearchableData> FilteredList = Array.Empty<SearchableData>();
        private InputText InputTextBox { get; set; } = new();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Groups are appended in load order and each is sorted only within itself, so a
            // manufacturer named A still follows a category named Z. DistinctBy keeps the first
            // item for each name.
            var categories = await BreadcrumbUtils.GetCategories();
            SearchableList.AddRange(categories
                .DistinctBy(x => x.Name)
                .Select(x => new SearchableData(x, "Category"))
                .OrderBy(x => x.Name)
                );

            var industries = await BreadcrumbUtils.GetIndustries();
            SearchableList.AddRange(industries
                .DistinctBy(x => x.Name)
                .Select(x => new SearchableData(x, "Inductry"))
                .OrderBy(x => x.Name)
                );

            var manufacturers = await BreadcrumbUtils.GetManufacturers();
            SearchableList.AddRange(manufacturers
                .DistinctBy(x => x.Name)
                .Select(x => new SearchableData(x, "Manufacturer"))
                .OrderBy(x => x.Name)
                );
        }

        private async Task TriggerSearch()
        {
            await OnSearch.InvokeAsync(SearchValue);
        }

        private async Task FilterSearchPreview(string searchValue)
        {
            // Empty text empties the preview rather than matching every entry.
            if (string.IsNullOrEmpty(searchValue))
                FilteredList = await Task.FromResult(Enumerable.Empty<SearchableData>());
            else
                FilteredList = SearchableList
                    .Where(x => x.Name.Contains(searchValue, StringComparison.InvariantCultureIgnoreCase))
                    .ToArray();
        }

        private async Task HandleInputKeyUp(KeyboardEventArgs e)
        {
            // Only a key-up with no Key value submits, and only when the text box holds text. Any
            // key other than Escape is ignored.
            if (string.IsNullOrEmpty(e.Key))
            {
                if (!string.IsNullOrEmpty(InputTextBox.Value))
                {
                    SearchValue = InputTextBox.Value;
                    await TriggerSearch();
                }
            }
            else if (e.Key == "Escape")
            {
                SearchValue = string.Empty;
                await FilterSearchPreview(string.Empty);
                await SubmitButton.FocusAsync();
            }
        }

        private async Task HandleInput(ChangeEventArgs e)
        {
            await FilterSearchPreview((string)(e.Value ?? string.Empty));
        }
    }
}
