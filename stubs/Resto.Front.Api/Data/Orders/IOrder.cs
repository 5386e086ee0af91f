// Заглушка API кассы iikoFront.
using System;

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        Client Client { get; }
    }
}
