// Заглушка окна SDK: без WPF, пишет в консоль, какой экран открыт.
using System;
using System.Reactive.Concurrency;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Controls
{
    public class AppRouterScreen : IScreen
    {
        public AppRouterScreen()
        {
            Router.CurrentViewModel.WhereNotNull()
                  .Subscribe(viewModel => Console.WriteLine($"[Окно] {viewModel.UrlPathSegment}"));
        }

        public RoutingState Router { get; } = new RoutingState(ImmediateScheduler.Instance);

        public AppRouterView View { get; } = new AppRouterView();
    }
}
