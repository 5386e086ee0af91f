// Заглушка API кассы iikoFront.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Data.Orders
{
    public sealed class Order : IOrder
    {
        public Order(int number)
        {
            Number = number;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public int Number { get; }

        public Client Client { get; set; }

        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
    }
}
