"""Stand-in (not the real device): the binary side of a display for display.py.

Frames follow the documented external-control format: SOH, '0', destination, source, message
type, message length (2 ASCII hex digits, STX..ETX), STX message ETX, check code (XOR of the bytes
from the one after SOH through ETX), CR. Monitor ID n is the byte 0x40 + n, '*' addresses all,
the controller is '0'. Every answer is computed from the request and the display's config state.

Config keys read (all optional): id, ip, model (default text INF1), serial (default text SRNO),
series, mac, fw2_ip, fw2_mac, revision, fw (list), diag (list of codes), temps (list, Celsius,
0.5 steps), fans (list of 0 off / 1 on / 2 error), fan_control, fan_speed, fan_sensors (list of
[temp, diff]), hours_on, hours_total (half hours), input, resolution [h, v], timing
[status, hfreq, vfreq], power, power_save, hw_type, fpga, fail_query (messages starting with this
text get no answer), miss_every_other (list; a message starting with one of these goes unanswered
every other time, the first time included).

Search datagrams: the layout stated in 001's SearchRespData (command 0x02 in, 0x82 reply out).
"""
import struct

SOH, STX, ETX, CR = 0x01, 0x02, 0x03, 0x0D
SEARCH_REPLY_LEN = 160

# (op-code page, op-code) -> function(cfg) for get-parameter messages.
GET_PARAMS = {
    (0x02, 0x3E): lambda c: c.get("id", 1),
    (0x02, 0x79): lambda c: int(round(_pick(c, "temps", "_temp") * 2)) & 0xFFFF,
    (0x02, 0x7B): lambda c: _pick(c, "fans", "_fan"),
    (0x02, 0x7D): lambda c: c.get("fan_control", 1),
    (0x10, 0x30): lambda c: c.get("fan_speed", 1),
    (0x02, 0xFA): lambda c: c.get("hours_on", 0),
    (0x02, 0xFB): lambda c: c.get("hours_total", 0),
    (0x00, 0x60): lambda c: c.get("input", 0x11),
    (0x02, 0x50): lambda c: c.get("resolution", [0, 0])[0],
    (0x02, 0x51): lambda c: c.get("resolution", [0, 0])[1],
}
for _n in range(3):
    GET_PARAMS[(0x10, 0x31 + 2 * _n)] = lambda c, n=_n: c.get("fan_sensors", [[0, 0]] * 3)[n][0]
    GET_PARAMS[(0x10, 0x32 + 2 * _n)] = lambda c, n=_n: c.get("fan_sensors", [[0, 0]] * 3)[n][1]

# (op-code page, op-code) -> (list key, selection key) for set-parameter messages.
SELECTORS = {(0x02, 0x78): ("temps", "_temp"), (0x02, 0x7A): ("fans", "_fan")}


def _pick(cfg, key, sel):
    values = cfg.get(key, [])
    idx = cfg.get(sel, 1) - 1
    if not 0 <= idx < len(values):
        raise KeyError(key)
    return values[idx]


def _hex_text(text):
    return text.encode("ascii").hex().upper()


def _model(cfg):
    return cfg.get("model") or cfg.get("text", {}).get("INF1", "")


def _serial(cfg):
    return cfg.get("serial") or cfg.get("text", {}).get("SRNO", "")


def _command(cfg, msg):
    """Answer text of a command message, or None when the command is unknown."""
    if msg == "C217":
        return "C317" + _hex_text(_model(cfg))
    if msg == "C216":
        return "C316" + _hex_text(_serial(cfg))
    if msg == "CA0200":
        return "CB020000" + cfg.get("revision", "R1.000")
    if msg == "C03E":
        return "C13E" + _hex_text(" ".join(cfg.get("fw", [])))
    if msg == "C22A02":
        return "C32A000204" + cfg.get("mac", "00:00:00:00:00:00").replace(":", "").upper()
    if msg == "B1":
        return "A1" + "".join("%02X" % d for d in cfg.get("diag", [0]))
    if msg == "07":
        st, hf, vf = cfg.get("timing", [0, 0, 0])
        return "4E%02X%04X%04X" % (st, hf, vf)
    if msg == "01D6":
        return "0200D6000004%04X" % cfg.get("power", 1)
    if msg == "CA0B00":
        return "CB0B00%02X" % cfg.get("power_save", 0)
    if msg == "CA000026000001":
        return "CB00002600%02X" % cfg.get("fpga", 0xFF)
    if msg == "CA000009008501":
        return "CB00000900%02X" % cfg.get("hw_type", 0)
    return None


