/*
 * Opens the loyalty view for an order by navigating a router screen to a new LoyaltyViewModel that
 * carries the order's stored guest, or null when there is none.
 */
using System;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Controls;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Services
{
    /// <summary>
    /// Переходы между окнами плагина
    /// </summary>
    public sealed class ViewService : IViewService
    {
        private readonly IOrderUserService _orderUserService;
        private readonly IExternalDataService _externalDataService;

        public ViewService(IOrderUserService orderUserService, IExternalDataService externalDataService)
        {
            _orderUserService = orderUserService;
            _externalDataService = externalDataService;
        }

        /// <summary>
        /// The offline flag comes from the order's own external data through IsOffline, not from
        /// the caller.
        /// </summary>
        public void ShowOrNavigateToLoyalty(IScreen screen, IOrder order, IViewManager viewManager, IOperationService operationService, WindowOptions options) =>
            NavigateToLoyalty(screen, viewManager, operationService, order, options, order.IsOffline(_externalDataService));

        public void NavigateToLoyalty(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, WindowOptions options = default, bool offline = false)
        {
            // A null screen gets a new AppRouterScreen, so navigation still happens without a host
            // screen.
            screen ??= new AppRouterScreen();
            // GetUserData is called with required false, so an order with no guest opens the view
            // instead of throwing. Subscribe is what actually runs the navigate command.
            screen.Router.Navigate
                  .Execute(new LoyaltyViewModel(screen, order, _orderUserService.GetUserData(order, false), options, offline))
                  .Subscribe();
        }
    }
}
