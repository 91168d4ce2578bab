/*
 * Renders a virtualized list of MachinePakData in which only items near the viewport are created,
 * each drawn by VirtualItem. As the user scrolls, Virtualize asks LoadEquipmentList for a window
 * of items. That method forwards the request to EquipmentUtils along with a selector on MachineId.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using TORVOTEC.DAL;

namespace TORVOTEC.WEB.Pages._1_List
{
    [Route("/instance")]
    public class VirtualList : ComponentBase
    {
        [Inject] private EquipmentUtils EquipmentUtils { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Virtualize passes the start index and count it needs; the result carries those items
        /// plus the total count that sizes the scroll area.
        /// </summary>
        private async ValueTask<ItemsProviderResult<MachinePakData>> LoadEquipmentList(
            ItemsProviderRequest request)
        {
            return await EquipmentUtils.GetMachinePakDatas(request, x => x.MachineId);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "List of assets available from your instance library")));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<h1>Assets managed by your company</h1>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "VirtualList");
            builder.AddAttribute(6, "class", "row");
            // A tabindex of -1 lets script focus the div but keeps it out of the tab order.
            builder.AddAttribute(7, "tabindex", "-1");

            builder.OpenComponent<Virtualize<MachinePakData>>(8);
            builder.AddComponentParameter(9, "ItemsProvider", new ItemsProviderDelegate<MachinePakData>(LoadEquipmentList));
            // Estimated item height in pixels, used to work out how many items fit in view;
            // OverscanCount adds 10 items beyond the visible ones.
            builder.AddComponentParameter(10, "ItemSize", 415f);
            builder.AddComponentParameter(11, "OverscanCount", 10);
            builder.AddAttribute(12, "ItemContent", (RenderFragment<MachinePakData>)(item => itemBuilder =>
            {
                itemBuilder.OpenComponent<VirtualItem>(13);
                itemBuilder.AddComponentParameter(14, "MachinePak", item);
                itemBuilder.CloseComponent();
            }));
            builder.AddAttribute(15, "EmptyContent", (RenderFragment)(empty => empty.AddMarkupContent(16, "<p>Loading...</p>")));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