def frame_length(header):
    """Total length of a frame from its first 7 bytes (SOH .. length digits)."""
    try:
        return 7 + int(header[5:7].decode("ascii"), 16) + 2
    except ValueError:
        return len(header)


def _bcc(data):
    v = 0
    for b in data:
        v ^= b
    return v


def _frame(cfg, msg_type, message):
    body = b"0" + b"0" + bytes([0x40 + cfg.get("id", 1)]) + msg_type + (
        "%02X" % (len(message) + 2)).encode("ascii") + bytes([STX]) + message.encode("ascii") + bytes([ETX])
    return bytes([SOH]) + body + bytes([_bcc(body), CR])


def binary_reply(cfg, frame):
    """Reply frame for one request frame, or None (not for this display, bad frame, no answer)."""
    if len(frame) < 11 or frame[0] != SOH or frame[1] != 0x30:
        return None
    if frame[2] not in (0x40 + cfg.get("id", 1), ord("*")):
        return None
    n = frame_length(frame[:7])
    if len(frame) < n or frame[7] != STX or frame[n - 3] != ETX or _bcc(frame[1:n - 2]) != frame[n - 2]:
        return None
    msg = frame[8:n - 3].decode("ascii", "replace").upper()
    fail = cfg.get("fail_query")
    if fail and msg.startswith(fail.upper()):
        return None
    for text in cfg.get("miss_every_other", []):
        if msg.startswith(text.upper()):
            cfg["_missed_" + text] = not cfg.get("_missed_" + text, False)
            if cfg["_missed_" + text]:
                return None
    kind = chr(frame[4])
    if kind == "A":
        answer = _command(cfg, msg)
        return _frame(cfg, b"B", answer if answer is not None else "BE")
    if kind in "CE" and len(msg) >= 4:
        key = (int(msg[0:2], 16), int(msg[2:4], 16))
        if kind == "C":
            try:
                return _frame(cfg, b"D", "00%s00FFFF%04X" % (msg[0:4], GET_PARAMS[key](cfg)))
            except (KeyError, IndexError):
                return _frame(cfg, b"D", "01%s0000000000" % msg[0:4])
        value = int(msg[4:8] or "0", 16)
        if key in SELECTORS and 1 <= value <= len(cfg.get(SELECTORS[key][0], [])):
            cfg[SELECTORS[key][1]] = value
            return _frame(cfg, b"F", "00%s00%04X%04X" % (msg[0:4], len(cfg[SELECTORS[key][0]]), value))
        return _frame(cfg, b"F", "01%s00000000%04X" % (msg[0:4], value))
    return None


def _ip_bytes(text):
    return bytes(int(p) for p in text.split("."))


def _mac_bytes(text):
    return bytes(int(p, 16) for p in text.split(":"))


def _text(text, size):
    return text.encode("ascii")[:size].ljust(size, b"\0")


def search_reply(cfg, datagram, own_ip):
    """Search answer: 160 bytes echoing SeqNo, Version and TickCount of a command 0x02."""
    if len(datagram) < 20 or datagram[4] != 0x01 or datagram[12] != 0x02:
        return None
    seq, tick = struct.unpack(">H", datagram[2:4])[0], struct.unpack(">I", datagram[8:12])[0]
    ext_flag = struct.unpack(">I", datagram[16:20])[0]
    fw = (cfg.get("fw", []) + ["", "", "", ""])[:4]
    out = struct.pack(">HHB3xI", SEARCH_REPLY_LEN, seq, 0x01, tick)
    out += struct.pack(">B3xIB3x", 0x82, ext_flag, cfg.get("series", 0x86))
    out += _ip_bytes(own_ip) + _mac_bytes(cfg.get("mac", "00:00:00:00:00:00")) + b"\0\0"
    out += _ip_bytes(cfg.get("fw2_ip", "0.0.0.0")) + _mac_bytes(cfg.get("fw2_mac", "00:00:00:00:00:00")) + b"\0\0"
    out += _text(_model(cfg), 32) + _text(cfg.get("revision", ""), 16)
    out += b"".join(_text(v, 16) for v in fw)
    return out
