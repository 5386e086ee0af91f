using Clients.SailPlay.Models;
using Plugin.App.Models;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Экран лояльности заказа; в проекте только то, с чем на него переходят
    /// </summary>
    public class LoyaltyViewModel : ReactiveObject, IRoutableViewModel
    {
        /// <summary>
        /// The arguments are stored as given, with no null checks. WindowOptions is a class, so an
        /// options argument left as default arrives here as null.
        /// </summary>
        public LoyaltyViewModel(IScreen screen, IOrder order, UserData user, WindowOptions options, bool offline)
        {
            HostScreen = screen;
            Order = order;
            User = user;
            Options = options;
            Offline = offline;
        }

        /// <inheritdoc cref="IRoutableViewModel" />
        public string UrlPathSegment => "LoyaltyView";

        /// <inheritdoc cref="IRoutableViewModel" />
        public IScreen HostScreen { get; }

        /// <summary>
        /// Заказ
        /// </summary>
        public IOrder Order { get; }

        /// <summary>
        /// Гость SailPlay в заказе; офлайн его нет
        /// </summary>
        public UserData User { get; }

        /// <summary>
        /// Параметры открытия
        /// </summary>
        public WindowOptions Options { get; }

        /// <summary>
        /// SailPlay недоступен
        /// </summary>
        public bool Offline { get; }
    }
}
