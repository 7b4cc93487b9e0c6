# Stand-in SMP module: a simulated module (or several) reachable over TCP on 127.0.0.1 for the tests and the example.
"""Simulated SMP modules behind one TCP listener.

Frames (own code, not the library's): type byte (5 request, 7 response, 3 error
notification on CMD_ERROR), address, length (command + payload), command,
payload, CRC-16 (poly 0xA001, start 0xFFFF, little endian) over all bytes before it.

Each module keeps its own state: identity, state byte and error code, user
level, a parameter table it reads and writes, hardware-test mode, flash mode
and, for a PTA module, its configuration record and parameters with one-byte
codes. Replies longer than 16 bytes go out in 16-byte pieces, so the client has
to join a fragmented transfer.

Usage: python3 stubs/smp_module.py --port N [--modules 12:pta,13:robust]
With --port 0 the chosen port is printed as "PORT <n>" on the first line.
"""
import argparse
import socket
import socketserver
import struct
import sys
import threading
import time

# Command codes
GET_CONFIG, SET_CONFIG, GET_CONFIG_EXT, SET_CONFIG_EXT = 0x80, 0x81, 0x82, 0x83
CMD_ERROR, CMD_ACK, CMD_CALIB_CUR, CMD_FAST_STOP, CMD_STOP = 0x88, 0x8B, 0x8F, 0x90, 0x91
CMD_REFERENCE, GET_STATE, MOVE_POS = 0x92, 0x95, 0xB0
CMD_FLASH_MODE, CHANGE_USER, CMD_HWTEST = 0xE2, 0xE3, 0xF1

# Error codes
NO_ERROR, INFO_NO_RIGHTS, INFO_UNKNOWN_COMMAND, INFO_NOT_REFERENCED = 0x00, 0x03, 0x04, 0x06
INFO_WRONG_DATA_TYPE, INFO_MESSAGE_LENGTH, INFO_WRONG_PARAMETER = 0x12, 0x1D, 0x1E
ERROR_FAST_STOP = 0xD9

# Data types and their fixed sizes (None: a length byte precedes the value)
DT_UINT8, DT_UINT16, DT_UINT32, DT_FLOAT, DT_STRING, DT_BOOL, DT_BINARY, DT_ENUM = 1, 3, 5, 9, 11, 12, 13, 14
SIZES = {1: 1, 2: 1, 12: 1, 3: 2, 4: 2, 14: 2, 5: 4, 6: 4, 9: 4, 7: 8, 8: 8, 10: 8}

# User levels
USER_DEFAULT, USER_DIAG, USER_PROFI, USER_ADVANCED, USER_ROOT = 0, 1, 2, 3, 4
PASSWORDS = {b"": USER_DEFAULT, b"diag": USER_DIAG, b"profi": USER_PROFI, b"advanced": USER_ADVANCED, b"root": USER_ROOT}
FLASH_PASSWORD = b"flash"

# Hardware tests
CALIB_CURRENT, TEST_RAWCURRENT, TEST_RAWCURRENT_PTA62, TEST_END = 0, 6, 7, 0xFFFF

# State bits of this stand-in
STATE_REFERENCED, STATE_ERROR, STATE_HWTEST, STATE_FLASH = 0x01, 0x04, 0x10, 0x80

SECT_CONFIG = 254
PTA_CONFIG_LENGTH = 252
PIECE = 16


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def frame(kind, address, command, payload=b""):
    body = bytes([kind, address, len(payload) + 1, command]) + payload
    return body + struct.pack("<H", crc16(body))


def find_frame(buf):
    """Returns (start, end) of the first valid request frame in buf, or None."""
    for i in range(0, len(buf) - 5):
        if buf[i] != 5:
            continue
        end = i + buf[i + 2] + 5
        if buf[i + 2] < 1 or end > len(buf):
            continue
        if crc16(buf[i:end - 2]) == struct.unpack_from("<H", buf, end - 2)[0]:
            return i, end
    return None


def text(s, n):
    return s.encode("ascii")[:n].ljust(n, b"\0")


