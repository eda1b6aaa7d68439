/// <summary>
/// Item.GetTypes turns BOMB1 to BOMB5 into bomb types; the rest give NONE.
/// </summary>
public enum ItemsIndex
{
    BOMB1 = 1,
    BOMB2 = 2,
    BOMB3 = 3,
    BOMB4 = 4,
    BOMB5 = 5,
    REARRANGE = 6,
    SPECIFICCLOR = 7,
    DOUBLECORSSCOLROW = 8,
    CROSSCOLROW = 9,
    WHOLECOL = 10,
    WHOLEROW = 11,
}
