// Заглушка API кассы iikoFront.
namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ChangeProgressBarMessage(string message);
    }
}
