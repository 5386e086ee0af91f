namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Проверки ввода
    /// </summary>
    public interface IValidateService
    {
        /// <summary>
        /// Скан — qr-код OnePrice
        /// </summary>
        bool QuickCheckin(string scanValue);

        /// <summary>
        /// Введён весь номер телефона
        /// </summary>
        bool Phone(string phone);
    }
}
