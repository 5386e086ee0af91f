using Plugin.App.Enums;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Промокоды заказа
    /// </summary>
    public interface IOrderPromocodeService
    {
        /// <summary>
        /// Проверить промокод в SailPlay для гостя с телефоном
        /// </summary>
        PromocodeStatus CheckPromocode(string promocode, string phone);

        /// <summary>
        /// Добавить промокод в заказ
        /// </summary>
        void AddPromocode(IOrder order, string promocode);
    }
}
