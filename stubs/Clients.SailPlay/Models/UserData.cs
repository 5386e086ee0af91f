// Заглушка клиента SailPlay.
using Clients.SailPlay.Base;

namespace Clients.SailPlay.Models
{
    public class UserData : BaseResponse
    {
        public long Id { get; set; }

        public string Phone { get; set; }
    }
}
