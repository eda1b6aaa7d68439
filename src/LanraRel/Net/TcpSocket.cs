/*
 * Blocking TCP client built on NetSocketBase. Init creates an IPv4 or IPv6 stream socket with send
 * and receive timeouts. Send writes a whole payload, and Recv reads until the peer closes its
 * side. Both run under one lock object, so a send and a receive on the same instance do not
 * overlap.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace LanraRel.Net
{
    internal sealed class TcpSocket : NetSocketBase
    {
        private object mLocker;

        public TcpSocket()
        {
            mLocker = new object();
        }

        /// <summary>
        /// A socket is created only when none exists. Connect calls Disconnect first, which sets it
        /// to null, so each new connection gets a fresh socket.
        /// </summary>
        protected override void Init(bool ipv6)
        {
            if (mSocket == null)
            {
                mSocket = new Socket(ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The timeouts are configured in seconds while socket options take milliseconds,
                // so a value of 5 becomes 5000.
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, GlobalDefine.NetSocketTcpSendTO * 1000);
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, GlobalDefine.NetSocketTcpRecvTO * 1000);
            }
        }

        public override NetSocketErr Send(byte[] data)
        {
            if (mSocket == null || !mSocket.Connected)
            {
                Error("No Connection, Plz call \"Connect()\" FIRST!!!");
                return NetSocketErr.SendErr;
            }

            // Empty payloads are refused with SendErr, just as a missing connection is.
            if (data == null || data.Length == 0)
            {
                Log("No data to send");
                return NetSocketErr.SendErr;
            }

            try
            {
                lock (mLocker)
                {
                    mSocket.Send(data);
                    Log("Send Data @" + DateTime.Now);
                }
                return NetSocketErr.None;

            }
            catch (Exception e)
            {
                Error(e.ToString());
                return NetSocketErr.SendErr;
            }
        }

        public override NetSocketErr Recv(ref byte[] ret)
        {
            if (mSocket == null || !mSocket.Connected)
            {
                Warning("No Connection");
                return NetSocketErr.RecvErr;
            }

            try
            {
                lock (mLocker)
                {                    
                    using (var recvStreamWriter = new ByteStreamWriter())
                    {
                        int readSize = 0;

                        // Receive returns 0 only once the peer has shut down sending, so the reply
                        // is all data up to connection close. If the receive timeout passes first,
                        // Receive throws and the method returns RecvErr with ret unchanged.
                        do
                        {
                            byte[] readBuff = new byte[1024];

                            readSize = mSocket.Receive(readBuff);

                            recvStreamWriter.WriteBytes(readBuff, readSize);
                        } while (readSize > 0);

                        ret = recvStreamWriter.GetBuffer();

                        Log("Recv Data @" + DateTime.Now);
                    }
                }
                return NetSocketErr.None;
            }
            catch (Exception e)
            {
                Error(e.ToString());
                return NetSocketErr.RecvErr;
            }
        }

        protected override void Free()
        {
            mLocker = null;
        }

        protected override void Log(string logStr)
        {
            base.Log(string.Format("TCP : {0}", logStr));
        }

        protected override void Warning(string warningStr)
        {
            base.Warning(string.Format("TCP : {0}", warningStr));
        }

        protected override void Error(string errorStr)
        {
            base.Error(string.Format("TCP : {0}", errorStr));
        }
    }

}
