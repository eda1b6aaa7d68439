/*
 * Sends each queued payload as the body of an HTTP/1.0 request over a fresh TCP connection and
 * hands the response body back under the same key. SetRemote splits a URL into host, port and
 * path. Each ProcessData call pulls one pending send from mMessageGroup, connects, sends the
 * request built by PackageHttpData, receives the reply and pushes the body extracted by
 * UnPackageHttpData. Headers added with AddHeader or AddHeaders go into every request.
 */
using System;
using System.Text;
using System.Collections;

namespace LanraRel.Net
{
	internal class HttpChannel : NetChannel
	{
        private static string URL_HTTP_TAG = "http://";
        private static char[] URL_RESP_SPLIT_SPACE = new char[]{' '};

		private string mAddr;
		private string mContext = String.Empty;
        private bool isPost = true;

		/// <summary>
		/// Extra request headers, written in sorted key order. Adding the same key twice throws,
		/// because SortedList rejects duplicate keys.
		/// </summary>
		private SortedList mHeader = new SortedList();
        private SortedList mRecHeader = new SortedList();

		public HttpChannel(Action<NetMessage> recvMessageCB) : base(recvMessageCB) {}

        protected override void Free()
        {
            mHeader.Clear();
            mRecHeader.Clear();
            mContext = String.Empty;
            mAddr = null;
        }

		public void AddHeader(string hkey, string hvalue)
		{
			mHeader.Add(hkey,hvalue);
		}

		public void AddHeaders(SortedList headers)
		{
			for (int i = 0; i < headers.Count; i++)
			{
				mHeader.Add(headers.GetKey(i), headers.GetByIndex(i));
			}
		}

        public override void SetRemote(string url)
        {
            if (url == null || url.Length == 0)
            {
                NetUtility.LogError("URL is null or empty");
                return;
            }

            // parse url
            int offset = -1;
            // For a URL with the tag, a host, ':8080' and '/api', mContext becomes '/api', mAddr
            // becomes the host and the base remote becomes host plus ':8080'. With no colon, the
            // port defaults to 80.
            if ((offset = url.IndexOf(URL_HTTP_TAG)) >= 0) // if with http tag, remove it
            {
                url = url.Substring(offset + URL_HTTP_TAG.Length);
            }

            // The check is > 0, so a slash at index 0 is not split off as a path.
            if ((offset = url.IndexOf('/')) > 0) // split url & context
            {
                mContext = url.Substring(offset);
                url = url.Substring(0, offset);
            }

            string addr = String.Empty;
            int port = 80;

            if ((offset = url.IndexOf(':')) >= 0)
            {
                addr = url.Substring(0, offset);
                // A non-numeric port makes Int32.Parse throw.
                port = Int32.Parse(url.Substring(offset + 1));
            }
            else
            {
                addr = url;
            }

            mAddr = addr;
            base.SetRemote(addr + ":" + port);
        }

		/// <summary>
		/// Each call handles at most one pending send. With nothing queued it returns None without
		/// connecting; on a socket error it returns that error with key set and pushes nothing.
		/// </summary>
		protected override NetSocketErr ProcessData(ref string key)
        {
			// The socket lives only for this request and is disposed on every return path.
			using (TcpSocket tmpSocket = new TcpSocket())
			{
                byte[] sendBuffer = null;

                if (mMessageGroup.PullSendData(ref sendBuffer, ref key))
                {
                    NetSocketErr state = tmpSocket.Connect(mRemote, false);
                    if (state != NetSocketErr.None)
                    {
                        return state;
                    }

                    state = tmpSocket.Send(PackageHttpData(sendBuffer));
                    if (state != NetSocketErr.None)
                    {
                        return state;
                    }

                    byte[] resultBuffer = null;
                    state = tmpSocket.Recv(ref resultBuffer);
                    if (state != NetSocketErr.None)
                    {
                        return state;
                    }
                    byte[] recvBuffer = UnPackageHttpData(resultBuffer);
                    // A non-200 response pushes null for this key.
                    mMessageGroup.PushRecvData(recvBuffer, key);

                    return state;
                }
                else
                {
                    return NetSocketErr.None;
                }
			}
		}

