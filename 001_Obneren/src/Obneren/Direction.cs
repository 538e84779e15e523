/*
 * Four directions numbered clockwise, from Up as 0 to Left as 3.
 */
namespace Obneren
{
    public enum Direction
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3
    }
}
