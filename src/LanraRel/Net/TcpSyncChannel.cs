/*
 * Opens a fresh TCP connection for each queued message. On a tick that has a message, it connects
 * to the current remote, sends, reads the reply until the peer closes, and passes the reply to the
 * receive callback with the request's key.
 */
using System;

namespace LanraRel.Net
{
    internal class TcpSyncChannel : NetChannel
    {
        public TcpSyncChannel(Action<NetMessage> recvMessageCB) : base(recvMessageCB)
        {

        }

        protected override NetSocketErr ProcessData(ref string key)
        {
            // The using block disposes the socket at the end of every tick, including early error
            // returns, so no connection outlives one message.
            using (var socket = new TcpSocket())
            {
                byte[] senddata = null;
                if (mMessageGroup.PullSendData(ref senddata, ref key))
                {
                    var socketErr = socket.Connect(mRemote);

                    if (socketErr != NetSocketErr.None)
                    {
                        return socketErr;
                    }

                    socketErr = socket.Send(senddata);

                    if (socketErr != NetSocketErr.None)
                    {
                        return socketErr;
                    }

                    byte[] recvdata = null;

                    socketErr = socket.Recv(ref recvdata);

                    if (socketErr != NetSocketErr.None)
                    {
                        return socketErr;
                    }

                    mMessageGroup.PushRecvData(recvdata, key);

                    return socketErr;
                }
            }

            return NetSocketErr.None;
        }
    }
}
