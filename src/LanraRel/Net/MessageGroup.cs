/*
 * Buffers outgoing messages for one channel and hands incoming ones straight to a callback.
 * Callers queue data with PushSendData, and the channel's worker pulls one message per call with
 * PullSendData. Responses go through PushRecvData, which builds a message and invokes the callback
 * at once instead of queuing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanraRel.Net
{
    internal class MessageGroup
    {        
        private Queue<NetMessage> mSendQueue;
        private Action<NetMessage> mRecvMessageCB;

        public MessageGroup(Action<NetMessage> recvMessageCB)
        {
            mSendQueue = new Queue<NetMessage>();            
            mRecvMessageCB = recvMessageCB;
        }

        /// <summary>
        /// Null or empty payloads are refused with false and nothing is queued. The key is stored
        /// with the data so the reply can later be paired with it.
        /// </summary>
        public bool PushSendData(byte[] sendData, string key = null)
        {
            if(sendData != null && sendData.Length > 0)
            {
                var netMessage = new NetMessage(sendData, key);
                mSendQueue.Enqueue(netMessage);
                return true;
            }

            return false;
        }

        public void PushRecvData(byte[] recvData, string key = null)
        {
            if(recvData != null && recvData.Length > 0)
            {
                var netMessage = new NetMessage(recvData, key);

                if(mRecvMessageCB != null)
                {
                    mRecvMessageCB(netMessage);
                }
            }
        }

        /// <summary>
        /// Both outputs are set to null whenever false is returned, so null data always means no
        /// message.
        /// </summary>
        public bool PullSendData(ref byte[] sendData, ref string key)
        {
            if(mSendQueue.Count == 0)
            {
                sendData = null;
                key = null;
                return false;
            }
            
            var message = mSendQueue.Dequeue();
            if(message == null)
            {
                sendData = null;
                key = null;
                return false;
            }
            else
            {
                sendData = message.Data;
                key = message.Key;
                return true;
            }
        }

        public void Free()
        {
            mSendQueue.Clear();
            mSendQueue = null;
            mRecvMessageCB = null;
        }

    }

}
