/*
 * Ways a network socket can work: asynchronous TCP, synchronous TCP or HTTP.
 */
namespace LanraRel.Net
{
    public enum NetSocketType
    {
        TcpAsync,
        TcpSync,
        Http,
    }
}
