using System.Text.RegularExpressions;
using Plugin.App.Models.Configs;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Расширения строк
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Применить к скану правило из настроек; без правила скан не меняется
        /// </summary>
        public static string UseScanRule(this string scanValue, SailPlayPluginConfig config) =>
            string.IsNullOrEmpty(config.ScanRulePattern)
                ? scanValue
                : Regex.Replace(scanValue, config.ScanRulePattern, config.ScanRuleReplacement ?? string.Empty);
    }
}
