/// <summary>
/// ItemConfig.HideType. Values are the numbers in the item table: 2 is an item a customer drops
/// (Item shows its customer grayed), 4 a theme's hidden item; 3 marks a theme's normal item.
/// </summary>
public enum HideType
{
    None = 0,
    SpecialHide = 2,
    HideScoreOver = 4,
}
