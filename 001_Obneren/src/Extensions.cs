
public static class Extensions
{
}
