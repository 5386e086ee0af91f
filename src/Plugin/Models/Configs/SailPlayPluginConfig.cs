namespace Plugin.App.Models.Configs
{
    /// <summary>
    /// Настройки плагина SailPlay
    /// </summary>
    public class SailPlayPluginConfig
    {
        /// <summary>
        /// Плагин отключён
        /// </summary>
        public bool PluginDisabled { get; set; }

        /// <summary>
        /// Регистрировать в SailPlay гостя с неизвестным телефоном
        /// </summary>
        public bool AutoRegistrationEnabled { get; set; }

        /// <summary>
        /// Разрешен ручной ввод
        /// </summary>
        public bool IsAcceptManualCheckIn { get; set; }

        /// <summary>
        /// Допустимое число символов номера карты
        /// </summary>
        public string RangeCountCharCardNumber { get; set; }

        /// <summary>
        /// Регулярное выражение, которое правило скана заменяет
        /// </summary>
        public string ScanRulePattern { get; set; }

        /// <summary>
        /// Замена для правила скана
        /// </summary>
        public string ScanRuleReplacement { get; set; }

        /// <summary>
        /// Адрес SailPlay
        /// </summary>
        public string SailPlayUrl { get; set; }
    }
}
