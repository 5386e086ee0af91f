// Заглушка API кассы iikoFront.
namespace Resto.Front.Api
{
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }

        public static INotificationService Notifications { get; internal set; }
    }
}
