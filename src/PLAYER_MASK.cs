/// <summary>
/// Holds one integer constant, PLAYER_MASK_POOR, equal to 1.
/// </summary>
public class PLAYER_MASK
{
    public const int PLAYER_MASK_POOR = 1;
}
