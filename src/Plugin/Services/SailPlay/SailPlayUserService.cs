/*
 * Looks up SailPlay guests by phone or card and registers new ones. Only the phone lookup handles
 * network failure: when an order is given and markOffline is true, a WebException is logged, the
 * order is flagged offline in its external data, and null is returned instead of a guest.
 */
using System.Net;
using Clients.SailPlay;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.Services.SailPlay
{
    /// <summary>
    /// Гости SailPlay
    /// </summary>
    public sealed class SailPlayUserService : ISailPlayUserService
    {
        private readonly SailPlayClient _client;
        private readonly IExternalDataService _externalDataService;
        private readonly ILogger _logger;

        public SailPlayUserService(SailPlayClient client, IExternalDataService externalDataService, ILogger logger)
        {
            _client = client;
            _externalDataService = externalDataService;
            _logger = logger;
        }

        public UserData GetUserDataByPhone(string phone, int levelsCount, int actionsCount, IOrder order, bool markOffline)
        {
            try
            {
                return _client.GetUserByPhone(phone);
            }
            catch (WebException exception) when (order != null && markOffline)
            {
                _logger.Warning(exception, "[SP] SailPlay недоступен, заказ №{Number} работает офлайн", order.Number);
                _externalDataService.Set(order, ExternalDataService.OfflineKey, bool.TrueString);
                return null;
            }
        }

        public UserData GetUserData(string cardNumber, int levelsCount, int actionsCount) => _client.GetUserByCard(cardNumber);

        public UserData CreateGuest(string phone, RegistrationType registrationType)
        {
            var user = _client.AddUser(phone, registrationType.ToString());
            // Any non-OK status yields null, so callers cannot tell a rejected registration from
            // any other failure.
            return user.Status == ResponceStatus.Ok ? user : null;
        }
    }
}
