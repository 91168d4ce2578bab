/*
 * Builds the link and visibility for a breadcrumb entry that shows the current filter: the link is
 * the base URI with Filter set as the query value named by QueryString, and the entry shows only
 * for a non-blank Filter.
 */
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

        /// <summary>
        /// Example: QueryString "q" and Filter "a&amp;b" give the base URI followed by ?q=a%26b.
        /// </summary>
        private string GetPath
        {
            get
            {
                // Filter is escaped as a query value, so characters such as '&' or '=' stay in it.
                return HttpUtility.UrlPathEncode($"{NavigationManager.BaseUri}?{QueryString}={HttpUtility.UrlEncode(Filter)}");
            }
        }

        private bool IsVisible
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Filter);
            }
        }
    }
}
