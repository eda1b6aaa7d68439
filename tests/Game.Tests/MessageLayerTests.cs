/*
 * Checks through reflection on MessageCenter's non-public static methods that a packaged message
 * is the same after compression, encryption, decryption and decompression, and that encryption
 * changes the bytes.
 */
using System;
using System.Reflection;
using LanraRel;
using UnityEngine;
using Xunit;

public class MessageLayerTests
{
    [Fact]
    public void PackagedMessageSurvivesCompressAndCipherRoundTrip()
    {
        // Engine.Reset here and at the end clears the scene, so the StateManager object made for
        // this test does not stay for later tests.
        Engine.Reset();
        new GameObject("StateManager").AddComponent<StateManager>();
        Engine.Frame();
        var pack = typeof(MessageCenter).GetMethod("PackageMessage", BindingFlags.NonPublic | BindingFlags.Static);
        byte[] plain = (byte[])pack.Invoke(null, new object[] { new Message(PROTO_CODE.CHANGE_NAME, new byte[] { 1, 2, 3, 250 }) });

        // The compression steps return their result in the second argument, read back from args[1]
        // and back[1]; the encrypted bytes are read from wire[0], and DecryptByte takes them from
        // there with the same 5.
        var args = new object[] { plain, null };
        typeof(MessageCenter).GetMethod("CompressString", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        var wire = new object[] { args[1], 5 };
        typeof(MessageCenter).GetMethod("EncryptByte", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, wire);
        Assert.NotEqual(plain, (byte[])wire[0]);

        typeof(MessageCenter).GetMethod("DecryptByte", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, wire);
        var back = new object[] { wire[0], null };
        typeof(MessageCenter).GetMethod("DeCompressByteArray", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, back);
        Assert.Equal(plain, (byte[])back[1]);
        Engine.Reset();
    }
}
