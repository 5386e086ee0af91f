using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Параметры открытия экрана лояльности
    /// </summary>
    public class WindowOptions
    {
        /// <summary>
        /// Как открыть экран
        /// </summary>
        public OpenKind OpenKind { get; set; }
    }
}
