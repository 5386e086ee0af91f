// Заглушка API кассы iikoFront.
namespace Resto.Front.Api
{
    public sealed class Client
    {
        public Client(string phone)
        {
            Phone = phone;
        }

        public string Phone { get; }
    }
}
