using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Misc.Network
{
    /// <summary>
    /// Builds and checks frames of the display's binary external-control protocol.
    /// A frame is SOH, a header ('0', destination, source, message type, message length as two
    /// ASCII hex digits), the message (STX ... ETX, counted by the length), a check code and CR.
    /// The check code is the XOR of every byte from the one after SOH through ETX. The controller
    /// is source '0'; a reply comes back with destination '0' and the display as source.
    /// Message types: 'A' command, 'B' command reply, 'C' get parameter, 'D' get reply,
    /// 'E' set parameter, 'F' set reply.
    /// </summary>
    public class NECBinaryCmd
    {
        public const byte SOH = 0x01;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        /// <summary>
        /// Delimiter that ends every frame (CR).
        /// </summary>
        public const byte DELI = 0x0D;

        private const byte RESERVED = 0x30;
        private const byte CONTROLLER = 0x30;
        private const int HEADER_LENGTH = 7;

        /// <summary>
        /// Reply to a get-parameter message. Result 0x00 means supported; 0x01 unsupported.
        /// </summary>
        public class GetParamRep
        {
            public byte Result { get; set; }
            public byte OpCodePage { get; set; }
            public byte OpCode { get; set; }
            public byte Type { get; set; }
            public ushort MaxValue { get; set; }
            public ushort CurrentValue { get; set; }
        }

        /// <summary>
        /// Reply to a set-parameter message. SettingValue is the value the display took.
        /// </summary>
        public class SetParamRep
        {
            public byte Result { get; set; }
            public byte OpCodePage { get; set; }
            public byte OpCode { get; set; }
            public byte Type { get; set; }
            public ushort MaxValue { get; set; }
            public ushort SettingValue { get; set; }
        }

        /// <summary>
        /// Get-parameter message: op-code page and op-code, two hex digits each.
        /// </summary>
        public byte[] EncodeGetPara(NECBinaryDestination dest, byte page, byte code)
        {
            return EncodeFrame(dest, (byte)'C', page.ToString("X2") + code.ToString("X2"));
        }

        /// <summary>
        /// Reply message: result(2) page(2) code(2) type(2) max(4) current(4). Returns null when the
        /// frame is not a valid 'D' reply from dest for this page and code.
        /// </summary>
        public GetParamRep DecodeGetParaRsp(byte[] data, NECBinaryDestination dest, byte page, byte code)
        {
            ushort[] v = DecodeParaRsp(data, dest, (byte)'D', page, code);
            if (v == null)
            {
                return null;
            }
            return new GetParamRep
            {
                Result = (byte)v[0], OpCodePage = (byte)v[1], OpCode = (byte)v[2],
                Type = (byte)v[3], MaxValue = v[4], CurrentValue = v[5]
            };
        }

        /// <summary>
        /// Set-parameter message: page(2) code(2) value(4).
        /// </summary>
        public byte[] EncodeSetPara(NECBinaryDestination dest, byte page, byte code, ushort value)
        {
            return EncodeFrame(dest, (byte)'E', page.ToString("X2") + code.ToString("X2") + value.ToString("X4"));
        }

        /// <summary>
        /// Same layout as the get reply, with message type 'F'.
        /// </summary>
        public SetParamRep DecodeSetParaRsp(byte[] data, NECBinaryDestination dest, byte page, byte code)
        {
            ushort[] v = DecodeParaRsp(data, dest, (byte)'F', page, code);
            if (v == null)
            {
                return null;
            }
            return new SetParamRep
            {
                Result = (byte)v[0], OpCodePage = (byte)v[1], OpCode = (byte)v[2],
                Type = (byte)v[3], MaxValue = v[4], SettingValue = v[5]
            };
        }

        /// <summary>
        /// Command message: the command code followed by its data, both as given.
        /// </summary>
        public byte[] EncodeCommand(NECBinaryDestination dest, string command, string data)
        {
            return EncodeFrame(dest, (byte)'A', command + data);
        }

        /// <summary>
        /// Returns the text after replyCode in a 'B' reply from dest, or null when the frame is not
        /// valid or starts with another code. The code is compared ignoring case.
        /// </summary>
        public string DecodeCommandRsp(byte[] data, NECBinaryDestination dest, string replyCode)
        {
            string msg = DecodeFrame(data, dest, (byte)'B');
            if ((msg == null) || !msg.StartsWith(replyCode, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return msg.Substring(replyCode.Length);
        }

        private ushort[] DecodeParaRsp(byte[] data, NECBinaryDestination dest, byte type, byte page, byte code)
        {
            string msg = DecodeFrame(data, dest, type);
            if ((msg == null) || (msg.Length != 16))
            {
                return null;
            }
            ushort[] v = new ushort[6];
            int[] pos = { 0, 2, 4, 6, 8, 12 };
            int[] len = { 2, 2, 2, 2, 4, 4 };
            for (int i = 0; i < v.Length; i++)
            {
                if (!ushort.TryParse(msg.Substring(pos[i], len[i]), NumberStyles.HexNumber, null, out v[i]))
                {
                    return null;
                }
            }
            if ((v[1] != page) || (v[2] != code))
            {
                return null;
            }
            return v;
        }

        private byte[] EncodeFrame(NECBinaryDestination dest, byte type, string message)
        {
            List<byte> frame = new List<byte>();
            frame.Add(SOH);
            frame.Add(RESERVED);
            frame.Add(dest.Value);
            frame.Add(CONTROLLER);
            frame.Add(type);
            frame.AddRange(Encoding.ASCII.GetBytes((message.Length + 2).ToString("X2")));
            frame.Add(STX);
            frame.AddRange(Encoding.ASCII.GetBytes(message));
            frame.Add(ETX);
            frame.Add(CheckCode(frame, 1, frame.Count - 1));
            frame.Add(DELI);
            return frame.ToArray();
        }

        /// <summary>
        /// Checks the header, length, STX/ETX and check code, and returns the message text between
        /// STX and ETX. A reply from another display than dest is refused; with dest ID_ALL any
        /// display is accepted.
        /// </summary>
        private string DecodeFrame(byte[] data, NECBinaryDestination dest, byte type)
        {
            if ((data == null) || (data.Length < HEADER_LENGTH + 3) || (data[0] != SOH) ||
                (data[1] != RESERVED) || (data[2] != CONTROLLER) || (data[4] != type))
            {
                return null;
            }
            if ((dest.Destination != NECBinaryDestination.DesticationDef.ID_ALL) && (data[3] != dest.Value))
            {
                return null;
            }
            int len;
            if (!int.TryParse(Encoding.ASCII.GetString(data, 5, 2), NumberStyles.HexNumber, null, out len) ||
                (len < 2) || (data.Length < HEADER_LENGTH + len + 1))
            {
                return null;
            }
            int etx = HEADER_LENGTH + len - 1;
            if ((data[HEADER_LENGTH] != STX) || (data[etx] != ETX) ||
                (data[etx + 1] != CheckCode(data, 1, etx)))
            {
                return null;
            }
            return Encoding.ASCII.GetString(data, HEADER_LENGTH + 1, len - 2);
        }

        private static byte CheckCode(IList<byte> data, int first, int last)
        {
            byte bcc = 0;
            for (int i = first; i <= last; i++)
            {
                bcc ^= data[i];
            }
            return bcc;
        }
    }
}
