/*
 * Base for a channel that runs on its own background thread. CreateChannel picks a concrete
 * subclass by socket type, stores the error callback and starts the thread, which calls
 * ProcessData once per tick. Sends are queued through AddSendData and handled by that thread.
 * Close asks the thread to stop; the message group and subclass resources are then freed on the
 * worker thread after its loop exits.
 */
using System;

namespace LanraRel.Net
{
    internal abstract class NetChannel
    {        
        protected MessageGroup mMessageGroup;
        private NetThread mThread;         
        private Action<string, NetSocketErr> mErrorCallBack = null;

        /// <summary>
        /// Implementations set key to the message being handled, so Run can report that key along
        /// with any error.
        /// </summary>
        protected abstract NetSocketErr ProcessData(ref string key);
        protected string mRemote;

        protected NetChannel(Action<NetMessage> recvMessageCB)
        {            
            mMessageGroup = new MessageGroup(recvMessageCB);
            mThread = new NetThread(); 

        }

        public static NetChannel CreateChannel(NetSocketType socketType, Action<NetMessage> recvMessageCB, Action<string, NetSocketErr> errCB = null)
        {
            NetChannel newChannel = null;

            switch (socketType)
            {
                case NetSocketType.TcpAsync:
                    newChannel = new TcpAsyncChannel(recvMessageCB);
                    break;
                case NetSocketType.TcpSync:
                    newChannel = new TcpSyncChannel(recvMessageCB);
                    break;
                case NetSocketType.Http:
                    newChannel = new HttpChannel(recvMessageCB);
                    break;
            }

            newChannel.mErrorCallBack = errCB;
            newChannel.mThread.Start(newChannel.Run);

            return newChannel;
        }

        protected virtual void Free()
        {

        }

        /// <summary>
        /// One tick: a non-None error goes to the error callback with the key of the message
        /// involved, which is null when no message was pulled.
        /// </summary>
        private void Run()
        {
            string key = null;
            var err = ProcessData(ref key);

            if(mErrorCallBack != null && err != NetSocketErr.None)
            {
                mErrorCallBack(key, err);
            }
        }

        private void ThreadStopCB()
        {
            mMessageGroup.Free();
            mMessageGroup = null;            
            mThread = null;
            Free();
        }

        public virtual void SetRemote(string remote)
        {
            mRemote = remote;
        }

        public void Close()
        { 
            mThread.Stop(ThreadStopCB);            
        }

        public void AddSendData(string key, byte[] data)
        {
            mMessageGroup.PushSendData(data, key);
        }

    }

}
