/*
 * Checks how the game reads server replies sent over HTTP. Exchange starts a responder on a free
 * loopback port that takes one request and writes back whatever byte pieces the test supplies.
 * Meanwhile the game's MessageCenter sends a SYNC_TIME request on an Http channel, and the test
 * polls until messages arrive. The first three tests vary the reply bytes: several replies in one
 * body, one reply cut in two writes, and a malformed reply after a good one. The last test runs
 * the GameServer Server and checks that a time sync through TimeManager sets the game's server
 * time and is recorded by the server.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer;
using LanraRel;
using LanraRel.Net;
using UnityEngine;
using Xunit;

// The game server stand-in's framing, read by the game's own MessageCenter and HttpChannel, and a
// round trip through the game's own NetManager.
public class ServerTests
{
    /// <summary>
    /// Resets the engine, points StateManager at the given port, adds its component and runs one
    /// frame before anything is sent through it.
    /// </summary>
    static void StartGame(int port)
    {
        Engine.Reset();
        StateManager.RemoteAddress = "127.0.0.1:" + port + "/game_service/spirit";
        new GameObject("StateManager").AddComponent<StateManager>();
        Engine.Frame();
    }

    /// <summary>
    /// Polls done, running an engine frame between polls unless frames is false, and stops after
    /// about 5 seconds; it returns the last result, so a caller can assert on a timeout.
    /// </summary>
    static bool Until(Func<bool> done, bool frames = true)
    {
        var sw = Stopwatch.StartNew();
        bool ok;
        while (!(ok = done()) && sw.ElapsedMilliseconds < 5000)
        {
            if (frames) Engine.Frame();
            Thread.Sleep(5);
        }
        return ok;
    }

    // Answers one request of the game's HttpChannel with the pieces given, a pause between each.
    static Message[] Exchange(params Func<byte[], byte[]>[] pieces)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint and given
        // to the game.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var responder = System.Threading.Tasks.Task.Run(() =>
        {
            using (var client = listener.AcceptTcpClient())
            {
                var s = client.GetStream();
                // The header is read one byte at a time until the blank line that ends it.
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
                // The body length comes from the Content-Length line; 16 is the length of the
                // "Content-Length: " prefix that Substring skips.
                int len = int.Parse(head.ToString().Split('\n').First(l => l.StartsWith("Content-Length: ")).Substring(16));
                var body = new byte[len];
                // Read can return fewer bytes than asked for, so it loops until the whole body has
                // arrived.
                for (int got = 0; got < len; ) got += s.Read(body, got, len - got);
                foreach (var piece in pieces)
                {
                    byte[] b = piece(body);
                    s.Write(b, 0, b.Length);
                    s.Flush();
                    // The pause after each piece lets the client read that piece before the next
                    // one is written.
                    Thread.Sleep(100);
                }
            }
        });
        StartGame(port);
        var center = new MessageCenter(null);
        center.CreateChannel(NetSocketType.Http, 7);
        center.SetRemote(7, "127.0.0.1:" + port + "/game_service/spirit");
        // Channel 7 is the id used to create, address and send on the channel; the empty SYNC_TIME
        // request only prompts the responder to answer.
        center.SendMessage(7, PROTO_CODE.SYNC_TIME, new byte[0]);
        Message[] got = new Message[0];
        // Polls without engine frames, because MessageCenter is read directly here.
        Until(() => (got = center.GetRecvMessage()).Length > 0, false);
        center.Free();
        listener.Stop();
        Engine.Reset();
        return got;
    }

    static byte[] Http(byte[] body)
    {
        // A minimal 200 response with Content-Length and Connection: close around the given body.
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        return head.Concat(body).ToArray();
    }

    [Fact]
    public void SeveralRepliesInOneResponseAreAllRead()
    {
        Message[] got = Exchange(req => Http(Codec.EncodeReplies(new[] {
            new Message(PROTO_CODE.SYNC_TIME, new byte[] { 0, 0, 0, 0, 0, 0, 0, 9 }),
            new Message(PROTO_CODE.CANCEL_SAVE, new byte[] { 1 }) })));
        // Both replies come back, in the order they were encoded.
        Assert.Equal(new[] { PROTO_CODE.SYNC_TIME, PROTO_CODE.CANCEL_SAVE }, got.Select(m => m.Code));
        Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 9 }, got[0].Data);
        Assert.Equal(new byte[] { 1 }, got[1].Data);
    }

    [Fact]
    public void ReplySplitAcrossReadsIsJoined()
    {
        // With 3000 data bytes, cutting the response at half its length puts the cut inside the
        // message rather than in the HTTP header.
        byte[] whole = Http(Codec.EncodeReplies(new[] { new Message(PROTO_CODE.CHANGE_NAME, Enumerable.Repeat((byte)7, 3000).ToArray()) }));
        int half = whole.Length / 2;
        Message[] got = Exchange(req => whole.Take(half).ToArray(), req => whole.Skip(half).ToArray());
        Assert.Single(got);
        Assert.Equal(PROTO_CODE.CHANGE_NAME, got[0].Code);
        Assert.Equal(3000, got[0].Data.Length);
    }

    [Fact]
    public void ReplyWithBadLengthIsDroppedAndTheOnesBeforeKept()
    {
        // The good reply is packaged without the outer encoding, so the bad bytes can be appended
        // before Codec.Encode wraps both.
        byte[] good = Codec.Package(new[] { new Message(PROTO_CODE.REGIST, new byte[] { 1 }) });
        byte[] bad = { 0, 200, 0, 0, 0x27, 0x16, 1, 2, 3 };
        Message[] got = Exchange(req => Http(Codec.Encode(good.Concat(bad).ToArray())));
        // Only the REGIST reply that comes before the malformed bytes is delivered.
        Assert.Single(got);
        Assert.Equal(PROTO_CODE.REGIST, got[0].Code);
    }

    [Fact]
    public void TimeSyncRoundTripThroughNetManager()
    {
        // Start(0) lets the server take a free port, which is read later as server.Port.
        var server = new Server(Settings.Load(GameServer.Program.DefaultSettings));
        server.Start(0);
        try
        {
            StartGame(server.Port);
            TimeManager.Instance.SendSyncServer();
            // ServerTime is 0 until a sync reply has been handled.
            Assert.True(Until(() => TimeManager.Instance.ServerTime != 0));
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Accepts a server time within one minute either side of the test's own clock.
            Assert.InRange(TimeManager.Instance.ServerTime, now - 60000, now + 60000);
            Assert.Contains(PROTO_CODE.SYNC_TIME, server.Store.Received);
            // The server records the device under the UUID the game reports.
            Assert.True(server.Store.Devices.ContainsKey(StateManager.Instance.UUID()));
        }
        finally
        {
            // Runs in finally, so the game is reset and the server stopped even when an assertion
            // fails.
            Engine.Reset();
            server.Stop();
        }
    }
}
