/*
 * Sizes a paged grid to the browser breakpoint for Blazor components. It subscribes to
 * BreakPointChanged on initialization and unsubscribes on dispose, and each parameter set also
 * reads the current breakpoint. Take is recomputed from Columns, Rows and Records unless ViewAll
 * has set it to int.MaxValue.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using TORVOTEC.DAL;

namespace TORVOTEC.WEB.Abstract
{
    public abstract class WidthUpdatable : ComponentBase, IDisposable
    {
        [Inject] private BrowserUtils BrowserUtils { get; set; }

        protected int Columns { get; set; } = 1; // If columns it too small (e.g. 0) - Divide by zero errors will ensue.
        protected int Rows { get; set; } = 1;

        protected int ColumnOffset { get; set; }

        protected int Records { get; set; }

        protected int Take { get; private set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            BrowserUtils.BreakPointChanged += BrowserWidthUpdate;
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // An int.MaxValue row or column count means show everything: reset it to 1 and switch
            // Take to view-all.
            if (Rows == int.MaxValue)
            {
                Rows = 1;
                ViewAll();
            }

            if (Columns == int.MaxValue)
            {
                Columns = 1;
                ViewAll();

            }

            BrowserWidthUpdate(this, await BrowserUtils.GetBreakpoint());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                BrowserUtils.BreakPointChanged -= BrowserWidthUpdate;
            }
        }

        private void BrowserWidthUpdate (object sender, int breakpoint)
        {
            var columns = Columns;
            var take = Take;
            // Clamped to at least 1 so Columns * Rows is never zero.
            Columns = int.Max(breakpoint + ColumnOffset, 1);

            if (Take != int.MaxValue)
            {
                // Records that fit within 1.5 pages are all shown: 3 columns by 2 rows gives a
                // threshold of 9, so 8 records take 8 but 10 records take 6.
                if (Records > 0 && Records <= (Columns * Rows * 1.5))
                {
                    Take = Records;
                }
                else
                {
                    Take = Columns * Rows;
                }
            }

            // Redraw only when Take or Columns differ from the values saved before the update.
            if (take != Take || columns != Columns)
            {
                StateHasChanged();
            }
        }

        protected void ViewAll ()
        {
            // BrowserWidthUpdate keeps this value until ViewLess restores a page size.
            Take = int.MaxValue;
        }

        protected void ViewLess ()
        {
            Take = Columns * Rows;
        }
    }
}
