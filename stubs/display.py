#!/usr/bin/env python3
"""Stand-in for a display (a device this repository cannot hold): plays one display for the
project's programs and tests. Not the real device; it answers from the request and its state.

Usage: python3 display.py CONFIG.json

CONFIG keys: text_port (TCP text protocol with login), user, password, serial_tcp (TCP port that
socat links to a pty; the display's serial side: text lines without login, or binary frames
starting with SOH), data_port (TCP binary frames), search_port (UDP search), id (monitor ID),
wait_count (WAIT lines before OK for POWR), text (command -> value), read_only (commands that
cannot be set), plus the binary state that display_binary.py reads.

Text protocol: a line is a 4-character command and its parameter ("VOLM0030" sets,
"VOLM????" queries). Answers end in CR LF and carry the 3-digit monitor ID: a value, "OK",
"ERR" (unknown command, read-only, bad frame) or "WAIT". A line starting with "+" is an
extended frame "+id,resp,proc,command,param,cs"; its answer is "+id,status,command,param,cs",
where cs makes the byte sum of the whole frame 0 modulo 256.
"""
import json
import socket
import socketserver
import sys
import threading
import time

try:
    import display_binary
except ImportError:
    display_binary = None

SOH = 0x01
cfg = {}
lock = threading.Lock()


def checksum(text):
    return "%02X" % ((-sum(text.encode("ascii"))) & 0xFF)


def valid_sum(body, cs):
    try:
        return (sum(body.encode("ascii")) + int(cs, 16)) & 0xFF == 0
    except ValueError:
        return False


def ext_frame(disp_id, status, command, param):
    body = "+%s,%s,%s,%s," % (disp_id, status, command, param)
    return body + checksum(body)


def run_command(command, param):
    """Returns the answer lines (without the ID suffix) for one command and its parameter."""
    command = command.upper()
    text = cfg["text"]
    with lock:
        if command not in text:
            return ["ERR"]
        if param == "" or set(param) == {"?"}:
            return [text[command]]
        if command in cfg.get("read_only", []):
            return ["ERR"]
        text[command] = str(int(param)) if param.isdigit() else param
        if command == "POWR":
            return ["WAIT"] * int(cfg.get("wait_count", 1)) + ["OK"]
        return ["OK"]


def answer_line(line):
    """Returns the answer lines for one received text line, each ending in CR LF."""
    line = line.strip()
    if not line:
        return []
    suffix = " %03d" % int(cfg.get("id", 1))
    if not line.startswith("+"):
        return [a + suffix + "\r\n" for a in run_command(line[:4], line[4:].strip())]
    fields = line.split(",")
    body = line[:len(line) - len(fields[-1])]
    if len(fields) != 6 or not valid_sum(body, fields[-1]):
        disp_id = fields[0][1:] if fields[0][1:] else "X"
        return [ext_frame(disp_id, "ERR", "X", "X") + "\r\n"]
    disp_id, command, param = fields[0][1:], fields[3], fields[4]
    out = []
    for a in run_command(command, param):
        status = a if a in ("OK", "ERR", "WAIT") else "OK"
        value = param if a in ("OK", "ERR", "WAIT") else a
        out.append(ext_frame(disp_id, status, command, value) + "\r\n")
    return out


def read_line(rfile):
    """Reads one line ended by CR (a following LF is dropped); None at the end."""
    data = bytearray()
    while True:
        b = rfile.read(1)
        if not b:
            return None
        if b == b"\n":
            continue
        if b == b"\r":
            return data.decode("ascii", "replace")
        data += b


def send_lines(wfile, lines):
    for line in lines:
        time.sleep(0.2)   # a display takes a moment to work out each answer line
        wfile.write(line.encode("ascii"))
        wfile.flush()


def read_frame(first, rfile):
    header = first + rfile.read(6)
    rest = rfile.read(display_binary.frame_length(header) - len(header))
    return header + rest


class TextHandler(socketserver.StreamRequestHandler):
    """LAN text protocol: "Login:", "Password:", then "OK" or a refusal, then command lines."""

    def handle(self):
        self.wfile.write(b"Login:")
        user = read_line(self.rfile)
        self.wfile.write(b"\r\nPassword:")
        password = read_line(self.rfile)
        if user != cfg.get("user", "") or password != cfg.get("password", ""):
            self.wfile.write(b"\r\nLogin incorrect\r\n")
            return
        self.wfile.write(b"\r\nOK\r\n")
        while True:
            line = read_line(self.rfile)
            if line is None:
                return
            send_lines(self.wfile, answer_line(line))


class SerialHandler(socketserver.StreamRequestHandler):
    """Serial side: binary frames (starting with SOH) or text lines, no login."""

    def handle(self):
        while True:
            first = self.rfile.read(1)
            if not first:
                return
            if first[0] == SOH and display_binary:
                reply = display_binary.binary_reply(cfg, read_frame(first, self.rfile))
                if reply:
                    self.wfile.write(reply)
                continue
            if first in (b"\r", b"\n"):
                continue
            rest = read_line(self.rfile)
            if rest is None:
                return
            send_lines(self.wfile, answer_line(first.decode("ascii", "replace") + rest))


class DataHandler(socketserver.StreamRequestHandler):
    """LAN binary protocol: one reply frame for each frame received."""

    def handle(self):
        while True:
            first = self.rfile.read(1)
            if not first:
                return
            if first[0] != SOH:
                continue
            reply = display_binary.binary_reply(cfg, read_frame(first, self.rfile))
            if reply:
                self.wfile.write(reply)


class SearchHandler(socketserver.BaseRequestHandler):
    """UDP search: the reply goes back to the sender's address and port."""

    def handle(self):
        data, sock = self.request
        own_ip = cfg.get("ip") or socket.gethostbyname(socket.gethostname())
        reply = display_binary.search_reply(cfg, data, own_ip)
        if reply:
            sock.sendto(reply, self.client_address)


class Server(socketserver.ThreadingMixIn, socketserver.TCPServer):
    allow_reuse_address = True
    daemon_threads = True


class UdpServer(socketserver.ThreadingMixIn, socketserver.UDPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global cfg
    with open(sys.argv[1]) as f:
        cfg = json.load(f)
    servers = [(Server, "text_port", TextHandler), (Server, "serial_tcp", SerialHandler)]
    if display_binary:
        servers += [(Server, "data_port", DataHandler), (UdpServer, "search_port", SearchHandler)]
    for cls, key, handler in servers:
        if cfg.get(key):
            srv = cls(("0.0.0.0", int(cfg[key])), handler)
            threading.Thread(target=srv.serve_forever, daemon=True).start()
    print("display stand-in ready", flush=True)
    threading.Event().wait()


if __name__ == "__main__":
    main()
