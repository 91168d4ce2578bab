/*
 * Turns the Visibility flag into an inline CSS visibility style, so the hidden spinner still keeps
 * its space in the layout.
 */
using Radzen;
using Microsoft.AspNetCore.Components;
namespace TORVOTEC.WEB.Components
{
    public partial class SpinnerEndOfPage : ComponentBase
    {
        [Parameter]
        public bool Visibility { get; set; } = false;

        private string GetVisibilityClass()
        {
            if (Visibility == false)
            {
                return "visibility:hidden;";
            }

            return "visibility:visible;";
        }
    }
}
