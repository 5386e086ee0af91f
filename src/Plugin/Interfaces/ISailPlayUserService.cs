using Clients.SailPlay.Models;
using Plugin.App.Enums;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Гости SailPlay
    /// </summary>
    public interface ISailPlayUserService
    {
        /// <summary>
        /// Гость по телефону; если SailPlay недоступен и markOffline, заказ помечается офлайн и возвращается null
        /// </summary>
        UserData GetUserDataByPhone(string phone, int levelsCount, int actionsCount, IOrder order, bool markOffline);

        /// <summary>
        /// Гость по номеру карты
        /// </summary>
        UserData GetUserData(string cardNumber, int levelsCount, int actionsCount);

        /// <summary>
        /// Зарегистрировать гостя; null, если не удалось
        /// </summary>
        UserData CreateGuest(string phone, RegistrationType registrationType);
    }
}
