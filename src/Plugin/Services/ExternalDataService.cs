/*
 * Thin wrapper over the till's per-order external data, with all keys under the "SailPlay."
 * prefix. Values are plain strings, so callers serialize JSON, enum names and booleans themselves.
 */
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Services
{
    /// <summary>
    /// Внешние данные заказа, которые хранит касса
    /// </summary>
    public sealed class ExternalDataService : IExternalDataService
    {
        public const string GuestKey = "SailPlay.Guest";
        public const string CheckInTypeKey = "SailPlay.CheckInType";
        public const string CheckInByHandKey = "SailPlay.CheckInByHand";
        public const string PromocodeKey = "SailPlay.Promocode";
        public const string OfflineKey = "SailPlay.Offline";

        private readonly IOperationService _operationService;

        public ExternalDataService(IOperationService operationService)
        {
            _operationService = operationService;
        }

        /// <summary>
        /// Callers such as OrderUserService treat a null result as "nothing stored".
        /// </summary>
        public string Get(IOrder order, string key) => _operationService.GetOrderExternalData(order, key);

        public void Set(IOrder order, string key, string value) => _operationService.AddOrderExternalData(order, key, value);
    }
}
