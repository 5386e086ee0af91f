// Пример: делает за кассу iikoFront только её часть — загружает плагин, открывает заказ
// и передаёт ему каждую строку ввода как скан на экране редактирования заказа.
using System;
using System.Reflection;
using Resto.Front.Api;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var till = new Till();
            using (till.Load(Assembly.Load("Plugin.App")))
            {
                var order = till.CreateOrder();
                string scan;
                while ((scan = Console.ReadLine()) != null)
                {
                    Console.WriteLine($"> {scan}");
                    Console.WriteLine($"Обработан плагином: {till.Scan(scan, order)}");
                    Console.WriteLine($"Клиент кассы: {order.Client?.Phone ?? "нет"}");
                    foreach (var data in order.ExternalData)
                    {
                        Console.WriteLine($"{data.Key}: {data.Value}");
                    }
                }
            }
        }
    }
}
