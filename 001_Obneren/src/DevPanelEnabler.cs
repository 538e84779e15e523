
public static class DevPanelEnabler
{
}
