/*
 * Keeps the order's SailPlay guest in the order's external data. AddUser writes the guest as JSON
 * along with the check-in type and the manual-entry flag, and GetUserData reads the guest back.
 * Phone lookup falls back to the till client attached to the order, which AddIikoUserByPhone finds
 * or creates.
 */
using System;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Services
{
    /// <summary>
    /// Гость в заказе: хранится во внешних данных заказа
    /// </summary>
    public sealed class OrderUserService : IOrderUserService
    {
        private readonly IExternalDataService _externalDataService;

        public OrderUserService(IExternalDataService externalDataService)
        {
            _externalDataService = externalDataService;
        }

        public void AddUser(IOrder order, UserData user, CheckInType checkInType, IOperationService operationService, bool checkInByHand)
        {
            _externalDataService.Set(order, ExternalDataService.GuestKey, JsonConvert.SerializeObject(user));
            _externalDataService.Set(order, ExternalDataService.CheckInTypeKey, checkInType.ToString());
            _externalDataService.Set(order, ExternalDataService.CheckInByHandKey, checkInByHand.ToString());
        }

        /// <summary>
        /// With required true, a missing guest throws. With required false, a missing guest returns
        /// null.
        /// </summary>
        public UserData GetUserData(IOrder order, bool required)
        {
            var user = _externalDataService.Get(order, ExternalDataService.GuestKey);
            if (user == null && required)
            {
                throw new InvalidOperationException($"В заказе №{order.Number} нет гостя");
            }

            return user == null ? null : JsonConvert.DeserializeObject<UserData>(user);
        }

        /// <summary>
        /// The stored guest's phone wins. If there is no guest, or its Phone is null, the order's
        /// till client is used, and the result is null when neither exists.
        /// </summary>
        public string GetUserPhone(IOrder order) => GetUserData(order, false)?.Phone ?? order.Client?.Phone;

        public void AddIikoUserByPhone(IOrder order, string phone, IOperationService operationService, bool checkInByHand)
        {
            // An existing till client with this phone is reused, and a new one is created only
            // when the search returns null.
            var client = operationService.SearchClientByPhone(phone) ?? operationService.CreateClient(phone);
            operationService.AddClientToOrder(order, client);
            // Only the manual flag is written here; the guest and check-in type keys are left as
            // they were.
            _externalDataService.Set(order, ExternalDataService.CheckInByHandKey, checkInByHand.ToString());
        }
    }
}
