
public class ResManager
{
}
