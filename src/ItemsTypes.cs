/// <summary>
/// Board piece types; Item.GetItemIndex gives each type n other than NONE the index 6 + n.
/// </summary>
public enum ItemsTypes
{
    NONE = 0,
    CROSS_STRIPPED = 1,
    PACKAGE = 2,
    PACKAGE2 = 3,
    PACKAGE3 = 4,
    RAINBOWBOMB = 5,
    INGREDIENT = 6,
    NUT = 7,
    BUTTERFLY = 8,
    BATTERY = 9,
    WormTarget = 10,
    Worm = 11,
}
