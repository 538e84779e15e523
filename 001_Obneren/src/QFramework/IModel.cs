/*
 * Model set up by Init, with access to utilities, models and events.
 */
namespace QFramework
{
    public interface IModel : IBelongToArchitecture, ICanSetArchitecture, ICanGetUtility, ICanSendEvent,
        ICanGetModel
    {
        void Init();
    }
}
