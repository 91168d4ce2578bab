using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using TORVOTEC.DAL;

namespace TORVOTEC.WEB.Components
{
    public partial class Toast: IDisposable
    {
        [Inject] ToastUtils ToastUtils { get; set; }

        string MessageContent { get; set; } = string.Empty;
        string MessageType { get; set; } = "success";
        enum MessageStatus
        {
            None = 0,
            Shown,
            Dismissed
        }
        MessageStatus DisplayStatus { get; set; }

        string ToastClass => DisplayStatus switch
        {
            MessageStatus.None => "",
            MessageStatus.Shown => "toast-show",
            MessageStatus.Dismissed => "toast-hide",
            _ => "toast-unknown"
        };

        /// <summary>
        /// Unrecognised type strings fall back to the default style instead of failing.
        /// </summary>
        string MessageTypeClass => MessageType switch
        {
            "success" => "toast-message-success",
            "failure" => "toast-message-failure",
            "alert" => "toast-message-alert",
            "warning" => "toast-message-warning",
            _ => "toast-message-default"
        };

        //Methods

        protected override void OnInitialized()
        {
            ToastUtils.OnShow += ShowToast;
            ToastUtils.OnHide += HideMessage;
        }

        /// <summary>
        /// Counts the toasts shown, so a delay hides its own toast only, not a newer one.
        /// </summary>
        int ShownCount { get; set; }

        /// <summary>
        /// Runs from an event, so it is async void and cannot be awaited.
        /// </summary>
        async void ShowToast(string message, string type, int dismissAfter)
        {
            var shown = ++ShownCount;
            MessageContent = message;
            MessageType = type;
            DisplayStatus = MessageStatus.Shown;
            // Marshals the render onto the component's dispatcher, since the event may be raised
            // outside it.
            await InvokeAsync(StateHasChanged);

            // 2147483 seconds times 1000 is 2147483000 ms, just under int.MaxValue, so the
            // multiplication below cannot overflow.
            if (dismissAfter > 0 && dismissAfter < 2147483) //Don't set too high, will overflow milliseconds
            {
                await Task.Delay(dismissAfter * 1000);
                if (shown == ShownCount)
                {
                    HideMessage();
                }
            }
        }

        async void HideMessage()
        {
            DisplayStatus = MessageStatus.Dismissed;

            // Event only gets called outside the main context, explicitly state we are using ui thread.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Unsubscribes both handlers so the injected ToastUtils does not keep this component alive
        /// after removal.
        /// </summary>
        public void Dispose()
        {
            ToastUtils.OnShow -= ShowToast;
            ToastUtils.OnHide -= HideMessage;
        }
    }
}
