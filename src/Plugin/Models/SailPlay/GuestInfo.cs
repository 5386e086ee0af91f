using System.Linq;

namespace Plugin.App.Models.SailPlay
{
    /// <summary>
    /// Гость из qr-кода OnePrice
    /// </summary>
    public class GuestInfo
    {
        /// <summary>
        /// Телефон, как он записан в коде
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Телефон, только цифры
        /// </summary>
        public string PhoneNumberNormalize => PhoneNumber == null ? null : new string(PhoneNumber.Where(char.IsDigit).ToArray());

        /// <summary>
        /// Номер карты
        /// </summary>
        public string CodeNumber { get; set; }
    }
}
