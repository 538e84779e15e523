/// <summary>
/// Values are explicit and contiguous from 0 to 26. Keep them unique and give a new panel 27, so
/// existing numbers stay valid.
/// </summary>
public enum EM_UIGroup
{
    MainPanel = 0,
    DishPanel = 1,
    RestaurantPanel=2,
    KitchenPanel=3,
    FrontPanel=4,
    EmployeePanel=5,
    EmployeeInfoPanel=6,
    StartPanel=7,
    SettingPanel = 8,
    FishingPanel=9,
    LittleGame21Point = 10,
    LittleGameBigPizza =11,
    LittleGameTigerMines =12,
    LittleGameFruit = 13,
    LittlePoker = 14,
    ConfirmPanel=15,
    ADPanel=16,
    ThemePanel=17,
    MusicPanel=18,
    GetItemPanel=19,
    ShipMatchPanel=20,
    Tetris=21,
    CatLuckPanel=22,
    SheepMatchPanel=23,
    ScrewPuzzlePanel=24,
    TaskPanel=25,
    PokeRewardPanel=26,
}
