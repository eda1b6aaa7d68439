/*
 * Holds an integer code and a byte payload as a plain pair. Free resets the code to -1 and drops
 * the payload reference, which is the same state the private parameterless constructor builds.
 */
namespace LanraRel
{
    public class Message
    {
        private int mCode;
        private byte[] mData;

        public Message(int code, byte[] data)
        {
            mCode = code;
            mData = data;
        }

        private Message() : this(-1, null)
        {

        }        

        public int Code
        {
            get
            {
                return mCode;
            }
        }

        public byte[] Data
        {
            get
            {
                return mData;
            }
        }

        public void Free()
        {
            mCode = -1;
            mData = null;
        }
    }
}
