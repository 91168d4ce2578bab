using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;
using System.Web;

namespace TORVOTEC.WEB.Components
{
    public partial class BreadcrumbCarret
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Parameter]
        public string Filter { get; set; } = string.Empty;

        [Parameter]
        public required string QueryString { get; set; }

        private string GetPath
        {
            get
            {
                // Filter is inserted unescaped before path encoding, so reserved query characters
                // in it such as '&' or '=' are not escaped.
                return HttpUtility.UrlPathEncode($"{NavigationManager.BaseUri}?{QueryString}={Filter}");
            }
        }

        private bool IsVisible
        {
            get
            {
                // Hidden for empty or whitespace filters, the same test BreadcrumbSelector uses to
                // decide whether to render its tiles.
                return !string.IsNullOrWhiteSpace(Filter);
            }
        }
    }
}
