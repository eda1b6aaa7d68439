// The game server's plain stand-in, not a rebuilt server: the inverse of the game's MessageCenter
// (PackageMessage -> gzip -> EncryptByte with cipher 5), mirroring its code with the game's own
// CipherCode tables, byte streams and Ionic.Zlib. A request holds one message from one device; a
// response holds any number of replies: short 127, one byte, then per reply ushort len, int code,
// len-6 bytes.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using LanraRel;

namespace GameServer
{
    public static class Codec
    {
        public const int Cipher = 5;

        // Returns the device id (the UID in the package header) and the message.
        public static string DecodeRequest(byte[] body, out Message msg)
        {
            byte[] data = (byte[])body.Clone();
            Decrypt(data);
            byte[] plain = Gunzip(data);
            using (var r = new ByteStreamReader(plain))
            {
                r.ReadShort(); // 127
                r.ReadShort(); // the length, which overflows for a big save: the data is the rest
                int uidLen = r.ReadShort();
                string uid = Encoding.UTF8.GetString(r.ReadBytes(uidLen));
                int code = r.ReadInt();
                msg = new Message(code, r.ReadBytes(plain.Length - (2 + 2 + 2 + uidLen + 4)));
                return uid;
            }
        }

        // The plain package of replies, as the game's UnPackageMessage reads it.
        public static byte[] Package(IEnumerable<Message> replies)
        {
            using (var w = new ByteStreamWriter())
            {
                w.WriteShort(127);
                w.WriteByte(0);
                foreach (Message m in replies)
                {
                    w.WriteShort(m.Data.Length + 6);
                    w.WriteInt(m.Code);
                    w.WriteBytes(m.Data);
                }
                return w.GetBuffer();
            }
        }

        // A plain package gzipped and enciphered, as the game's RecvMessage takes it.
        public static byte[] Encode(byte[] package)
        {
            var ms = new MemoryStream();
            using (var z = new GZipStream(ms, CompressionMode.Compress))
                z.Write(package, 0, package.Length);
            byte[] data = ms.ToArray();
            Replace(data, CipherCode.ENCRYPT_CODE);
            Shift(data, true);
            Replace(data, CipherCode.ENCRYPT_CODE);
            Shift(data, true);
            return data;
        }

        public static byte[] EncodeReplies(IEnumerable<Message> replies)
        {
            return Encode(Package(replies));
        }

        static byte[] Gunzip(byte[] data)
        {
            var outStream = new MemoryStream();
            using (var z = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                z.CopyTo(outStream);
            return outStream.ToArray();
        }

        static void Decrypt(byte[] data)
        {
            Shift(data, false);
            Replace(data, CipherCode.DECRYPT_CODE);
            Shift(data, false);
            Replace(data, CipherCode.DECRYPT_CODE);
        }

        static void Shift(byte[] data, bool isLeft)
        {
            int size = data.Length;
            if (isLeft)
            {
                byte first = data[0];
                for (int i = 0; i < size; i++)
                    data[i] = (byte)((data[i] << 2) + ((i == size - 1 ? first : data[i + 1]) >> 6));
            }
            else
            {
                byte last = data[size - 1];
                for (int i = size - 1; i >= 0; i--)
                    data[i] = (byte)((data[i] >> 2) + ((i == 0 ? last : data[i - 1]) << 6));
            }
        }

        static void Replace(byte[] data, byte[,] keys)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(keys[Cipher, data[i] & 15] + (keys[Cipher, data[i] >> 4] << 4));
        }
    }
}
