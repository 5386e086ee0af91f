// Заглушка клиента SailPlay.
using Clients.SailPlay.Enums;

namespace Clients.SailPlay.Base
{
    public class BaseResponse
    {
        public ResponceStatus Status { get; set; }

        public ResponceStatusCode StatusCode { get; set; }
    }
}
