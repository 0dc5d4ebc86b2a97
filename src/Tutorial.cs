/// <summary>
/// Tutorial steps have implicit values running from None = 0 to Basic = 29, so inserting or
/// reordering members renumbers every later step.
/// </summary>
public enum Tutorial
{
    None,

    OpenChest,
    SetCoinOnBoard,
    StartStage,

    UseCoin,
    NewCoinSlot,
    GetChest,

    UnitInfo,
    ExtractCoins,
    GoHardStage,

    GoFinalStage,
    UnitUpgrade,
    GetLegendCoin,

    SetLegendOnBoard,
    UseLegendCoin,
    Assemble,

    GetBoardPart,
    GetNewBoard,
    WeeklyDungeon,

    PiggyDungeon,
    Shop,
    EggStage,

    PoisonStage,
    FrozenStage,
    LavaStage,

    WallStage,
    WindStage,
    SwampStage,

    AppReview,
    Basic,
}
