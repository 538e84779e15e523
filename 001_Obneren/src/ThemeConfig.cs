/// <summary>
/// Theme row: name ID, art path, unlock level and money, dish and area info strings, boost
/// settings, normal and hidden dish counts and sort strings, and demo-hide and DLC flags.
/// </summary>
public class ThemeConfig : Config
{
    public int Name;
    public string ArtPath;
    public int UnlockLevel;
    public int UnlockMoney;
    public string DishInfo;
    public string RestaurantInfo;
    public string KitchenInfo;
    public string FrontInfo;
    public int BoostCount;
    public int BoostTicketLimit;
    public int BoostTicketRatio;
    public int BoostBoardRatio;
    public int NormalDishNeedCount;
    public string NormalDishSort;
    public int HideDishNeedCount;
    public string HideDishSort;
    public bool HideInDemo;
    public bool IsDlc;
}
