// Заглушка клиента SailPlay.
namespace Clients.SailPlay.Enums
{
    public enum ResponceStatusCode
    {
        None,
        PhoneNumberNotFound,
        CardNotFound,
        PromocodeNotFound,
        PromocodeNotAvailable
    }
}
