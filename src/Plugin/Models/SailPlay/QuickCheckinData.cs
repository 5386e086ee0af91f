namespace Plugin.App.Models.SailPlay
{
    /// <summary>
    /// Данные qr-кода OnePrice
    /// </summary>
    public class QuickCheckinData
    {
        /// <summary>
        /// Гость
        /// </summary>
        public GuestInfo GuestInfo { get; set; }

        /// <summary>
        /// Промокод
        /// </summary>
        public string Promocode { get; set; }

        /// <summary>
        /// В коде есть телефон или карта гостя
        /// </summary>
        public bool HasGuest() => !string.IsNullOrEmpty(GuestInfo?.PhoneNumber) || !string.IsNullOrEmpty(GuestInfo?.CodeNumber);

        /// <summary>
        /// В коде есть промокод
        /// </summary>
        public bool HasPromocode() => !string.IsNullOrEmpty(Promocode);
    }
}
