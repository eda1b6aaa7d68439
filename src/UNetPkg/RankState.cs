/*
 * The states a ranking can be in: unavailable, coming soon, running or ended.
 */
namespace UNetPkg
{
    public enum RankState
    {
        Unavaliable,
        CommingSoon,
        Running,
        End,
    }
}