		private byte[] PackageHttpData(byte[] data)
		{
            using (ByteStreamWriter streamWriter = new ByteStreamWriter())
            {
                // request line
                if (isPost)
                    streamWriter.WriteUTF8("POST ");
                else
                    streamWriter.WriteUTF8("GET ");

                // An empty path becomes '/' in the request line.
                if (String.IsNullOrEmpty(mContext))
                    streamWriter.WriteUTF8("/ HTTP/1.0");
                else
                    streamWriter.WriteUTF8(mContext + " HTTP/1.0");

                // http header
                if (!String.IsNullOrEmpty(mAddr))
                    streamWriter.WriteUTF8("\r\nHost: " + mAddr);

                for (int i = 0; i < mHeader.Count; i++)
                {
                    string dkey = (string)mHeader.GetKey(i);
                    string dvalue = (string)mHeader.GetByIndex(i);
                    streamWriter.WriteUTF8("\r\n" + dkey + ": " + dvalue);
                }

                // data
                streamWriter.WriteUTF8("\r\nContent-Length: " + data.Length);
                // The blank line ends the header block, and the payload follows as raw bytes.
                streamWriter.WriteUTF8("\r\nConnection: close\r\n\r\n");
                streamWriter.WriteBytes(data);

                byte[] buffer = streamWriter.GetBuffer();
                NetUtility.Log("Packaged Http Request:\n" + Encoding.UTF8.GetString(buffer));
                return buffer;
            }
		}

        private byte[] UnPackageHttpData(byte[] recByte)
        {
            string[] data = AnalyzeData(recByte);

            // line 0
            string[] result = data[0].Split(URL_RESP_SPLIT_SPACE, StringSplitOptions.RemoveEmptyEntries);

            // The status code is the second space-separated token of the first line; fewer tokens
            // or a non-numeric code throws.
            int flag = int.Parse(result[1]);
            string desc = result.Length > 2 ? result[2] : String.Empty;

            // code OK
            if (flag == 200)
            {
                int len = -1;
                for (int i = 1; i < data.Length; i++)
                {
                    if (data[i].StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        len = int.Parse(data[i].Substring("Content-Length:".Length).Trim());
                        break;
                    }
                }
                // Without a Content-Length header, the body is everything after the first blank
                // line.
                if (len < 0)
                    len = recByte.Length - BodyOffset(recByte);
                byte[] desByte = new byte[len];
                // The body is copied from the end of the buffer, so nothing may follow it. For
                // example, from 'HTTP/1.0 200 OK', 'Content-Length: 3', a blank line and 'abc',
                // the last 3 bytes 'abc' are returned.
                Array.Copy(recByte, recByte.Length - len, desByte, 0, len);
                return desByte;
            }
            else // not OK
            {
                NetUtility.LogWarning("Server is out of service");
                return null;
            }
        }

        /// <summary>
        /// Returns the index just past the first CR LF CR LF, or data.Length if there is none,
        /// which gives a zero-length body.
        /// </summary>
        private static int BodyOffset(byte[] data)
        {
            for (int i = 0; i + 3 < data.Length; i++)
            {
                if (data[i] == 13 && data[i + 1] == 10 && data[i + 2] == 13 && data[i + 3] == 10)
                    return i + 4;
            }
            return data.Length;
        }

        private string[] AnalyzeData(byte[] data)
        {
            // UTF-8 to String, cut by \r\n
            ArrayList array = new ArrayList();

            // Splits at each CR LF into UTF-8 lines and stops at the first empty line, so body
            // bytes are never decoded.
            int readPos = 0;
            int pos = 0;
            int length = 0;

            // look for \r\n
            for (; readPos < data.Length - 1; readPos++)
            {
                if (data[readPos] == 13 && data[readPos + 1] == 10)
                {
                    string line = Encoding.UTF8.GetString(data, pos, length);
                    array.Add(line);
                    readPos++;
                    pos = readPos + 1;
                    length = 0;

                    // blank line, data start
                    if (line.Length == 0)
                        break;

                }
                else
                {
                    length++;
                }
            }

            // remove blanks
            for (int i = array.Count - 1; i >= 0; i--)
            {
                // Blank lines are removed, so data[0] in UnPackageHttpData is the status line.
                if (String.IsNullOrEmpty((string)array[i]))
                    array.RemoveAt(i);
            }

            return (string[])array.ToArray(typeof(string));
        }
	}
}
