// Заглушка диалогов SDK: пишет в консоль; сканера в окнах здесь нет.
using System;
using System.Reactive.Linq;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Services
{
    public sealed class DialogService : IDialogService, IDialogNotifyService
    {
        public IObservable<string> BarcodeScanned { get; } = Observable.Never<string>();

        public void ShowNotification(string title, string message, string button) =>
            Console.WriteLine($"[Диалог «{title}»] {message} [{button}]");
    }
}
