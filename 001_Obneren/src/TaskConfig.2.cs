/// <summary>
/// Enumerates task kinds and unlockable feature kinds; in both enums None comes first, so it is the
/// zero default.
/// </summary>
public enum TaskType
{
    None,
    SkipCook,
    ClickCat,
    AddOperator,
    AddTable,
    OperatorStarUp,
    ClickMail,
    UseSuperFishing,
    UnlockDish,
    ViewFisher,
    PlayLittleGame,
    GetHiddenDecoration,
    Score,
    AdvanceFishingLevel,
    UpgradeAllOperator,
    UpgradeAllTable,
    UnlockItem,
}

public enum UnlockFeatureType
{
    None,
    Dish,
    Backyard,
    Decoration,
    Theme,
}
