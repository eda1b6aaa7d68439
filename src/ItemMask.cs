public class ItemMask
{
    // flags of an item (Item.SetFlag)
    public static readonly int WORM_DESTROY = 1;          // eaten by a worm
    public static readonly int NEW_BOMB_GENERATE = 2;     // bomb made in this round
    // level flags (LevelManager.SetFlag), apart from the other level bits
    public static readonly int PET_RAINBOWFLY = 128;      // pet skill: combos fly rainbow power
    public static readonly int INGREDIENT_FLY = 16384;    // targets still flying, check win when they land
    public static readonly int DESTROY_ALL_DRAG = 65536;  // double rainbow clearing the board
}
