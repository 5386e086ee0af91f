// Заглушка SDK плагинов.
using System;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewManagerExtensions
    {
        public static void SafeChangeProgressBarMessage(this IViewManager viewManager, string message, ILogger logger)
        {
            try
            {
                viewManager.ChangeProgressBarMessage(message);
            }
            catch (Exception ex)
            {
                logger.Warning(ex, "Не удалось сменить сообщение окна ожидания: {Message}", message);
            }
        }
    }
}