class Module:
    def __init__(self, address, kind):
        self.address = address
        self.kind = kind
        self.lock = threading.Lock()
        self.state = 0
        self.error = NO_ERROR
        self.user = USER_DEFAULT
        self.position = 0.0
        self.hwtest = False
        self.flash = False
        # code -> [type, value bytes, write level]
        self.parameters = {
            32192: [DT_UINT32, struct.pack("<I", 300000 + address), USER_ROOT],      # OrderNumber
            32193: [DT_STRING, b"PTA 070", USER_ROOT],                                # ModuleType
            32194: [DT_UINT32, bytes([20, 26, 3, 12]), USER_ROOT],                    # DateSWMain 12.03.2026
            32195: [DT_UINT32, bytes([0, 14, 30, 5]), USER_ROOT],                     # TimeSWMain 14:30:05
            32196: [DT_UINT16, struct.pack("<H", 104), USER_ROOT],                   # HwVersionMain
            32197: [DT_UINT16, struct.pack("<H", 312), USER_ROOT],                   # SwVersionMain
            32213: [DT_UINT16, struct.pack("<H", 3), USER_ROOT],                     # ProtocolVersion
            32191: [DT_ENUM, struct.pack("<H", 0), USER_ROOT],                       # SwType
            32117: [DT_ENUM, struct.pack("<H", 0), USER_DEFAULT],                    # UnitSystem
            32218: [DT_ENUM, struct.pack("<H", USER_DEFAULT), USER_DEFAULT],         # User
        }
        # MaxCur, NomCur, MaxVel, MaxAcc: limits a profi user may change.
        for code, value in ((32034, 2.5), (32035, 1.5), (32036, 100.0), (32037, 500.0)):
            self.parameters[code] = [DT_FLOAT, struct.pack("<f", value), USER_PROFI]
        # A long binary record, longer than one TCP piece.
        self.parameters[32181] = [DT_BINARY, bytes(range(200)), USER_PROFI]          # FlashData
        if kind == "pta":
            # A PTA module's own parameters, whose codes are one byte (SmpParamList): a float and a uint32.
            self.parameters[0x10] = [DT_FLOAT, struct.pack("<f", 1.0), USER_PROFI]
            self.parameters[0x11] = [DT_UINT32, struct.pack("<I", 1000), USER_PROFI]
        record = bytearray(PTA_CONFIG_LENGTH)
        record[-2:] = struct.pack("<H", crc16(record[:-2]))
        self.config = bytes(record)

    def identity(self):
        value = lambda code: self.parameters[code][1]
        (century, year, month, day), (_, hour, minute, second) = value(32194), value(32195)
        stamp = "%02d.%02d.%02d%02d %02d:%02d:%02d" % (day, month, century, year, hour, minute, second)
        return (text(value(32193).decode("ascii"), 8) + value(32192) + value(32197) + value(32213) + value(32196)
                + text(stamp, 20) + text("PTA", 4))

    def handle(self, command, data):
        """Returns a list of (kind, command, payload) replies."""
        with self.lock:
            return self._handle(command, data)

    def _error(self, command, code):
        return [(7, command, bytes([code]))]

    def _state_byte(self):
        return self.state | (STATE_ERROR if self.error else 0) | (STATE_HWTEST if self.hwtest else 0) | (STATE_FLASH if self.flash else 0)

    def _handle(self, command, data):
        if command == GET_STATE:
            values = b""
            mask = data[4] if len(data) >= 5 else 0
            for bit, value in ((1, self.position), (2, 0.0), (4, 0.0)):
                if mask & bit:
                    values += struct.pack("<f", value)
            return [(7, command, values + bytes([self._state_byte(), self.error]))]
        if command == CMD_FAST_STOP:
            self.error = ERROR_FAST_STOP
            return [(7, command, b"")]
        if command == CMD_ACK:
            self.error = NO_ERROR
            return [(7, command, b"")]
        if command == CMD_STOP:
            return [(7, command, b"")]
        if command == CMD_REFERENCE:
            if self.error:
                return self._error(command, self.error)
            self.state |= STATE_REFERENCED
            self.position = 0.0
            return [(7, command, b"")]
        if command == MOVE_POS:
            if len(data) != 4:
                return self._error(command, INFO_MESSAGE_LENGTH)
            if not self.state & STATE_REFERENCED:
                return self._error(command, INFO_NOT_REFERENCED)
            self.position = struct.unpack("<f", data)[0]
            return [(7, command, b"")]
        if command == CHANGE_USER:
            self.user = PASSWORDS.get(bytes(data), USER_DEFAULT)
            self.parameters[32218][1] = struct.pack("<H", self.user)
            return [(7, command, bytes([0, 0, self.user]))]
        if command == CMD_FLASH_MODE:
            if bytes(data) != FLASH_PASSWORD:
                return self._error(command, INFO_WRONG_PARAMETER)
            self.flash = True
            return [(7, command, b"")]
        if command == CMD_HWTEST:
            return self._test(data)
        if command == CMD_CALIB_CUR and self.kind == "robust":
            # First the acceptance with the expected duration, then the result.
            return [(7, command, struct.pack("<H", 50)), (7, command, struct.pack("<HHH", 2040, 2050, 2060))]
        if command == GET_CONFIG_EXT:
            return self._read(data)
        if command == SET_CONFIG_EXT:
            return self._write(data)
        if command == GET_CONFIG and self.kind == "pta":
            if len(data) == 0:
                return [(7, command, self.identity())]
            if bytes(data) == bytes([SECT_CONFIG]):
                return [(7, command, bytes([SECT_CONFIG]) + self.config)]
            return self._error(command, INFO_WRONG_PARAMETER)
        if command == SET_CONFIG and self.kind == "pta":
            if len(data) != PTA_CONFIG_LENGTH + 1 or data[0] != SECT_CONFIG:
                return self._error(command, INFO_MESSAGE_LENGTH)
            if self.user < USER_PROFI:
                return self._error(command, INFO_NO_RIGHTS)
            self.config = bytes(data[1:])
            return [(7, command, bytes([0, 0, SECT_CONFIG]))]
        return self._error(command, INFO_UNKNOWN_COMMAND)

    def _test(self, data):
        if len(data) < 2:
            return self._error(CMD_HWTEST, INFO_MESSAGE_LENGTH)
        code = struct.unpack_from("<H", data)[0]
        echo = struct.pack("<H", code)
        if code == TEST_END:
            if not self.hwtest:
                return [(3, CMD_ERROR, bytes([INFO_UNKNOWN_COMMAND]))]
            self.hwtest = False
            return [(7, CMD_HWTEST, echo)]
        if self.user < USER_PROFI:
            return self._error(CMD_HWTEST, INFO_NO_RIGHTS)
        self.hwtest = True
        if code == CALIB_CURRENT:
            result = struct.pack("<HH", 1990, 2110)
        elif code == TEST_RAWCURRENT:
            result = struct.pack("<hh", 2048, 17)
        elif code == TEST_RAWCURRENT_PTA62:
            result = struct.pack("<hhh", 11, -12, 13)
        else:
            result = struct.pack("<H", code * 10)
        return [(7, CMD_HWTEST, result + echo)]

    def _read(self, data):
        if len(data) != 2:
            return self._error(GET_CONFIG_EXT, INFO_MESSAGE_LENGTH)
        code = struct.unpack("<H", bytes(data))[0]
        entry = self.parameters.get(code)
        if entry is None:
            return self._error(GET_CONFIG_EXT, INFO_WRONG_PARAMETER)
        kind, value = entry[0], entry[1]
        payload = bytes(data) + bytes([kind]) + (value if kind in SIZES else bytes([len(value)]) + value)
        return [(7, GET_CONFIG_EXT, payload)]

    def _write(self, data):
        if len(data) < 3:
            return self._error(SET_CONFIG_EXT, INFO_MESSAGE_LENGTH)
        code = struct.unpack_from("<H", bytes(data))[0]
        kind = data[2]
        entry = self.parameters.get(code)
        if entry is None:
            return self._error(SET_CONFIG_EXT, INFO_WRONG_PARAMETER)
        if kind != entry[0]:
            return self._error(SET_CONFIG_EXT, INFO_WRONG_DATA_TYPE)
        if kind in SIZES:
            value = bytes(data[3:])
            if len(value) != SIZES[kind]:
                return self._error(SET_CONFIG_EXT, INFO_MESSAGE_LENGTH)
        else:
            if len(data) < 4 or data[3] != len(data) - 4:
                return self._error(SET_CONFIG_EXT, INFO_MESSAGE_LENGTH)
            value = bytes(data[4:])
        if self.user < entry[2]:
            return self._error(SET_CONFIG_EXT, INFO_NO_RIGHTS)
        entry[1] = value
        return [(7, SET_CONFIG_EXT, bytes([0, 0]) + bytes(data[:2]))]


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        conn = self.request
        conn.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
        buf = bytearray()
        while True:
            try:
                chunk = conn.recv(4096)
            except OSError:
                return
            if not chunk:
                return
            buf += chunk
            out = bytearray()
            while True:
                found = find_frame(buf)
                if found is None:
                    break
                start, end = found
                address, command, data = buf[start + 1], buf[start + 3], bytes(buf[start + 4:end - 2])
                del buf[:end]
                module = self.server.modules.get(address)
                if module is None:
                    continue
                for kind, reply, payload in module.handle(command, data):
                    out += frame(kind, address, reply, payload)
            if len(buf) > 1024:
                del buf[:-512]
            if out:
                self.send(conn, bytes(out))

    def send(self, conn, data):
        try:
            if len(data) <= PIECE:
                conn.sendall(data)
                return
            for i in range(0, len(data), PIECE):
                conn.sendall(data[i:i + PIECE])
                time.sleep(0.002)
        except OSError:
            pass


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    parser = argparse.ArgumentParser(description="Stand-in SMP module over TCP")
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--modules", default="12:pta,13:robust", help="address:kind list, kind pta or robust")
    args = parser.parse_args()
    server = Server(("127.0.0.1", args.port), Handler)
    server.modules = {}
    for item in args.modules.split(","):
        address, kind = item.split(":")
        server.modules[int(address)] = Module(int(address), kind)
    print("PORT %d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
