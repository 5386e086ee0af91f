// Заглушка кассы iikoFront: заказы и клиенты в памяти, сообщения в консоли.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public sealed class Till : INotificationService, IOperationService, IViewManager
    {
        private readonly List<Order> _orders = new List<Order>();
        private readonly List<Client> _clients = new List<Client>();

        public HandledEvent<(string Barcode, IOrder Order, IOperationService OperationService, IViewManager ViewManager)> OrderEditBarcodeScanned { get; } = new();

        public Dictionary<string, Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)>> Buttons { get; } = new();

        public IFrontPlugin Load(Assembly assembly)
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            return (IFrontPlugin)Activator.CreateInstance(assembly.GetTypes().Single(type => typeof(IFrontPlugin).IsAssignableFrom(type)));
        }

        public Order CreateOrder()
        {
            var order = new Order(_orders.Count + 1);
            _orders.Add(order);
            return order;
        }

        public bool Scan(string barcode, IOrder order) => OrderEditBarcodeScanned.Raise((barcode, order, this, this));

        public void AddWarningMessage(string message) => Console.WriteLine($"[Предупреждение] {message}");

        public void AddErrorMessage(string message) => Console.WriteLine($"[Ошибка] {message}");

        public void AddNotificationMessage(string message) => Console.WriteLine($"[Уведомление] {message}");

        public void ChangeProgressBarMessage(string message) => Console.WriteLine($"[Ожидание] {message}");

        public IOrder GetOrderById(Guid orderId) => _orders.Single(order => order.Id == orderId);

        private Order Find(IOrder order) => (Order)GetOrderById(order.Id);

        public string GetOrderExternalData(IOrder order, string key) =>
            Find(order).ExternalData.TryGetValue(key, out var value) ? value : null;

        public void AddOrderExternalData(IOrder order, string key, string value) => Find(order).ExternalData[key] = value;

        public Client SearchClientByPhone(string phone) => _clients.FirstOrDefault(client => client.Phone == phone);

        public Client CreateClient(string phone)
        {
            var client = new Client(phone);
            _clients.Add(client);
            return client;
        }

        public void AddClientToOrder(IOrder order, Client client) => Find(order).Client = client;

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder Order, IOperationService OperationService, IViewManager ViewManager)> callback)
        {
            Buttons.Add(caption, callback);
            return Disposable.Create(() => Buttons.Remove(caption));
        }
    }
}
