// Заглушка API кассы iikoFront.
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface INotificationService
    {
        HandledEvent<(string Barcode, IOrder Order, IOperationService OperationService, IViewManager ViewManager)> OrderEditBarcodeScanned { get; }
    }
}
