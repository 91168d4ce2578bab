/*
 * Opens a Radzen dialog with one text box and Ok/Cancel buttons, and returns a ModalResult with a
 * commit flag and the entered text. ShowInlineDialog builds the dialog content inline and captures
 * the text box into a field. Commit and Discard read that field and close the dialog with the flag
 * set to true or false. DialogService must already be injected, which requires the component to
 * have been rendered before ShowInlineDialog is called.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TORVOTEC.DAL;
using Radzen;
using Radzen.Blazor;
using System;
using System.Threading.Tasks;

namespace TORVOTEC.WEB.Pages._4_Collections
{
    public class EditTextDialog : ComponentBase
    {
        [Inject]
        private DialogService DialogService { get; set; } = null!;
        [Parameter]
        public string FormPlaceholder { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an unattached instance and is replaced by the reference capture when the
        /// dialog renders; Commit and Discard read its Value.
        /// </summary>
        RadzenTextBox textBox = new();
        public async Task<ModalResult?> ShowInlineDialog(string formTitle, string formValue)
        {
            // Without injection, this logs a message and returns null instead of opening a dialog.
            if (DialogService == null)
            {
                Console.WriteLine("Null injected service: DialogService. Did you declare this components as a child fragment before using it?");
                return null;
            }

            var result = await DialogService.OpenAsync(formTitle, ds => builder =>
            {
                builder.OpenComponent<RadzenStack>(0);
                builder.AddAttribute(1, "Gap", "1.5rem");
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<RadzenTextBox>(3);
                    content.AddAttribute(4, "id", "collectionName");
                    content.AddAttribute(5, "Placeholder", FormPlaceholder);
                    // The box starts with formValue, and the entered text is later read through
                    // the captured reference.
                    content.AddAttribute(6, "Value", formValue);
                    content.AddComponentReferenceCapture(7, component => textBox = (RadzenTextBox)component);
                    content.CloseComponent();

                    content.OpenComponent<RadzenStack>(8);
                    content.AddAttribute(9, "Orientation", Orientation.Horizontal);
                    content.AddAttribute(10, "Gap", "0.5rem");
                    content.AddAttribute(11, "AlignItems", AlignItems.Center);
                    content.AddAttribute(12, "JustifyContent", JustifyContent.SpaceBetween);
                    content.AddAttribute(13, "ChildContent", (RenderFragment)(footer =>
                    {
                        footer.OpenComponent<RadzenStack>(14);
                        footer.AddAttribute(15, "Orientation", Orientation.Horizontal);
                        footer.AddAttribute(16, "JustifyContent", JustifyContent.Center);
                        footer.AddAttribute(17, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenButton>(18);
                            buttons.AddAttribute(19, "Text", "Ok");
                            // Both callbacks use this component as receiver: Ok calls Commit and
                            // Cancel calls Discard.
                            buttons.AddAttribute(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Commit));
                            buttons.AddAttribute(21, "Style", "width: 80px;");
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(22);
                            buttons.AddAttribute(23, "Text", "Cancel");
                            buttons.AddAttribute(24, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Discard));
                            buttons.AddAttribute(25, "ButtonStyle", ButtonStyle.Light);
                            buttons.CloseComponent();
                        }));
                        footer.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                builder.CloseComponent();
            });
            // OpenAsync yields the object passed to DialogService.Close, here the ModalResult
            // built by Commit or Discard.
            return (ModalResult)result;
        }

        private void Commit()
        {
            DialogService.Close(new ModalResult(true, textBox.Value));
        }

        private void Discard()
        {
            // Still carries the text box value, but with the flag false so callers can tell a
            // cancel from a commit.
            DialogService.Close(new ModalResult(false, textBox.Value));
        }
    }
}
