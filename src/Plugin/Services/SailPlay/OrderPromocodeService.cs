/*
 * Checks a promo code in SailPlay for a phone, and separately saves a code in the order's external
 * data. Checking never writes to the order, so a caller that wants the code kept must also call
 * AddPromocode.
 */
using Clients.SailPlay;
using Clients.SailPlay.Enums;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Services.SailPlay
{
    /// <summary>
    /// Промокоды заказа: проверка в SailPlay, хранение во внешних данных заказа
    /// </summary>
    public sealed class OrderPromocodeService : IOrderPromocodeService
    {
        private readonly SailPlayClient _client;
        private readonly IExternalDataService _externalDataService;

        public OrderPromocodeService(SailPlayClient client, IExternalDataService externalDataService)
        {
            _client = client;
            _externalDataService = externalDataService;
        }

        public PromocodeStatus CheckPromocode(string promocode, string phone)
        {
            var response = _client.CheckPromocode(promocode, phone);
            if (response.Status == ResponceStatus.Ok)
            {
                return PromocodeStatus.Success;
            }

            // Only the two known failure codes get their own status. Any other non-OK code maps to
            // NotAdded.
            return response.StatusCode switch
            {
                ResponceStatusCode.PromocodeNotFound => PromocodeStatus.NotFound,
                ResponceStatusCode.PromocodeNotAvailable => PromocodeStatus.NotAvailable,
                _ => PromocodeStatus.NotAdded
            };
        }

        /// <summary>
        /// The raw string is stored under PromocodeKey, and nothing here checks that it passed
        /// CheckPromocode.
        /// </summary>
        public void AddPromocode(IOrder order, string promocode) =>
            _externalDataService.Set(order, ExternalDataService.PromocodeKey, promocode);
    }
}
