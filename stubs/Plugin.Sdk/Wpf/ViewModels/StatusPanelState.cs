// Заглушка SDK плагинов.
namespace Plugin.Sdk.Wpf.ViewModels
{
    public enum StatusPanelState
    {
        Info,
        Warning,
        Error
    }
}
