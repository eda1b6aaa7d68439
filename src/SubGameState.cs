/// <summary>
/// Three sub-states, numbered 0 to 2 by declaration order.
/// </summary>
public enum SubGameState
{
    DestroyColor,
    UseTool,
    ToolUsing,
}
