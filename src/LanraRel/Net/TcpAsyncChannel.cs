/*
 * Keeps one TCP socket for the channel's lifetime. On each tick it makes sure the socket is
 * connected to the current remote, then sends one queued message and waits for the full reply. The
 * reply is passed to the receive callback with the same key as the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanraRel.Net
{
    internal class TcpAsyncChannel : NetChannel
    {
        private TcpSocket mSocket;
        private Queue<string> mKeys;

        public TcpAsyncChannel(Action<NetMessage> recvMessageCB) : base(recvMessageCB)
        {
            mSocket = new TcpSocket();
            mKeys = new Queue<string>();
        }        

        protected override NetSocketErr ProcessData(ref string key)
        {
            // Connect runs on every tick, even when nothing is queued. A connect error is reported
            // only when a message was pulled, and that message is not put back on the queue.
            NetSocketErr socketErr = mSocket.Connect(mRemote);

            byte[] senddata = null;
            if (mMessageGroup.PullSendData(ref senddata, ref key))
            {
                if (socketErr != NetSocketErr.None)
                {
                    return socketErr;
                }

                socketErr = mSocket.Send(senddata);

                if (socketErr != NetSocketErr.None)
                {
                    return socketErr;
                }

                byte[] recvdata = null;

                socketErr = mSocket.Recv(ref recvdata);

                if (socketErr != NetSocketErr.None)
                {
                    return socketErr;
                }

                mMessageGroup.PushRecvData(recvdata, key);

                return socketErr;
            }

            return NetSocketErr.None;
        }

        protected override void Free()
        {
            mSocket.Dispose();
            mKeys.Clear();
            mKeys = null;
        }
    }
}
