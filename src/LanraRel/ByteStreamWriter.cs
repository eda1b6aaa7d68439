/*
 * Writes values one after another into a growing byte buffer, in network byte order (big-endian):
 * bool and byte take one byte, short two, int four and long eight. WriteUTF8 writes a string's
 * UTF-8 bytes alone; WriteUTF8WithLength puts their count in front as an unsigned short, and
 * writes a null string as an empty one. GetBuffer returns a copy of the bytes written so far.
 * ByteStreamReader reads the same layout back.
 */
using System;
using System.Text;

namespace LanraRel
{
    public class ByteStreamWriter : IDisposable
    {
        private const int CAPACITY_ADD = 512;
        private byte[] mBuffer;
        private int mLength;

        public ByteStreamWriter()
        {
            mBuffer = new byte[CAPACITY_ADD];
            mLength = 0;
        }

        private void EnsureCapacity(int count)
        {
            if (mLength + count > mBuffer.Length)
            {
                int size = mBuffer.Length << 1;
                byte[] dst = new byte[(mLength + count > size) ? mLength + count : size];
                Array.Copy(mBuffer, 0, dst, 0, mLength);
                mBuffer = dst;
            }
        }

        public void WriteBool(bool value)
        {
            WriteByte((byte)(value ? 1 : 0));
        }

        public void WriteByte(byte value)
        {
            EnsureCapacity(1);
            mBuffer[mLength++] = value;
        }

        public void WriteShort(int value)
        {
            EnsureCapacity(2);
            mBuffer[mLength++] = (byte)(value >> 8);
            mBuffer[mLength++] = (byte)value;
        }

        public void WriteInt(int value)
        {
            EnsureCapacity(4);
            mBuffer[mLength++] = (byte)(value >> 24);
            mBuffer[mLength++] = (byte)(value >> 16);
            mBuffer[mLength++] = (byte)(value >> 8);
            mBuffer[mLength++] = (byte)value;
        }

        public void WriteLong(long value)
        {
            WriteInt((int)(value >> 32));
            WriteInt((int)value);
        }

        public void WriteBytes(byte[] data)
        {
            WriteBytes(data, data.Length);
        }

        public void WriteBytes(byte[] data, int len)
        {
            EnsureCapacity(len);
            Array.Copy(data, 0, mBuffer, mLength, len);
            mLength += len;
        }

        public void WriteUTF8(string str)
        {
            WriteBytes(Encoding.UTF8.GetBytes(str));
        }

        public void WriteUTF8WithLength(string str)
        {
            byte[] data = Encoding.UTF8.GetBytes(str == null ? string.Empty : str);
            WriteShort(data.Length);
            WriteBytes(data);
        }

        public byte[] GetBuffer()
        {
            byte[] result = new byte[mLength];
            Array.Copy(mBuffer, 0, result, 0, mLength);
            return result;
        }

        public void Dispose()
        {
            mBuffer = null;
            mLength = 0;
        }
    }
}
