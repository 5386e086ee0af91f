using Plugin.App.Models;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Переходы между окнами плагина
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Перейти к экрану лояльности заказа; без окна открыть новое
        /// </summary>
        void ShowOrNavigateToLoyalty(IScreen screen, IOrder order, IViewManager viewManager, IOperationService operationService, WindowOptions options);

        /// <summary>
        /// Перейти к экрану лояльности, в офлайн-режиме, если offline; без окна открыть новое
        /// </summary>
        void NavigateToLoyalty(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, WindowOptions options = default, bool offline = false);
    }
}
