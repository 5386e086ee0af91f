// Заглушка клиента SailPlay.
using System;
using System.Net;
using System.Text;
using Clients.SailPlay.Base;
using Clients.SailPlay.Models;
using Newtonsoft.Json;

namespace Clients.SailPlay
{
    public sealed class SailPlayClient
    {
        private readonly Uri _url;

        public SailPlayClient(string url)
        {
            _url = new Uri(url);
        }

        public UserData GetUserByPhone(string phone) => Get<UserData>($"users/info?phone={Escape(phone)}");

        public UserData GetUserByCard(string card) => Get<UserData>($"users/info?card={Escape(card)}");

        public UserData AddUser(string phone, string registration) =>
            Get<UserData>($"users/add?phone={Escape(phone)}&registration={Escape(registration)}");

        public BaseResponse CheckPromocode(string code, string phone) =>
            Get<BaseResponse>($"promocodes/check?code={Escape(code)}&phone={Escape(phone)}");

        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        private T Get<T>(string path)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JsonConvert.DeserializeObject<T>(client.DownloadString(new Uri(_url, path)));
            }
        }
    }
}
