/*
 * Loads the details for the manufacturer passed in by the parent once, when the component
 * initializes, and keeps them for rendering.
 */
using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;
using System;
using System.Threading.Tasks;

namespace TORVOTEC.WEB.Components
{
    public partial class ManufacturerBanner
    {
        [Parameter] public required ManufacturerData ManufacturerData { get; set; }
        [Inject] private BreadcrumbUtils BreadcrumbUtils { get; set; }
        private ManufacturerInfo ManufacturerInfo;
        protected override async Task OnInitializedAsync()
        {
            // ManufacturerData must be set before initialization, because its Id keys the lookup.
            ManufacturerInfo = await BreadcrumbUtils.GetManufacturerInfo(ManufacturerData.Id);
        }
    }
}
