/*
 * Tracks whether a machine pak is in any listed collection and adds it to or removes it from the
 * primary collection. On each parameter set it gathers the equipment ids from every collection
 * that CollectionUtils lists and checks them for MachineId. Add and remove set the flag directly
 * without listing the collections again.
 */
using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;
using Radzen;
using Radzen.Blazor;

namespace TORVOTEC.WEB.Components
{
    public partial class CollectionInteraction
    {
        [Inject]
        private CollectionUtils CollectionUtils { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Parameter]
        public required MachinePakData MachinePakData { get; set; }
        private bool IsInsideCollection { get; set; }
        protected async override Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // With no MachinePakData, IsInsideCollection keeps its previous value.
            if (MachinePakData is not null)
            {
                List<int> ids = (await CollectionUtils.ListCollection()).SelectMany(x => x.GetEquipmentIds()).ToList();
                IsInsideCollection = ids.Any(x => x == MachinePakData.MachineId);
            }
        }

        private async Task AddToPrimaryCollection()
        {
            await CollectionUtils.AddToPrimaryCollection(MachinePakData);
            IsInsideCollection = true;
        }

        private async Task RemoveFromPrimaryCollection()
        {
            await CollectionUtils.RemoveFromPrimaryCollection(MachinePakData);
            IsInsideCollection = false;
        }
    }
}
