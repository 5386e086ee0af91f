// Заглушка SDK плагинов.
using System;

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogNotifyService
    {
        IObservable<string> BarcodeScanned { get; }
    }
}
