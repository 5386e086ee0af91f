// Заглушка окна SDK: без WPF.
using System;
using System.Windows.Threading;

namespace Plugin.Sdk.Wpf.Controls
{
    public class AppRouterView : DispatcherObject
    {
        public void Close() => Console.WriteLine("[Окно] закрыто");
    }
}
