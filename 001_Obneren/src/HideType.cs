
public enum HideType
{
}
