/*
 * Sends the current search text to the parent through a callback, while the parent supplies the
 * scope title, the placeholder and the starting value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace TORVOTEC.WEB.Components
{
    public partial class SearchBar
    {
        [Parameter] public EventCallback<string> OnSearch { get; set; }
        [Parameter] public string SearchScopeTitle { get; set; } = string.Empty;
        [Parameter] public string Placeholder { get; set; } = string.Empty;
        [Parameter] public string SearchValue { get; set; } = string.Empty;

        private async Task TriggerSearch()
        {
            // SearchValue is passed as it stands, so an empty string is still sent to the parent.
            await OnSearch.InvokeAsync(SearchValue);
        }
    }
}
