// Заглушка SDK плагинов.
namespace Plugin.Sdk.Interfaces
{
    public interface IDialogService
    {
        void ShowNotification(string title, string message, string button);
    }
}
