// Заглушка SDK плагинов.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class PhoneHelper
    {
        private static readonly Dictionary<string, string> Codes = new Dictionary<string, string>
        {
            ["RU"] = "+7", ["KZ"] = "+7", ["BY"] = "+375", ["UA"] = "+380", ["US"] = "+1", ["GB"] = "+44", ["DE"] = "+49"
        };

        public static string GetPhoneCode(CultureInfo culture) =>
            Codes.TryGetValue(culture.Name.Split('-').Last().ToUpperInvariant(), out var code) ? code : "+7";
    }
}
