// One cell of a level file, as LevelManager.ProcessNewGameData reads it.
[System.Serializable]
public class SquareBlocks
{
    public SquareTypes block;
    public SquareTypes obstacle;
    public SquareTypes woodenbox;
    public int type;
    public int hideObjType;
    public int portalID;
    public bool PortalIsEntry;
    public bool HasBar1;
    public bool HasBar2;
    public int tileId1;
    public int tileId2;
    public int mask;
    public int borderId;
    public int trackId;
}
