/*
 * Receiver for one event type T through OnEvent.
 */
namespace QFramework
{
    public interface IOnEvent<T>
    {
        void OnEvent(T e);
    }
}
