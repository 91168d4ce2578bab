/*
 * Shows a sortable, paged grid of MachinePakData limited to items whose CategoryPrimary is 496,
 * with a search bar that narrows it. OnInitializedAsync loads the list once into rawAssets.
 * OnSearchChanged sets filteredAssets to the matching rows, or back to null, and the grid binds to
 * filteredAssets when it is set and to rawAssets otherwise. Both are lazy Where queries, so each
 * render enumerates them again. The footers compare the grid's current view with the unfiltered
 * total.
 */
using System.Collections.Generic;
using System.Linq;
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
    [Route("/equipments")]
    public class Table : ComponentBase
    {
        [Inject] private EquipmentUtils EquipmentUtils { get; set; }
		/// <summary>
		/// Null means no search is active; BuildRenderTree then falls back to rawAssets.
		/// </summary>
		private IEnumerable<MachinePakData> filteredAssets;
		/// <summary>
		/// Starts empty so a render before loading completes binds the grid to no rows.
		/// </summary>
		private IEnumerable<MachinePakData> rawAssets = Enumerable.Empty<MachinePakData>();
		/// <summary>
		/// Replaced by the rendered grid through the reference capture; the name footer reads its
		/// View.
		/// </summary>
		RadzenDataGrid<MachinePakData> assetsGrid = new RadzenDataGrid<MachinePakData>();
		private void OnSearchChanged(string searchValue)
		{
			// An empty or null term clears the filter, as after the search box is emptied.
			if (!string.IsNullOrEmpty(searchValue))
			{
				// InvariantCultureIgnoreCase makes "pump" match "Pump"; a row is kept if any of
				// the three names contains the term.
				filteredAssets = rawAssets.Where(x => x.MachineName.Contains(searchValue, System.StringComparison.InvariantCultureIgnoreCase) || x.PrimaryCategoryData.Name.Contains(searchValue, System.StringComparison.InvariantCultureIgnoreCase) || x.SecondaryCategoryData.Name.Contains(searchValue, System.StringComparison.InvariantCultureIgnoreCase));
			}
			else
			{
				filteredAssets = null;
			}
		}

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();
			
			var machineDataList = await EquipmentUtils.GetMachinePakDatas();

			// Deferred query: it runs against machineDataList each time rawAssets is enumerated.
			rawAssets = machineDataList.Where(x => x.CategoryPrimary == 496);
			
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<PageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "List of assets available from the public library")));
			builder.CloseComponent();

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "id", "Table");

			builder.OpenComponent<SearchBar>(5);
			// With this as receiver, the callback re-renders the page after OnSearchChanged, which
			// pushes the new Data to the grid.
			builder.AddComponentParameter(6, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearchChanged));
			builder.AddComponentParameter(7, "SearchScopeTitle", "Search on Fabrikam equipments");
			builder.CloseComponent();

			builder.OpenComponent<RadzenStack>(8);
			builder.AddComponentParameter(9, "Gap", "2rem");
			builder.AddAttribute(10, "ChildContent", (RenderFragment)(stack =>
			{
				stack.OpenComponent<RadzenDataGrid<MachinePakData>>(11);
				stack.AddComponentParameter(12, "AllowPaging", true);
				stack.AddComponentParameter(13, "AllowSorting", true);
				stack.AddComponentParameter(14, "Data", filteredAssets ?? rawAssets);
				stack.AddComponentParameter(15, "PageSize", 20);
				stack.AddAttribute(16, "Columns", (RenderFragment)BuildColumns);
				stack.AddComponentReferenceCapture(17, value => assetsGrid = (RadzenDataGrid<MachinePakData>)value);
				stack.CloseComponent();
			}));
			builder.CloseComponent();

			builder.CloseElement();
		}

		private void BuildColumns(RenderTreeBuilder columns)
		{
			columns.OpenComponent<RadzenDataGridColumn<MachinePakData>>(0);
			columns.AddComponentParameter(1, "Property", "MachineId");
			columns.AddComponentParameter(2, "Title", "Id");
			columns.AddComponentParameter(3, "Frozen", true);
			columns.AddComponentParameter(4, "Width", "80px");
			columns.CloseComponent();

			columns.OpenComponent<RadzenDataGridColumn<MachinePakData>>(5);
			columns.AddComponentParameter(6, "Property", "MachineName");
			columns.AddComponentParameter(7, "Title", "Asset name");
			columns.AddAttribute(8, "FooterTemplate", (RenderFragment)(footer =>
			{
				footer.AddMarkupContent(9, "Displayed assets: ");
				footer.OpenElement(10, "b");
				// Counts the grid's current view, which follows the search filter, while the
				// figure after "of" counts every loaded asset.
				footer.AddContent(11, assetsGrid.View.Count());
				footer.CloseElement();
				footer.AddContent(12, " of ");
				footer.OpenElement(13, "b");
				footer.AddContent(14, rawAssets.Count());
				footer.CloseElement();
			}));
			columns.CloseComponent();

			columns.OpenComponent<RadzenDataGridColumn<MachinePakData>>(15);
			// The cell text comes from Template; sorting and filtering use the size in bytes.
			columns.AddComponentParameter(16, "Property", "MachinePakSize");
			columns.AddComponentParameter(17, "Title", "Size");
			columns.AddComponentParameter(18, "TextAlign", TextAlign.Right);
			columns.AddAttribute(19, "Template", (RenderFragment<MachinePakData>)(asset => cell =>
				cell.AddContent(20, (MarkupString)asset.MachinePakSize.ToSizeString(true))));
			columns.AddAttribute(21, "FooterTemplate", (RenderFragment)(footer =>
			{
				footer.AddMarkupContent(22, "Total ");
				// Sums MachinePakSize over rawAssets, so the total ignores the search filter.
				footer.AddContent(23, (MarkupString)rawAssets.Sum(x => x.MachinePakSize).ToSizeString(true));
			}));
			columns.CloseComponent();

			columns.OpenComponent<RadzenDataGridColumn<MachinePakData>>(24);
			columns.AddComponentParameter(25, "Property", "PrimaryCategoryData.Name");
			columns.AddComponentParameter(26, "Title", "Primary category");
			columns.CloseComponent();

			columns.OpenComponent<RadzenDataGridColumn<MachinePakData>>(27);
			columns.AddComponentParameter(28, "Property", "SecondaryCategoryData.Name");
			columns.AddComponentParameter(29, "Title", "Secondary category");
			columns.CloseComponent();
		}

	}
}
