/*
 * Base rules for getting and setting the owning architecture.
 */
namespace QFramework
{
    public interface IBelongToArchitecture
    {
        IArchitecture GetArchitecture();
    }

    public interface ICanSetArchitecture
    {
        void SetArchitecture(IArchitecture architecture);
    }
}
