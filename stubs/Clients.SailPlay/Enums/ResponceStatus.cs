// Заглушка клиента SailPlay.
namespace Clients.SailPlay.Enums
{
    public enum ResponceStatus
    {
        Ok,
        Error
    }
}
