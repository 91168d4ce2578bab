/*
 * Shows a fixed notice, anchored to the htmlButton element, saying the item is withdrawn from new
 * projects; ShowTooltip opens it and HideTooltip closes it through the injected TooltipService.
 */
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;

namespace TORVOTEC.WEB.Components
{
    public partial class MachinePakObsolete
    {
        [Inject]
        private TooltipService tooltipService { get; set; }

        [Parameter]
        public bool IsObsolete { get; set; } = false;
        private ElementReference htmlButton { get; set; }

        private void ShowTooltip()
        {
            // A duration of int.MaxValue stops the tooltip closing on a timer, so it stays open
            // until Close is called.
            TooltipOptions options = new() { Duration = int.MaxValue, };

            string text = "This item is no longer available for new projects.<br>It will remain accessible in existing projects until deleted.";

            tooltipService.Open(htmlButton, text, options);
        }

        private void HideTooltip()
        {
            tooltipService.Close();
        }
    }
}
