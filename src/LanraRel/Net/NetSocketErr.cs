/*
 * Errors a network socket can report, with None meaning no error.
 */
namespace LanraRel.Net
{
    public enum NetSocketErr
    {
        None,
        ConnctErr,
        SendErr,
        RecvErr,
    }
}
