using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Внешние данные заказа
    /// </summary>
    public interface IExternalDataService
    {
        /// <summary>
        /// Значение по ключу; null, если его нет
        /// </summary>
        string Get(IOrder order, string key);

        /// <summary>
        /// Записать значение по ключу
        /// </summary>
        void Set(IOrder order, string key, string value);
    }
}
