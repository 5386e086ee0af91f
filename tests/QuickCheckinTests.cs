/*
 * Runs the SailPlay plugin end to end. Each test writes SailPlayPluginConfig.json and can start
 * the stub SailPlay server on a free local port. It then loads the plugin through the stub till
 * and feeds scans to the order-edit scan event. Results are checked through the order's external
 * data, the till client and the console text. The console text is captured because the till,
 * dialog and window stubs report by writing to the console. Start must run before any scan,
 * because it creates the plugin and the order.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Plugin.App;
using Plugin.App.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using SailPlay.Server;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Сканы на экране заказа через плагин, загруженный кассой, и сервер SailPlay на свободном порту
    /// </summary>
    public sealed class QuickCheckinTests : IDisposable
    {
        /// <summary>
        /// Both sailplay.json and SailPlayPluginConfig.json are read from and written to this
        /// output folder.
        /// </summary>
        private static readonly string Directory = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Receives everything written to the console, so assertions can search for till messages
        /// and "[Окно] LoyaltyView" lines.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private readonly Till _till = new Till();
        private SailPlayServer _server;
        private IFrontPlugin _plugin;
        private Order _order;

        public QuickCheckinTests()
        {
            Console.SetOut(_output);
        }

        private void Start(bool sailPlayRunning = true, bool autoRegistration = true)
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the SailPlay server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            // The config is rewritten before the plugin is loaded. Every test therefore starts
            // from these three values, whatever an earlier test left in the file.
            Configure(config =>
            {
                config["SailPlayUrl"] = url;
                config["AutoRegistrationEnabled"] = autoRegistration;
                config["PluginDisabled"] = false;
            });
            // With no server, nothing listens on the chosen port, so requests to SailPlay fail.
            // That is the unreachable case.
            _server = sailPlayRunning ? new SailPlayServer(url, Path.Combine(Directory, "sailplay.json")) : null;
            _plugin = _till.Load(typeof(SailPlayPlugin).Assembly);
            _order = _till.CreateOrder();
        }

        /// <summary>
        /// Edits the shared config file in place. Only the keys that change sets are altered; the
        /// rest are kept.
        /// </summary>
        private static void Configure(Action<JObject> change)
        {
            var path = Path.Combine(Directory, "SailPlayPluginConfig.json");
            var config = JObject.Parse(File.ReadAllText(path));
            change(config);
            File.WriteAllText(path, config.ToString());
        }

        /// <summary>
        /// Reads the order's dictionary directly rather than through the plugin. A missing key
        /// gives null.
        /// </summary>
        private string Data(string key) => _order.ExternalData.TryGetValue(key, out var value) ? value : null;

        [Fact]
        public void PhoneQrAttachesGuestAndOpensLoyaltyScreen()
        {
            Start();

            // The leading space and trailing newline are part of the scan as the scanner delivers
            // it.
            Assert.True(_till.Scan(" oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+7 916 123-45-67\"}}\n", _order));

            // "+7 916 123-45-67" is expected to be stored as digits only, 79161234567. The server
            // also strips non-digits from the phone it is asked about.
            Assert.Contains("\"Phone\":\"79161234567\"", Data("SailPlay.Guest"));
            Assert.Equal("Phone", Data("SailPlay.CheckInType"));
            Assert.Contains("[Окно] LoyaltyView", _output.ToString());
        }

        [Fact]
        public void CardQrAttachesGuestByCard()
        {
            Start();

            Assert.True(_till.Scan("oneprice:{\"GuestInfo\":{\"CodeNumber\":\"100200301\"}}", _order));

            // The card is expected to belong to the guest with id 2 in sailplay.json. The server
            // matches by card whenever a card is sent.
            Assert.Contains("\"Id\":2", Data("SailPlay.Guest"));
            Assert.Equal("Card", Data("SailPlay.CheckInType"));
        }

        [Fact]
        public void PhoneQrWithPromocodeAddsPromocodeCheckedForGuest()
        {
            Start();

            Assert.True(_till.Scan("oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79031112233\"},\"Promocode\":\"SALE10\"}", _order));

            Assert.Equal("SALE10", Data("SailPlay.Promocode"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnknownPhoneIsRegisteredOnlyWhenAutoRegistrationEnabled(bool autoRegistration)
        {
            Start(autoRegistration: autoRegistration);

            // The server numbers a new guest as guest count plus one, so registration is expected
            // to create id 3. Without auto-registration the scan is not handled and an error is
            // shown instead.
            Assert.Equal(autoRegistration, _till.Scan("oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79990001122\"}}", _order));

            Assert.Equal(autoRegistration, Data("SailPlay.Guest")?.Contains("\"Id\":3,\"Phone\":\"79990001122\"") == true);
            Assert.Equal(!autoRegistration, _output.ToString().Contains("[Ошибка] Не удалось получить информацию о госте."));
        }

        [Fact]
        public void UnreachableSailPlayAttachesTillClientToOfflineOrder()
        {
            // No server runs, so every SailPlay call fails and the plugin must fall back to the
            // till's own client.
            Start(sailPlayRunning: false);

            Assert.True(_till.Scan("oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79161234567\"},\"Promocode\":\"SALE10\"}", _order));

            Assert.Equal("True", Data("SailPlay.Offline"));
            // The till client keeps the phone as written in the code, with its plus sign. Only
            // SailPlay lookups use the digits.
            Assert.Equal("+79161234567", _order.Client.Phone);
            // No promocode is added offline, yet the loyalty screen still opens.
            Assert.Null(Data("SailPlay.Promocode"));
            Assert.Contains("[Окно] LoyaltyView", _output.ToString());
        }

        [Theory]
        [InlineData("SALE10", true, "[Уведомление] Промокод SALE10 применён")]
        [InlineData("NOPE", false, "Промокод не был найден.")]
        [InlineData("WINTER", false, "Промокод не доступен.")]
        public void PromocodeOnlyQrAppliesPromocodeOrExplainsWhyNot(string promocode, bool applied, string message)
        {
            Start();

            // With no phone in the code, the server skips the guest check. It then answers by
            // promocode alone: found and available, not found, or marked unavailable.
            Assert.Equal(applied, _till.Scan($"oneprice:{{\"Promocode\":\"{promocode}\"}}", _order));

            Assert.Equal(applied ? promocode : null, Data("SailPlay.Promocode"));
            Assert.Contains(message, _output.ToString());
        }

        [Theory]
        [InlineData("4601234567890", "")]
        [InlineData("oneprice:{broken", "[Предупреждение] Отсканирован некорректный qr-код")]
        [InlineData("oneprice:{}", "[Предупреждение] Отсканирован некорректный qr-код")]
        public void ScanThatIsNoGuestQrIsLeftToTill(string scan, string message)
        {
            Start();

            Assert.False(_till.Scan(scan, _order));

            Assert.Empty(_order.ExternalData);
            // Output is compared whole after trimming. An empty expected string means a plain
            // barcode produces no output at all.
            Assert.Equal(message, _output.ToString().Trim());
        }

        [Fact]
        public void PluginDisabledInChangedConfigLeavesScanToTill()
        {
            Start();
            Configure(config => config["PluginDisabled"] = true);

            Assert.False(_till.Scan("oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79161234567\"}}", _order));

            Assert.Empty(_order.ExternalData);
        }

        [Fact]
        public void SameScanWithinTwoSecondsIsSwallowed()
        {
            Start();
            const string scan = " oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79161234567\"}}";

            Assert.True(_till.Scan(scan, _order));
            Assert.True(_till.Scan(scan, _order));

            // Splitting on the marker gives one more part than there are occurrences. So 2 means
            // the two identical scans opened the loyalty screen only once, even though both count
            // as handled.
            Assert.Equal(2, _output.ToString().Split(new[] { "[Окно] LoyaltyView" }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void PluginAddsGuestButtonUntilDisposed()
        {
            Start();

            Assert.Contains("Гость", _till.Buttons.Keys);
            _plugin.Dispose();
            // Cleared so that Dispose at the end does not dispose the plugin a second time.
            _plugin = null;

            Assert.Empty(_till.Buttons);
            // Once the plugin is disposed, its scan handler is gone. Raise then finds no handler
            // and returns false.
            Assert.False(_till.Scan("oneprice:{\"GuestInfo\":{\"PhoneNumber\":\"+79161234567\"}}", _order));
        }

        /// <summary>
        /// "+7" is only the country code, so it does not count as a whole phone number.
        /// </summary>
        [Theory]
        [InlineData("+79161234567", true)]
        [InlineData("+7", false)]
        public void GuestCheckinContinuesOnlyWithWholePhone(string phone, bool whole) =>
            Assert.Equal(whole, new ValidateService().Phone(phone));

        public void Dispose()
        {
            // Either field can be null. It is null if Start never ran, if the server was not
            // started, or if the test already disposed the plugin.
            _plugin?.Dispose();
            _server?.Dispose();
        }
    }
}
