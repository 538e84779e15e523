
public class ObjectPool
{
}
