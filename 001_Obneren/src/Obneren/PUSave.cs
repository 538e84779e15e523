namespace Obneren
{
    public class PUSave : ISaveObject
    {
        /// <summary>
        /// Starts at -1 rather than 0 until a caller assigns it.
        /// </summary>
        public int Amount = -1;

        /// <summary>
        /// Empty body, so calling Flush has no effect.
        /// </summary>
        public void Flush() { }
    }
}
