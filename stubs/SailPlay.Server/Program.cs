// Заглушка сервера SailPlay.
using System;
using System.IO;
using System.Threading;

namespace SailPlay.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            new SailPlayServer(args[0], Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sailplay.json"));
            Console.WriteLine($"SailPlay слушает {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
