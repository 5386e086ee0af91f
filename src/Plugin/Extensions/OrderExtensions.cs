using Plugin.App.Interfaces;
using Plugin.App.Services;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Расширения заказа
    /// </summary>
    public static class OrderExtensions
    {
        /// <summary>
        /// Заказ помечен офлайн: SailPlay был недоступен
        /// </summary>
        public static bool IsOffline(this IOrder order, IExternalDataService externalDataService) =>
            externalDataService.Get(order, ExternalDataService.OfflineKey) == bool.TrueString;
    }
}
