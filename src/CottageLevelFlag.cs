public class CottageLevelFlag
{
    public static readonly int DIFFICULTY = 512;  // lowered difficulty after failures (one colour less)
}
