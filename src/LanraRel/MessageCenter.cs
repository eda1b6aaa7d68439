/*
 * Turns application messages into framed, compressed and scrambled byte buffers, hands them to
 * channels held by a Manager, and turns the replies back into messages. SendMessage gives each
 * message a unique key and records it in mSendData once the manager accepts it. The channel later
 * calls RecvMessage or ErrorCallBack with that key. RecvMessage undoes the send steps in reverse
 * order and queues the decoded messages only for a key that is still pending, and GetRecvMessage
 * drains that queue. Free releases everything, and the instance cannot be used after it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using LanraRel.Net;
using Ionic.Zlib;

namespace LanraRel
{
    public class MessageCenter
    {
        // message encode head length.
        private static int HeadLen = 0;
        // uid.
        private static byte[] UID = null;

        /// <summary>
        /// Owns the channels; channel creation, remote setup and sending all go through it.
        /// </summary>
        private Manager mManager = null;
        private Action<NetSocketErr,Message> mErrorCB = null;
        /// <summary>
        /// Holds messages that were sent and are awaiting a reply, keyed by send key. An entry is
        /// removed when its reply arrives, and error callbacks look up the message here.
        /// </summary>
        private Dictionary<string, Message> mSendData = null;
        /// <summary>
        /// Decoded incoming messages waiting for GetRecvMessage; RecvMessage and GetRecvMessage
        /// lock on this list.
        /// </summary>
        private List<Message> mRecvData = null;
        private int mKeyIndex = 0;

        /// <summary>
        /// net message client.
        /// </summary>
        /// <param name="errCB">Error Message callback.</param>
        public MessageCenter(Action<NetSocketErr,Message> errCB)
        {
            mManager = new Manager();
            mErrorCB = errCB;

            mSendData = new Dictionary<string,Message>();
            mRecvData = new List<Message>();
        }

        static MessageCenter()
        {
            NetUtility.IsDebugMode = false;
            // message head(head type and head length).
            HeadLen += 4;
            // HeadLen ends as 8 and is added into the length field written by PackageMessage.
            HeadLen += 4;

            // Computed once, when the class is first used, and embedded in every outgoing frame.
            UID = Encoding.UTF8.GetBytes(StateManager.Instance.UUID());
        }

        /// <summary>
        /// error data callback.
        /// </summary>
        /// <param name="key">Key.</param> 
        private void ErrorMessageCallBack(string key, NetSocketErr err)
        {
            // If the key is not pending, the callback still fires, with a null message;
            // ErrorCallBack stays silent for unknown keys instead.
            if (mErrorCB!=null)
            {
                Message msg = null;
                if (mSendData.ContainsKey(key))
                {
                    msg = mSendData[key];
                }
                if (mErrorCB != null)
                {
                    mErrorCB(err, msg);
                }
            }
        }

        /// <summary>
        /// create a channel to send data.
        /// </summary>
        /// <param name="socketType">socket type can be tcp/http/udp.</param>
        /// <param name="channelId">Channel identifier.</param>
        public void CreateChannel(NetSocketType socketType, int channelId)
        {
            // RecvMessage and ErrorCallBack become this channel's callbacks, so replies and
            // failures come back carrying the send key.
            mManager.CreateChannel(socketType, channelId, RecvMessage, ErrorCallBack);
        }


        /// <summary>
        /// set remote
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="remote">Remote.</param>
        public void SetRemote(int channelId, string remote)
        {
            if(!mManager.SetChannelRemote(channelId, remote))
                NetUtility.LogError("LanraRel MessageCenter : Can't find channel id = " + channelId);
        }

        /// <summary>
        /// send message.
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="code">message code.</param>
        /// <param name="data">message data.</param>
        public void SendMessage(int channelId, int code, byte[] data)
        {
            // A millisecond timestamp plus the running counter keeps keys distinct, even for two
            // sends from this instance in the same millisecond.
            string key = DateTime.Now.ToString("yyMMddHHmmssfff") + "_" + (mKeyIndex++);
            Message msg = new Message(code, data);
            // The order matters: frame, then gzip, then scramble with cipher row 5. RecvMessage
            // undoes these steps in reverse with the same row.
            byte[] buffer = PackageMessage(msg);
            // If compression fails, CompressString hands back the uncompressed bytes.
            CompressString(buffer, out buffer);
            EncryptByte(ref buffer, 5);
            // add the Message to Dictionary.
            if(!mManager.SendData(channelId, key, buffer))
                NetUtility.LogError("LanraRel MessageCenter : Can't find channel id = " + channelId);
            else 
            {
                // The message is tracked only after the manager accepted it, so a send to an
                // unknown channel leaves nothing pending.
                if (!mSendData.ContainsKey(key))
                {
                    mSendData.Add(key, msg);
                }
            }
        }

        /// <summary>
        /// receive data call back.
        /// </summary>
        /// <param name="nm">Nm.</param>
        private void RecvMessage(LanraRel.Net.NetMessage nm)
        {
            byte[] buffer = nm.Data;
            DecryptByte(ref buffer, 5);
            DeCompressByteArray(buffer, out buffer);
            Message[] msgs = UnPackageMessage(buffer);
            // Replies whose key is not pending are decoded but dropped. Removing the entry means
            // each key is matched at most once.
            if (mSendData.ContainsKey(nm.Key))
            {
                Message msg = mSendData[nm.Key];
                mSendData.Remove(nm.Key);
                // dispatch the received message.
                lock (mRecvData) mRecvData.AddRange(msgs);
            }
        }

        /// <summary>
        /// error data callback.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="err">Error.</param>
        private void ErrorCallBack(string key, NetSocketErr err)
        {
            // Only failures for pending keys reach the callback, and the entry stays in mSendData.
            if (mErrorCB!=null)
            {
                if (mSendData.ContainsKey(key))
                {
                    Message msg = mSendData[key];
                    if (mErrorCB != null)
                    {
                        mErrorCB(err, msg);
                    }
                }
            }   
        }

        public Message[] GetRecvMessage()
        {
            // The copy is taken and the list cleared under the same lock, so nothing appended
            // between the two steps is lost. An empty queue yields an empty array.
            lock (mRecvData) try
            {
                return mRecvData.ToArray();
            }
            finally
            {
                mRecvData.Clear();
            }
        }

        /// <summary>
        /// Free this instance.
        /// </summary>
        public void Free()
        {
            // All fields are nulled, so any later call on this instance throws.
            mManager.Free();
            mManager = null;
            mErrorCB = null;
            mSendData.Clear();
            mSendData = null;
            mRecvData.Clear();
            mRecvData = null;
        }

        /// <summary>
        /// package the message.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="msg">Message.</param>
        private static byte[] PackageMessage(Message msg)
        {
            ByteStreamWriter w = new ByteStreamWriter();
            try
            {
                // Frame layout: marker 127, length, UID length, UID bytes, int code, then the
                // data.
                w.WriteShort(127);
                // The length adds 2, the UID length and HeadLen (8) to the data length; for
                // example, a 16-byte UID with 10 data bytes gives 36.
                w.WriteShort(2 + UID.Length + HeadLen + msg.Data.Length);
                w.WriteShort(UID.Length);
                w.WriteBytes(UID);
                w.WriteInt(msg.Code);
                w.WriteBytes(msg.Data);
                return w.GetBuffer();
            }
            catch
            {
                // Any write failure yields null instead of a buffer.
                NetUtility.LogError("Package Message Data.");
                return null;
            }
            finally
            {
                w.Dispose();
                w = null;
            }
        }

        /// <summary>
        /// unpackage message.
        /// </summary>
        /// <returns>The package message.</returns>
        /// <param name="data">Data.</param>
        private static Message[] UnPackageMessage(byte[] data)
        {
            List<Message> temp = new List<Message>();
            // Null or empty input, including the null left by a failed decompression, yields an
            // empty array.
            if (data == null || data.Length == 0)
                return temp.ToArray();

            ByteStreamReader reader = new ByteStreamReader(data);

            int len = 0;
            int code = -1;
            byte[] tembuffer = null;
            // Input that does not start with the 127 marker produces no messages; after the
            // marker, one byte is skipped.
            if (reader.ReadShort() == 127)
            {
                reader.ReadByte();
                while(!reader.IsEnd())
                {
                    try
                    {
                        // Each record is a ushort length, an int code and length minus 6 data
                        // bytes, so the length counts itself and the code; for example, a length
                        // of 16 carries 10 data bytes.
                        len = reader.ReadUShort();
                        code = reader.ReadInt();
                        tembuffer = reader.ReadBytes(len-6);
                        Message tmsg = new Message(code, tembuffer);
                        temp.Add(tmsg);
                    }
                    catch
                    {
                        // A record that throws is logged with the last code read, and the loop
                        // continues from the reader's current position.
                        NetUtility.LogError(string.Format("UnPackage Message Data -- Code = {0}", code));
                    }
                }
            }
            tembuffer = null;
            reader.Dispose();
            reader = null;
            return temp.ToArray();
        }

        /// <summary>
        /// compress string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool CompressString(byte[] str, out byte[] result)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            ms.Position = 0;

            GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress);
            try
            {
                byte[] strBuff = str;
                string s = string.Empty;
                // Each byte is logged as a signed value, both before and after compression.
                for (int i = 0; i < strBuff.Length; i++)
                {
                    s += " " + (sbyte)strBuff[i];
                }
                NetUtility.Log("before compress : " + s);
                zipStream.Write(strBuff, 0, strBuff.Length);
                // Closing the gzip stream writes its remaining data and trailer into ms, so
                // ToArray has to come after it. MemoryStream.ToArray still works once the stream
                // is closed.
                zipStream.Close();
                result = ms.ToArray();

                s = string.Empty;
                for (int i = 0; i < result.Length; i++)
                {
                    s += " " + (sbyte)result[i];
                }
                NetUtility.Log("after compress : " + s);
                NetUtility.Log("compress result: " + strBuff.Length + "--->" + result.Length);
                return true;
            }
            catch
            {
                // On failure the caller gets the input bytes back unchanged, along with false.
                result = str;
                return false;
            }
            finally
            {
                zipStream.Dispose();
                ms.Close();
                ms.Dispose();
            }
        }

        /// <summary>
        /// decompress byte array to string
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        private static void DeCompressByteArray(byte[] data, out byte[] result)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
            ms.Position = 0;
            System.IO.MemoryStream outStream = new System.IO.MemoryStream();
            byte[] block = new byte[1024];

            GZipStream zipStream = new GZipStream(ms, CompressionMode.Decompress);
            try
            {
                int bytesRead = 0;
                while (true)
                {
                    // Reads in 1024-byte blocks until Read returns no data, appending each block
                    // to outStream.
                    bytesRead = zipStream.Read(block, 0, 1024);
                    if (bytesRead <= 0)
                        break;
                    else
                        outStream.Write(block, 0, bytesRead);
                }
                zipStream.Close();
                result = outStream.ToArray();

            }
            catch (Exception ex)
            {
                NetUtility.LogError(ex.ToString());
                // A corrupt or non-gzip buffer leaves result null, which UnPackageMessage turns
                // into an empty array.
                result = null;
                NetUtility.LogError("decompress data error.");
            }
            finally
            {
                zipStream.Dispose();
                ms.Close();
                ms.Dispose();
                outStream.Close();
                outStream.Dispose();
            }
        }


        /// <summary>
        /// Applies nibble substitution then a 2-bit left rotation, twice. DecryptByte undoes this
        /// as a right rotation then inverse substitution, twice, so the two methods must stay
        /// mirrored step for step.
        /// </summary>
        private static void EncryptByte(ref byte[] data, int cipherID)
        {
            ReplaceByte(ref data, CipherCode.ENCRYPT_CODE, cipherID);
            ShiftByte(ref data, true, 2);
            ReplaceByte(ref data, CipherCode.ENCRYPT_CODE, cipherID);
            ShiftByte(ref data, true, 2);
        }

        private static void DecryptByte(ref byte[] data, int cipherID)
        {
            ShiftByte(ref data, false, 2);
            ReplaceByte(ref data, CipherCode.DECRYPT_CODE, cipherID);
            ShiftByte(ref data, false, 2);
            ReplaceByte(ref data, CipherCode.DECRYPT_CODE, cipherID);
        }

        /// <summary>
        /// Rotates the whole array as one bit string by bits positions, carrying bits across byte
        /// boundaries and wrapping the ends; it expects at least one byte. For example, with bits
        /// 2, a left rotation turns {0x81, 0x40} into {0x05, 0x02}.
        /// </summary>
        private static void ShiftByte(ref byte[] data, bool isLeft, int bits)
        {
            int size = data.Length;
            int bitsN = 8 - bits;
            if (isLeft == true)
            {
                // The first byte is saved because it is overwritten before the last byte needs it.
                // The ascending loop reads data[i + 1] before that byte changes.
                byte first = data[0];
                for (int i = 0; i < size; i++)
                {
                    if (i == size - 1)
                    {
                        data[i] = (byte)((data[i] << bits) + (first >> bitsN));
                    }
                    else
                    {
                        data[i] = (byte)((data[i] << bits) + (data[i + 1] >> bitsN));
                    }
                }
            }
            else
            {
                // Mirrors the left case: the last byte is saved, and the descending loop reads
                // data[i - 1] before it changes.
                byte last = data[size - 1];
                for (int i = size - 1; i >= 0; i--)
                {
                    if (i == 0)
                    {
                        data[i] = (byte)((data[i] >> bits) + (last << bitsN));
                    }
                    else
                    {
                        data[i] = (byte)((data[i] >> bits) + (data[i - 1] << bitsN));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each nibble through row idx of keys; for example, byte 0x3A takes keys[idx, 3]
        /// in its high half and keys[idx, 10] in its low half. Decryption restores data only if the
        /// DECRYPT_CODE row maps each value back to what the ENCRYPT_CODE row produced from it.
        /// </summary>
        private static void ReplaceByte(ref byte[] data, byte[,] keys, int idx)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)(keys[idx, data[i] & 15] + (keys[idx, data[i] >> 4] << 4));
            }
        }
    }
}
