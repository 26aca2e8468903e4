/*
 * Holds only constants and enums for a network plugin, with no behavior of its own: size,
 * packet-count and timeout limits for a socket wrapper, plus the URL types and flags used for peer
 * connection addresses.
 */
using System;
using System.Net.Sockets;

namespace NexPlugin
{
    public class VSocket
    {
        public enum Result : int
        {
            /// <summary>
            /// Numbered implicitly, so Success is 0 and the others are 1 to 3.
            /// </summary>
            Success,
            Error,
            WouldBlock,
            PacketBufferFull,
        }

        /// <summary>
        /// バッファサイズ
        /// </summary>
        public const uint MAX_DATA_SIZE = 1250;

        /// <summary>
        /// 受信バッファ(1250) - (12) = 1238
        /// </summary>
        public const uint MARGIN_SIZE = 12;

        /// <summary>
        /// 最大ネットワーク受信パケット数
        /// </summary>
        public const uint DEFAULT_MAX_RECV_PACKTES = 128;

        /// <summary>
        /// NATタイムアウト
        /// </summary>
        public const uint TOTAL_NAT_TRAVERSAL_TIMEOUT_MS = 120000;

    }

    /**
	 * P2P通信module利用時のsteadyConnectionの接続URLに関する補助クラス
	 */
    public class StationURL
    {
        public enum URLType
        {
            unknown = 0,
            prudp = 1,
            prudps = 2,
            udp = 3,
        }
        public enum Flags
        {
            /// <summary>
            /// Each flag is a single bit, so flags can be combined, e.g. BehindNAT | DetectedByNgs
            /// = 0x09.
            /// </summary>
            BehindNAT = 0x01, /* NAT越えが必要 */
            Public = 0x02,	/* PUBLIC:0.0.0.0のstation - 簡易判定 */
            DetectedByNatCheck = 0x04,	/* NATCheckでPRUDPSの可否判定済みのstation */
            DetectedByNgs = 0x08	/* NGSでグローバルURLを取得済みのstation */
        }
    }
}
