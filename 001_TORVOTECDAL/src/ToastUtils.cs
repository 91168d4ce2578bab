namespace TORVOTEC.DAL;

/// <summary>
/// raises the toast messages that the Toast component shows
/// </summary>
public sealed class ToastUtils
{
    /// <summary>
    /// message, type ("success" or "failure") and the seconds after which the toast is dismissed
    /// </summary>
    public event Action<string, string, int>? OnShow;

    public event Action? OnHide;

    public void ShowSuccess(string message, int seconds)
    {
        OnShow?.Invoke(message, "success", seconds);
    }

    public void ShowError(string message, int seconds)
    {
        OnShow?.Invoke(message, "failure", seconds);
    }
}
