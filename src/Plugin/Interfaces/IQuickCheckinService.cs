using Plugin.App.Models.SailPlay;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Быстрый чекин по qr-коду OnePrice
    /// </summary>
    public interface IQuickCheckinService
    {
        /// <summary>
        /// Разобрать qr-код OnePrice; null, если он некорректен
        /// </summary>
        QuickCheckinData ConvertFromBarcode(string scanValue);

        /// <summary>
        /// Обработать скан и открыть экран лояльности; true, если скан обработан
        /// </summary>
        bool TryHandleAndNavigate(string scanValue, IOrder order, IViewManager viewManager, IOperationService operationService = null, IScreen screen = null, bool tryNavigateOnly = false);
    }
}
