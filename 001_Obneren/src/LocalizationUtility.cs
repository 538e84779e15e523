
public static class LocalizationUtility
{
}
