/*
 * Base for a client socket that connects by address string and remembers the last address it
 * connected to. Connect decides whether a new connection is needed. If so, it tears down the old
 * one, parses the address, lets the subclass create a socket of the right address family through
 * Init, and connects. Send, Recv and Free are left to subclasses, and Dispose frees subclass state
 * before closing the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace LanraRel.Net
{
    internal abstract class NetSocketBase : IDisposable
    {
        protected Socket mSocket = null;
        private string mRemoteAddrNow = null;

        protected abstract void Init(bool ipv6);
        public abstract NetSocketErr Send(byte[] data);
        public abstract NetSocketErr Recv(ref byte[] ret);
        protected abstract void Free();

        public NetSocketBase()
        {
            mSocket = null;
            mRemoteAddrNow = null;
        }

        /// <summary>
        /// A new connection is made when the address differs from the remembered one, when no
        /// socket is connected, or when force is set; otherwise the call returns None without
        /// touching the socket. An empty remote means reuse the remembered address, and fails with
        /// ConnctErr if none is remembered. On the first call the remembered address is null and
        /// string.CompareTo(null) is positive, so any non-empty remote connects.
        /// </summary>
        public NetSocketErr Connect(string remote, bool force = false)
        {
            bool newConn = false;
            string newAddr = null;
            if (string.IsNullOrEmpty(remote))
            {
                if (string.IsNullOrEmpty(mRemoteAddrNow))
                {
                    return NetSocketErr.ConnctErr;
                }
                else if (mSocket == null || !mSocket.Connected)
                {
                    newConn = true;
                    newAddr = mRemoteAddrNow;
                }
                else if (force)
                {
                    newConn = true;
                    newAddr = mRemoteAddrNow;
                }
            }
            else
            {
                if (remote.CompareTo(mRemoteAddrNow) != 0)
                {
                    newConn = true;
                    newAddr = remote;
                }
                else if (mSocket == null || !mSocket.Connected)
                {
                    newConn = true;
                    newAddr = remote;
                }
                else if (force)
                {
                    newConn = true;
                    newAddr = remote;
                }
            }

            if (newConn)
            {
                try
                {
                    Disconnect();

                    IPEndPoint ipAddr = NetUtility.ParseHttpAddr2IPED(newAddr);
                    Init(ipAddr.AddressFamily == AddressFamily.InterNetworkV6);
                    mSocket.Connect(ipAddr);
                    // The address is remembered only after a successful connect. A failure runs
                    // Disconnect, which clears it, so a later call with an empty remote returns
                    // ConnctErr.
                    mRemoteAddrNow = newAddr;
                }
                catch (Exception e)
                {
                    Error(e.ToString());
                    Disconnect();
                    return NetSocketErr.ConnctErr;
                }
            }
            return NetSocketErr.None;
        }

        /// <summary>
        /// Shutdown is tried only on a connected socket. Exceptions from shutdown and close are
        /// logged as warnings rather than rethrown, and both fields are reset either way.
        /// </summary>
        protected void Disconnect()
        {
            if(mSocket != null)
            {
                if (mSocket.Connected)
                {
                    try
                    {
                        mSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception e)
                    {
                        Warning(e.ToString());
                    }
                }

                try
                {
                    mSocket.Close();
                }
                catch (Exception e)
                {
                    Warning(e.ToString());
                }
            }

            mSocket = null;
            mRemoteAddrNow = null;
        }

        public void Dispose()
        {
            Free();
            Disconnect();
            mSocket = null;
            mRemoteAddrNow = null;
        }

        protected virtual void Log(string logStr)
        {
            NetUtility.Log(string.Format("LanraRelSocket - {0}", logStr));
        }

        protected virtual void Warning(string warningStr)
        {
            NetUtility.LogWarning(string.Format("LanraRelSocket - {0}", warningStr));
        }

        protected virtual void Error(string errorStr)
        {
            NetUtility.LogError(string.Format("LanraRelSocket - {0}", errorStr));
        }
    }

}
