using System;
using System.Text.RegularExpressions;

namespace InfoDispConnector
{
    /// <summary>
    /// 共通定義
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// 接続状態
        /// </summary>
        public enum CONNECTION_STATE
        {
            CONNECTION_STATE_NONE,
            CONNECTION_STATE_CONNECTING,
            CONNECTION_STATE_CONNECTED,
            CONNECTION_STATE_TEMPORARY_CLOSE,
        }

        /// <summary>
        /// 接続エラー状態
        /// </summary>
        public enum CONNECTION_ERROR_STATE
        {
            CONNECTION_ERROR_NONE,
            CONNECTION_ERROR_PORT,
            CONNECTION_ERROR_ALREADY_OPEN,
        }

        /// <summary>
        /// 改行コード
        /// </summary>
        public enum NewLineCode
        {
            NEW_LINE_CRLF,
            NEW_LINE_CR,
        }

        /// <summary>
        /// Ascii通常コマンドタイムアウト[msec]
        /// </summary>
        public const int AsciiNormalTimeOut = 3000;
        /// <summary>
        /// Asciiロングコマンドタイムアウト[msec]
        /// </summary>
        public const int AsciiLongTimeOut = 10000;
        /// <summary>
        /// Binary通常コマンドタイムアウト[msec]
        /// </summary>
        public const int BinaryNormalTimeOut = 3000;
        /// <summary>
        /// Binaryロングコマンドタイムアウト[msec]
        /// </summary>
        public const int BinaryLongTimeOut = 10000;
        /// <summary>
        /// 処理中(WAIT)受信のタイムアウト回数の既定値
        /// </summary>
        public const int DefaultDetectTimeoutWaitCntAscii = 10;

        /// <summary>
        /// リソース文字列を取得する
        /// </summary>
        public static string GetResource(string name)
        {
            return Resource.ResourceManager.GetString(name, Resource.Culture);
        }

        /// <summary>
        /// 拡張コマンドフレーム("+id,...")か判定する
        /// </summary>
        public static bool IsAsciiCommandEx(string cmd)
        {
            return (cmd != null) && Regex.IsMatch(cmd, @"^[+](\d{1,3}|X|x),");
        }
    }
}
