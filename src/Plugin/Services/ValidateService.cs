/*
 * Input checks: a quick check-in scan must start with "oneprice:" (case-sensitive, and null is
 * false), and a phone must be 11–15 digits with an optional leading plus.
 */
using System.Text.RegularExpressions;
using Plugin.App.Interfaces;

namespace Plugin.App.Services
{
    /// <summary>
    /// Проверки ввода
    /// </summary>
    public sealed class ValidateService : IValidateService
    {
        public bool QuickCheckin(string scanValue) => scanValue?.StartsWith("oneprice:") == true;

        public bool Phone(string phone) => Regex.IsMatch(phone ?? string.Empty, @"^\+?\d{11,15}$");
    }
}
