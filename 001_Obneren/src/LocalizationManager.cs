
public class LocalizationManager
{
}
