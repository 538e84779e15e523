
public class GameDataStorage
{
}
