/*
 * Keeps four network settings in one static array: TCP send and receive timeouts, send retry count
 * and socket thread sleep, with defaults 15, 15, 3 and 205. The properties read this array, and
 * SetGlobalDefine overwrites chosen entries.
 */
namespace LanraRel
{
    public class GlobalDefine
    {
        public const int None = 0;
        public static int NetSocketTcpSendTO { get { return GlobalDefineVar[Idx_TcpSendTimeOut]; } }
        public static int NetSocketTcpRecvTO { get { return GlobalDefineVar[Idx_TcpRecvTimeOut]; } }
        public static int NetMessageSendRetryTime { get { return GlobalDefineVar[Idx_MessageSendRetry]; } }
        public static int NetThreadSleepTime { get { return GlobalDefineVar[Idx_SocketThreadSleep]; } }
        
        public const int Flag_TcpSendTimeOut = 1;
        public const int Flag_TcpRecvTimeOut = 1 << 1;
        public const int Flag_MessageSendRetry = 1 << 2;      
        public const int Flag_SocketThreadSleep = 1 << 3;
        
        private const int Idx_TcpSendTimeOut = 0;
        private const int Idx_TcpRecvTimeOut = 1;
        private const int Idx_MessageSendRetry = 2;
        private const int Idx_SocketThreadSleep = 3;
        private const int Idx_All = 4;
        private static int[] GlobalDefineVar = { 15, 15, 3, 205 };

        /// <summary>
        /// Bit i of flag selects slot i, matching the Flag_ constants. For example, flag 5 (binary
        /// 0101) copies var[0] and var[2] and keeps the other two. var is read only at set bits, so
        /// it needs an entry at each of those indices, and each value fits in 0 to 255.
        /// </summary>
        public static void SetGlobalDefine(byte flag, byte[] var)
        { 
            for (int i = 0; i < Idx_All; i++)
            {
                if (((flag>>i) & 0X1) > 0)
                {
                    GlobalDefineVar[i] = var[i];
                }
            }
        }
    }
}
