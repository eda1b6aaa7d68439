using UnityEngine;

public class SquareMask
{
    // 能否自由穿梭，一些格子是不让穿梭的
    public static readonly int Through  = 1;
    //canDrop 能否掉落，一些格子是钉子，或是冰块，是不让掉落的
    public static readonly int CanDrop  = 2;
    //能否参与种彩虹寻找目标
    public static readonly int RainbowNotFly = 4;
    public static readonly int RandomExpect = 8;
    public static readonly int RandomItemGenerate = 16;
    public static readonly int WaterTile = 32;  //浇叶子水的
    public static readonly int CupExit = 64;
    public static readonly int HasCheckDrop = 128;   //是否执行过下落
    public static readonly int ButterflyTarget = 256; //是否是蝴蝶的目标
    public static readonly int UnDropable = 512;   //是否可以掉落
    public static readonly int IsCorner = 1024;  //是否部分出界
    // level flags (LevelManager.SetFlag)
    public static readonly int Track = 64;          // level has tracks
    public static readonly int TIMECHANGE = 4096;   // pet skill: moves/time do not run down
    public static readonly int Track_Double = 8192; // tracks move twice a round
}
