// Stand-in for the remainder of QFramework: skeleton.
namespace QFramework
{
    public interface IArchitecture { }
    public abstract class Architecture<T> : IArchitecture where T : Architecture<T>, new() { protected abstract void Init(); }
    public interface IUtility { }
    public interface IController { }
    public interface ICanGetModel { }
    public interface ICanGetSystem { }
    public interface ICanGetUtility { }
    public interface ICanSendEvent { }
    public interface ICanSendCommand { }
    public interface ICanSendQuery { }
    public interface ICanRegisterEvent { }
    public abstract class AbstractModel { protected abstract void OnInit(); }
    public class BindableProperty<T> { }
    public class EasyEvent { }
    public class FSM<T> { }
}
