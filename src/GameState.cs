/// <summary>
/// Phases of a match, numbered 0 upward from None in declaration order.
/// </summary>
public enum GameState
{
    None,
    PrepareGame,
    WaitForPopup,
    ItemGenerate,
    Playing,
    Pause,
    BlockedGame,
    PetAnimation,
    CheckHidden,
    RegenLevel,
    PreFailed,
    GameOver,
    PreWinAnimations,
    Win,
    WaitForFinishCottage,
}
