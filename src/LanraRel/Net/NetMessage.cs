/*
 * Pairs a byte payload with an optional string key and exposes both read-only. It carries a queued
 * request, and then its response, between MessageGroup and the channels.
 */
namespace LanraRel.Net
{    
    internal class NetMessage
    {
        private byte[] mData = null;
        private string mKey = null;

        private NetMessage()
        {
            mData = null;
            mKey = null;
        }

        public NetMessage(byte[] sendData, string key)
        {
            mData = sendData;
            mKey = key;
        }

        public byte[] Data
        {
            get
            {
                return mData;
            }
        }

        public string Key
        {
            get
            {
                return mKey;
            }
        }

    }

}
