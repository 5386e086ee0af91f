// Заглушка API кассы iikoFront.
using System;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IOperationService
    {
        void AddWarningMessage(string message);

        void AddErrorMessage(string message);

        void AddNotificationMessage(string message);

        IOrder GetOrderById(Guid orderId);

        string GetOrderExternalData(IOrder order, string key);

        void AddOrderExternalData(IOrder order, string key, string value);

        Client SearchClientByPhone(string phone);

        Client CreateClient(string phone);

        void AddClientToOrder(IOrder order, Client client);

        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> callback);
    }
}
