/*
 * Address parsing and logging helpers for the networking code. GetIPAndPort splits a URL-like
 * string into host, port and path, and ParseHttpAddr2IPED turns that into an IPEndPoint. The
 * logging methods forward to the Unity console only when IsDebugMode is set, which defaults to
 * false.
 */
using System;
using System.Net;

namespace LanraRel
{
    internal class NetUtility
    {

        public NetUtility()
        {

        }

        public static IPEndPoint ParseHttpAddr2IPED(string netAddr)
        {             
             string netip;
             int port;
             string context;
             GetIPAndPort(netAddr, out netip, out port, out context);
             // IPAddress.Parse accepts only literal addresses and throws on a host name; Connect
             // catches the exception and returns ConnctErr.
             IPAddress ipaddr = IPAddress.Parse(netip);
             IPEndPoint ipendpoint = new IPEndPoint(ipaddr, port);
            return ipendpoint;
        }

        public static void GetIPAndPort(string netAddr , out string addr , out int port , out string context)
        {
            int index = 0;
            addr = string.Empty;
            port = 80;
            context = string.Empty;
            if ((index = netAddr.IndexOf("://")) >= 0)
                netAddr = netAddr.Substring(index + 3);
            if ((index = netAddr.IndexOf('/')) > 0)
            {
                if (netAddr.Length > (index + 1))
                    context = netAddr.Substring(index + 1);
                netAddr = netAddr.Substring(0, index);
            }
            if ((index = netAddr.IndexOf(':')) > 0)
            {
                addr = ConvertIP(netAddr.Substring(0, index));
                port = int.Parse(netAddr.Substring(index + 1));
            }
            else
                addr = ConvertIP(netAddr);
        }

        public static string ConvertIP(string ipv4)
        {
            return ipv4;
        }

        public static bool IsDebugMode
        {
            get;
            set;
        }

        public static void Log(string s)
        {
            if (IsDebugMode)
            {                
                UnityEngine.Debug.Log(s);
            }
        }

        public static void LogWarning(string s)
        {
            if (IsDebugMode)
            {
                UnityEngine.Debug.LogWarning(s);
            }
        }

        public static void LogError(string s)
        {
            if (IsDebugMode)
            {
                UnityEngine.Debug.LogError(s);
            }
        }
    }
}
