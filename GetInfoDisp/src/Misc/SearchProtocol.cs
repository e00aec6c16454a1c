using System;
using System.Net;
using System.Text;

namespace GetInfoDisp
{
    /// <summary>
    /// Version of the search datagrams.
    /// </summary>
    public enum Version : byte
    {
        CURRENT_VERSION = 0x01,
    }
}

namespace Misc.Network
{
    /// <summary>
    /// ExtFlag bits of a search command.
    /// </summary>
    public enum Flags : uint
    {
        BROADCAST = 0x00000001,
    }

    /// <summary>
    /// Header shared by the search command and its reply (12 bytes, big-endian):
    /// Length u16 @0, SeqNo u16 @2, Version u8 @4, reserved 3 bytes, TickCount u32 @8.
    /// </summary>
    public class SearchHeader
    {
        public const int Size = 12;

        public ushort Length { get; set; }
        public ushort SeqNo { get; set; }
        public byte Version { get; set; }
        public uint TickCount { get; set; }

        public void Encode(byte[] buf)
        {
            SearchCodec.PutUInt(buf, 0, Length, 2);
            SearchCodec.PutUInt(buf, 2, SeqNo, 2);
            buf[4] = Version;
            SearchCodec.PutUInt(buf, 8, TickCount, 4);
        }

        public void Decode(byte[] buf)
        {
            Length = (ushort)SearchCodec.GetUInt(buf, 0, 2);
            SeqNo = (ushort)SearchCodec.GetUInt(buf, 2, 2);
            Version = buf[4];
            TickCount = SearchCodec.GetUInt(buf, 8, 4);
        }
    }

    /// <summary>
    /// Search command, broadcast over UDP. Datagram of Header.Length bytes (at least 20, zero
    /// padded): header, CommandID u8 @12, reserved 3 bytes, ExtFlag u32 @16 (big-endian).
    /// CommandID 0x02 asks every display to answer with a SearchRespData.
    /// </summary>
    public class SearchCmd
    {
        public SearchHeader Header { get; } = new SearchHeader();
        public byte CommandID { get; set; }
        public uint ExtFlag { get; set; }

        public byte[] EncodeData()
        {
            byte[] buf = new byte[Math.Max((int)Header.Length, 20)];
            Header.Encode(buf);
            buf[12] = CommandID;
            SearchCodec.PutUInt(buf, 16, ExtFlag, 4);
            return buf;
        }
    }

    /// <summary>
    /// Reply of a display to a search command, TotalLength (160) bytes, big-endian:
    /// header (Length = 160, SeqNo and TickCount echoed) @0, CommandID u8 @12 (0x82 = reply to
    /// 0x02), ExtFlag u32 @16, Series u8 @20, IPv4 address 4 bytes @24, MAC 6 bytes @28,
    /// FW2 IPv4 address 4 bytes @36 (address order), FW2 MAC 6 bytes @40, model name 32 bytes @48,
    /// revision 16 bytes @80, FW1 to FW4 versions 16 bytes each @96, @112, @128, @144. Texts are
    /// ASCII padded with NUL; unnamed bytes are reserved (0).
    /// </summary>
    public class SearchRespData
    {
        public const int TotalLength = 160;
        public const byte ReplyCommandID = 0x82;

        public SearchHeader Header { get; } = new SearchHeader();
        public byte CommandID { get; set; }
        public uint ExtFlag { get; set; }
        public byte Series { get; set; }
        public string PjName { get; set; } = string.Empty;
        public string IPAddress { get; set; } = string.Empty;
        public byte[] MacAddress { get; set; }
        /// <summary>
        /// FW2 address whose BitConverter bytes are the address bytes in order.
        /// </summary>
        public uint Fw2IpAddr { get; set; }
        public byte[] Fw2MacAddress { get; set; }
        public string Revision { get; set; } = string.Empty;
        public string Fw1Version { get; set; } = string.Empty;
        public string Fw2Version { get; set; } = string.Empty;
        public string Fw3Version { get; set; } = string.Empty;
        public string Fw4Version { get; set; } = string.Empty;

        /// <summary>
        /// False for a datagram that is too short, of another version or length, or not a search
        /// reply (such as a command).
        /// </summary>
        public bool DecodeData(byte[] data)
        {
            if ((data == null) || (data.Length < TotalLength))
            {
                return false;
            }
            Header.Decode(data);
            if ((Header.Length != TotalLength) || (Header.Version != (byte)GetInfoDisp.Version.CURRENT_VERSION) ||
                (data[12] != ReplyCommandID))
            {
                return false;
            }
            CommandID = data[12];
            ExtFlag = SearchCodec.GetUInt(data, 16, 4);
            Series = data[20];
            IPAddress = new IPAddress(SearchCodec.Slice(data, 24, 4)).ToString();
            MacAddress = SearchCodec.Slice(data, 28, 6);
            Fw2IpAddr = BitConverter.ToUInt32(SearchCodec.Slice(data, 36, 4), 0);
            Fw2MacAddress = SearchCodec.Slice(data, 40, 6);
            PjName = SearchCodec.Text(data, 48, 32);
            Revision = SearchCodec.Text(data, 80, 16);
            Fw1Version = SearchCodec.Text(data, 96, 16);
            Fw2Version = SearchCodec.Text(data, 112, 16);
            Fw3Version = SearchCodec.Text(data, 128, 16);
            Fw4Version = SearchCodec.Text(data, 144, 16);
            return true;
        }
    }

    internal static class SearchCodec
    {
        public static void PutUInt(byte[] buf, int pos, uint value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                buf[pos + i] = (byte)value;
                value >>= 8;
            }
        }

        public static uint GetUInt(byte[] buf, int pos, int size)
        {
            uint value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | buf[pos + i];
            }
            return value;
        }

        public static byte[] Slice(byte[] buf, int pos, int size)
        {
            byte[] part = new byte[size];
            Array.Copy(buf, pos, part, 0, size);
            return part;
        }

        public static string Text(byte[] buf, int pos, int size)
        {
            return Encoding.ASCII.GetString(buf, pos, size).TrimEnd('\0');
        }
    }
}
