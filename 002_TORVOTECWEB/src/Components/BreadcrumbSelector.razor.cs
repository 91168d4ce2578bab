/*
 * Renders a titled grid of items, each linking to "/" with its unique name set as the query value
 * named by QueryString. Whenever parameters are set, the row count, column offset and item count
 * are copied into the WidthUpdatable base's Rows, ColumnOffset and Records. The base's Take value
 * then decides which of the view-all and view-less controls is hidden.
 */
using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;
using TORVOTEC.WEB.Abstract;
using Radzen;
using Radzen.Blazor;

namespace TORVOTEC.WEB.Components
{
    public partial class BreadcrumbSelector : WidthUpdatable
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        // Controls
        [Parameter]
        public required string QueryString { get; set; }

        [Parameter]
        public required bool ShowText { get; set; }

        [Parameter]
        public int ColOffset { get; set; }

        [Parameter]
        public bool Shadow { get; set; }

        [Parameter]
        public string Title { get; set; } = string.Empty;

        [Parameter]
        public string TitleLink { get; set; } = string.Empty;

        [Parameter]
        public string Filter { get; set; } = string.Empty;

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public AnimationType HoverAnimation { get; set; } = AnimationType.None;
        public enum AnimationType
        {
            None,
            BackGroundMovement,
            ScaleCard,
            BackGroundColor,
            GrayScale
        }

        // Props
        [Parameter]
        public int RowsArg { get; set; } = 1;

        [Parameter]
        public IEnumerable<BaseData> DataList { get; set; } = [];

        [Parameter]
        public AlignItems AlignItems { get; set; } = AlignItems.Center;

        [Parameter]
        public JustifyContent JustifyContent { get; set; } = JustifyContent.Center;

        /// <summary>
        /// Rows, ColumnOffset and Records are refreshed from the parameters on every update, before
        /// the base override runs.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            Rows = RowsArg;
            ColumnOffset = ColOffset;
            Records = DataList.Count();
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// The query is built on "/" rather than the current page, so the current page's query
        /// values are not carried over; QueryString "brand" and UniqueName "abc" give a link to "/"
        /// with brand=abc.
        /// </summary>
        private string GetUrl(BaseData baseData)
        {
            // Add page param:
            Dictionary<string, object?> queryParameters = new()
            {
                { QueryString, baseData.UniqueName }
            };
            return NavigationManager.GetUriWithQueryParameters("/", queryParameters);
        }

        /// <summary>
        /// Example: ScaleCard with Shadow set gives "ScaleCard pastille shadow"; the enum name
        /// itself is used as a CSS class.
        /// </summary>
        private string GetClass()
        {
            var classes = new List<string>(2) { HoverAnimation.ToString(), "pastille" };
            if (Shadow)
            {
                classes.Add("shadow");
            }
            return string.Join(' ', classes);
        }

        private string ViewAllStyle
        {
            get
            {
                // View all is shown only when Take is limited and below the item count: Take 6
                // with 10 items shows it, Take 6 with 4 items hides it.
                if (Take != int.MaxValue && Take < DataList.Count())
                {
                    return string.Empty;
                }
                else
                {
                    return "display:none";
                }
            }
        }

        private string ViewLessStyle
        {
            get
            {
                // View less is shown only when Take is int.MaxValue, so at most one of the two
                // controls is visible, and both are hidden when a limited Take already covers
                // every item.
                if (Take != int.MaxValue)
                {
                    return "display:none";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private string TitleText
        {
            get
            {
                // Example: Title "Brands" with three items gives "Brands (3)"; DataList is
                // enumerated again on each read.
                return $"{Title} ({DataList.Count()})";
            }
        }
    }
}
