/*
 * Command run through Execute that can reach systems, models, utilities, events, commands and
 * queries.
 */
namespace QFramework
{
    public interface ICommand : IBelongToArchitecture, ICanSetArchitecture, ICanGetSystem, ICanGetModel,
        ICanGetUtility, ICanSendEvent, ICanSendCommand, ICanSendQuery
    {
        void Execute();
    }
}
