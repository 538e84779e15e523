/*
 * Modes for a fake store, with Default as the zero value.
 */
namespace Obneren
{
    public enum FakeStoreMode
    {
        Default,
        StandardUser,
        DeveloperUser
    }
}
