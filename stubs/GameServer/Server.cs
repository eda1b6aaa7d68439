// The game server's plain stand-in, not a rebuilt server: listens on 127.0.0.1 for the HTTP POSTs
// the game's HttpChannel sends (request lines ended by "\r\n", a Content-Length, "Connection: close"),
// takes each body apart with Codec, lets Store answer the message and sends the reply back with a
// Content-Length, closing the connection as the game's TcpSocket reads up to the close.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanraRel;

namespace GameServer
{
    public class Server
    {
        TcpListener mListener;
        Thread mThread;

        public Store Store { get; }
        public int Port { get; private set; }
        public Action<string> Log;

        public Server(Settings settings)
        {
            Store = new Store(settings);
        }

        // Port 0 takes a free one (see Port).
        public void Start(int port)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            mThread = new Thread(Run) { IsBackground = true, Name = "GameServer" };
            mThread.Start();
        }

        public void Stop()
        {
            mListener.Stop();
            mThread.Join();
        }

        void Run()
        {
            while (true)
            {
                TcpClient client;
                try { client = mListener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                using (client)
                {
                    try { Serve(client.GetStream()); }
                    catch (Exception e) { Log?.Invoke("error: " + e.Message); }
                }
            }
        }

        void Serve(NetworkStream stream)
        {
            stream.ReadTimeout = 10000;
            var head = new MemoryStream();
            int end;
            while ((end = HeadEnd(head.GetBuffer(), (int)head.Length)) < 0)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return;
                head.WriteByte((byte)b);
            }
            string[] lines = Encoding.UTF8.GetString(head.GetBuffer(), 0, end).Replace("\r", "").Split('\n');
            int length = 0;
            foreach (string line in lines)
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring("Content-Length:".Length).Trim());
            byte[] body = new byte[length];
            for (int got = 0, n; got < length; got += n)
                if ((n = stream.Read(body, got, length - got)) <= 0)
                    return;

            if (!lines[0].StartsWith("POST ") || length == 0)
            {
                Respond(stream, "405 Method Not Allowed", new byte[0]);
                return;
            }
            Message msg;
            string uid = Codec.DecodeRequest(body, out msg);
            Message reply = Store.Answer(uid, msg);
            Log?.Invoke(string.Format("{0} {1} {2}", uid, msg.Code, reply == null ? "unanswered" : "answered"));
            Respond(stream, "200 OK", Codec.EncodeReplies(reply == null ? new Message[0] : new[] { reply }));
        }

        // The header ends at a blank line: "\r\n\r\n" (as the game writes it) or "\n\n".
        static int HeadEnd(byte[] b, int len)
        {
            if (len >= 2 && b[len - 1] == '\n' && (b[len - 2] == '\n' || (len >= 4 && b[len - 2] == '\r' && b[len - 3] == '\n')))
                return len;
            return -1;
        }

        static void Respond(NetworkStream stream, string status, byte[] body)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
