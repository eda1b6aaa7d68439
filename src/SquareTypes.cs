/// <summary>
/// Kinds of level cell content, held in the block, obstacle and woodenbox fields of SquareBlocks.
/// </summary>
public enum SquareTypes
{
    NONE = 0,
    EMPTY = 1,
    BLOCK = 2,
    WIREBLOCK = 3,
    SOLIDBLOCK = 4,
    DOUBLEBLOCK = 5,
    DOUBLEWIREBLOCK = 6,
    ICE_BLOCK1 = 7,
    ICE_BLOCK2 = 8,
    NULL = 9,
    TRACK_RIGHT = 10,
    TRACK_LEFT = 11,
    TRACK_DOWN = 12,
    TRACK_UP = 13,
}
