using Clients.SailPlay.Models;
using Plugin.App.Enums;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Гость в заказе
    /// </summary>
    public interface IOrderUserService
    {
        /// <summary>
        /// Добавить гостя SailPlay в заказ
        /// </summary>
        void AddUser(IOrder order, UserData user, CheckInType checkInType, IOperationService operationService, bool checkInByHand);

        /// <summary>
        /// Гость SailPlay в заказе; если его нет: null или, когда required, исключение
        /// </summary>
        UserData GetUserData(IOrder order, bool required);

        /// <summary>
        /// Телефон гостя в заказе или клиента кассы, добавленного офлайн
        /// </summary>
        string GetUserPhone(IOrder order);

        /// <summary>
        /// Найти или создать клиента кассы с телефоном и добавить его в заказ
        /// </summary>
        void AddIikoUserByPhone(IOrder order, string phone, IOperationService operationService, bool checkInByHand);
    }
}
