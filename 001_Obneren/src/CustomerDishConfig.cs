/// <summary>
/// Customer dish row: a liked item ID with a weight under a group.
/// </summary>
public class CustomerDishConfig : Config
{
    public int TranslateID;
    public int GroupID;
    public int LikeItemID;
    public int Weight; //游客菜品权重
}
