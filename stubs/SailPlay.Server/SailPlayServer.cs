// Заглушка сервера SailPlay: гости и промокоды в памяти из sailplay.json.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SailPlay.Server
{
    public sealed class SailPlayServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public SailPlayServer(string url, string dataPath)
        {
            _data = JObject.Parse(File.ReadAllText(dataPath));
            _listener.Prefixes.Add(url);
            _listener.Start();
            Task.Run(Listen);
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                var answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString);
                context.Response.StatusCode = answer == null ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private BaseResponse Answer(string path, NameValueCollection query)
        {
            lock (_data)
            {
                var guests = (JArray)_data["guests"];
                var card = query["card"];
                var phone = new string((query["phone"] ?? string.Empty).Where(char.IsDigit).ToArray());
                var guest = guests.FirstOrDefault(g => card == null ? (string)g["phone"] == phone : (string)g["card"] == card);
                switch (path)
                {
                    case "users/info":
                        return guest == null ? Error(card == null ? ResponceStatusCode.PhoneNumberNotFound : ResponceStatusCode.CardNotFound) : User(guest);
                    case "users/add":
                        if (guest == null)
                        {
                            guest = new JObject { ["id"] = guests.Count + 1, ["phone"] = phone, ["registration"] = query["registration"] };
                            guests.Add(guest);
                        }
                        return User(guest);
                    case "promocodes/check":
                        var promocode = _data["promocodes"].FirstOrDefault(p => (string)p["code"] == query["code"]);
                        return phone.Length > 0 && guest == null ? Error(ResponceStatusCode.PhoneNumberNotFound)
                             : promocode == null ? Error(ResponceStatusCode.PromocodeNotFound)
                             : (bool)promocode["available"] ? new BaseResponse { Status = ResponceStatus.Ok }
                             : Error(ResponceStatusCode.PromocodeNotAvailable);
                    default:
                        return null;
                }
            }
        }

        private static UserData User(JToken guest) =>
            new UserData { Status = ResponceStatus.Ok, Id = (long)guest["id"], Phone = (string)guest["phone"] };

        private static BaseResponse Error(ResponceStatusCode code) =>
            new BaseResponse { Status = ResponceStatus.Error, StatusCode = code };

        public void Dispose() => _listener.Close();
    }
}
