/*
 * Save object that can be told to flush.
 */
namespace Obneren
{
    public interface ISaveObject
    {
        void Flush();
    }
}
