/// <summary>
/// Goal kinds for a level, numbered 0 to 7 with NONE as 0.
/// </summary>
public enum Target
{
    NONE = 0,
    COLLECT = 1,
    INGREDIENT = 2,
    BLOCKS = 3,
    ICE = 4,
    HIDDEN = 5,
    GEM = 6,
    WORM = 7,
}
