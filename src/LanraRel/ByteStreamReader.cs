/*
 * Reads back, in order, what ByteStreamWriter wrote: network byte order (big-endian), bool and
 * byte in one byte, short and ushort in two, int in four, long in eight, and a string as an
 * unsigned short byte count followed by that many UTF-8 bytes. The position moves past a value
 * before its bytes are read, so a read past the end throws and leaves IsEnd() true.
 */
using System;
using System.Text;

namespace LanraRel
{
    public class ByteStreamReader : IDisposable
    {
        private byte[] mData;
        private int mPosition;

        public ByteStreamReader(byte[] data)
        {
            mData = data;
            mPosition = 0;
        }

        public bool IsEnd()
        {
            return mPosition >= mData.Length;
        }

        public bool ReadBool()
        {
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            return mData[mPosition++];
        }

        public short ReadShort()
        {
            return (short)ReadUShort();
        }

        public ushort ReadUShort()
        {
            int pos = mPosition;
            mPosition += 2;
            return (ushort)((mData[pos] << 8) | mData[pos + 1]);
        }

        public int ReadInt()
        {
            int pos = mPosition;
            mPosition += 4;
            return (mData[pos] << 24) | (mData[pos + 1] << 16) | (mData[pos + 2] << 8) | mData[pos + 3];
        }

        public long ReadLong()
        {
            long high = (uint)ReadInt();
            long low = (uint)ReadInt();
            return (high << 32) | low;
        }

        public byte[] ReadBytes(int len)
        {
            int pos = mPosition;
            mPosition += len;
            byte[] result = new byte[len];
            Array.Copy(mData, pos, result, 0, len);
            return result;
        }

        public string ReadUTF8WithLength()
        {
            int len = ReadUShort();
            int pos = mPosition;
            mPosition += len;
            return Encoding.UTF8.GetString(mData, pos, len);
        }

        public void Dispose()
        {
            mData = null;
        }
    }
}
