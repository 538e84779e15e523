/*
 * Query returning TResult from Do, able to read models and systems.
 */
namespace QFramework
{

    public interface IQuery<TResult> : IBelongToArchitecture, ICanSetArchitecture, ICanGetModel, ICanGetSystem,
        ICanSendQuery
    {
        TResult Do();
    }
}
