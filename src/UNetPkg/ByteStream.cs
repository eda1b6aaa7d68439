/*
 * A growable byte buffer. The byte-array constructor wraps the given array without copying it,
 * while the offset constructor copies only the requested slice. Growth always allocates a new
 * array and copies the old bytes into it.
 */
namespace UNetPkg
{
    using System;
    using UnityEngine;

    public class ByteStream : IDisposable
    {
        private static int CAPACITY_ADD = 512;
        private byte[] buff;
        private int Capacity;

        public ByteStream()
        {
            this.Capacity = CAPACITY_ADD;
            this.buff = new byte[this.Capacity];
        }

        public ByteStream(int capacity)
        {
            this.Capacity = capacity;
            this.buff = new byte[this.Capacity];
        }

        public ByteStream(byte[] data)
        {
            this.Capacity = data.Length;
            this.buff = data;
        }

        public ByteStream(byte[] data, int offset, int len)
        {
            this.Capacity = len;
            this.buff = new byte[len];
            Array.Copy(data, offset, this.buff, 0, len);
        }

        private void EnsureCapacity(int destlen)
        {
            if (destlen > this.Capacity)
            {
                this.Grow(destlen);
            }
        }

        private void Grow(int destlen)
        {
            // At the maximum size an error is logged and the buffer is left unchanged.
            if (this.Capacity >= 0x7fffffff)
            {
                Debug.LogError("ByteStream mData Length is Max.");
            }
            else
            {
                // The new size is double the capacity or destlen, whichever is larger. With
                // Capacity 512, a request for 600 allocates 1024 bytes, while a request for 1500
                // allocates 1500.
                int num = this.Capacity << 1;
                byte[] dst = new byte[(destlen > num) ? destlen : num];
                Array.Copy(this.buff, 0, dst, 0, this.buff.Length);
                this.buff = dst;
                this.Capacity = dst.Length;
            }
        }

        public void Dispose()
        {
            this.buff = null;
        }
    }
}
