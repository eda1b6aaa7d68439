/*
 * Keeps a list of network channels, each tagged with an integer ID chosen by the caller, and
 * routes calls to them. CreateChannel builds a channel of the requested socket type and stores it.
 * SetChannelRemote and SendData scan the list for the first entry with a matching ID and forward
 * the call to it, returning false when no ID matches. Free closes every channel.
 */
using System;
using System.Collections.Generic;

namespace LanraRel.Net
{
    internal class Manager
    {        
        /// <summary>
        /// Pairs a channel with its ID; Free resets the ID to -1, asks the channel to close and
        /// drops the reference to it.
        /// </summary>
        private class Channel
        {
            private NetChannel mChannel;
            private int mID = -1;

            public Channel(int id, NetChannel nc)
            {
                mID = id;
                mChannel = nc;
            }

            public int ID
            {
                get
                {
                    return mID;
                }
            }

            public NetChannel ChannelIns
            {
                get
                {
                    return mChannel;
                }
            }

            public void Free()
            {
                mID = -1;
                mChannel.Close();
                mChannel = null;
            }
        }

        private List<Channel> mChannelGroup;

        public Manager()
        {
            mChannelGroup = new List<Channel>();
        }
        
        /// <summary>
        /// Each channel finishes closing on its own worker thread after that thread's loop ends, so
        /// this can return before the channels are done. The list is set to null, so any later call
        /// on this manager throws.
        /// </summary>
        public void Free()
        {
            for(int i = 0; i < mChannelGroup.Count; i++)
            {
                mChannelGroup[i].Free();
            }

            mChannelGroup.Clear();
            mChannelGroup = null;
        }

        /// <summary>
        /// Duplicate IDs are not rejected; a later channel that reuses an ID is never reached,
        /// because lookups stop at the first match.
        /// </summary>
        public void CreateChannel(NetSocketType socketType, int channelId, Action<NetMessage> recvMessageCB, Action<string, NetSocketErr> errCB)
        {
            var newChannel = NetChannel.CreateChannel(socketType, recvMessageCB, errCB);

            mChannelGroup.Add(new Channel(channelId, newChannel));
        }

        public bool SetChannelRemote(int channelId, string remote)
        {
            for(int i = 0; i < mChannelGroup.Count; i++)
            {
                if (mChannelGroup[i].ID == channelId) {

                    mChannelGroup[i].ChannelIns.SetRemote(remote);

                    return true;
                }
            }

            return false;
        }

        public bool SendData(int channelId, string messageKey, byte[] data)
        {
            for(int i = 0; i < mChannelGroup.Count; i++)
            {
                if(mChannelGroup[i].ID == channelId)
                {
                    mChannelGroup[i].ChannelIns.AddSendData(messageKey, data);
                    return true;
                }
            }

            return false;
        }

    }
}
