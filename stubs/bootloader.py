# Stand-in for a module's flash bootloader (the protocol of src/Flash/FlashProtocol.cs) on 127.0.0.1 over TCP.
"""Keeps the module's flash and OTP memory (16-bit words, erased = 0xFFFF) for as long as it runs.

Frames: a 12-byte header (address u32, length u16 in words, block u16, command u16, CRC16 of the first
10 bytes), all little-endian; the CRC is the Modbus CRC-16 of Bytes.Crc16. Every reply starts with the
three words (tag, stage, result): stage 0x5F48 header, 0x5F44 data, 0x5F46 flash execution; result
0x4B4F success, 0x2121 failure; the tag is the block number for Program, 0xFFFF for Abort, else 0.
Program takes the header, then length words of data and their CRC16. Flash bits only go from 1 to 0:
a word that needs a 1 where the memory holds a 0 fails until its sector is erased; the OTP area is never
erased. Queries answer after the header acknowledgement with the command echo and their values.
A lone 0x12 0x34 (the host's resynchronisation) is echoed.

Usage: bootloader.py --port N [--cpu 0x02|0xBF]   (N = 0 binds a free port); prints "PORT <n>" when
listening and ends when its standard input closes.
"""
import argparse
import socket
import struct
import sys
import threading

from smp_module import crc16   # the Modbus CRC-16 of Bytes.Crc16, shared with the SMP stand-in

HEADER, DATA, FLASH = 0x5F48, 0x5F44, 0x5F46
OK, FAIL = 0x4B4F, 0x2121
ERASE, PROGRAM, ABORT, GET_MEMORY, GET_CPU_TYPE, GET_VERSION_SELVINEX, GET_VERSION_TI, _, \
    GET_HARDWARE_ID, GET_CPU_COUNT, GET_BUILD_ADDRESS = range(1, 12)
OTP_BASE, OTP_WORDS = 0x3D7800, 0x400
BUILD_SIGN = b"IdlB"

# (base word address, length in words) from sector A downward
SECTORS = {
    0x02: [(0x3F6000, 0x2000), (0x3F4000, 0x2000), (0x3F0000, 0x4000), (0x3EC000, 0x4000), (0x3E8000, 0x4000),
           (0x3E4000, 0x4000), (0x3E0000, 0x4000), (0x3DC000, 0x4000), (0x3DA000, 0x2000), (0x3D8000, 0x2000)],
    0xBF: [(0x3F6000 - 0x2000 * i, 0x2000) for i in range(8)],
}


class Bootloader:
    def __init__(self, cpu, revision, version_selvinex, version_ti):
        self.cpu, self.revision = cpu, revision
        self.version_selvinex, self.version_ti = version_selvinex, version_ti
        self.sectors = SECTORS[cpu]
        self.memory = {}          # word address -> value; absent words read 0xFFFF

    def writable(self, address, words):
        in_otp = OTP_BASE <= address and address + words <= OTP_BASE + OTP_WORDS
        return in_otp or all(any(base <= a < base + size for base, size in self.sectors) for a in range(address, address + words))

    def erase(self, mask):
        if mask >> len(self.sectors):
            return False
        for index, (base, size) in enumerate(self.sectors):
            if mask & (1 << index):
                for address in [a for a in self.memory if base <= a < base + size]:
                    del self.memory[address]
        return True

    def program(self, address, data):
        words = struct.unpack("<%dH" % (len(data) // 2), data)
        if not self.writable(address, len(words)) or any(self.memory.get(address + i, 0xFFFF) & w != w for i, w in enumerate(words)):
            return False
        for i, w in enumerate(words):
            self.memory[address + i] = w
        return True

    def read(self, address, words):
        return struct.pack("<%dH" % words, *(self.memory.get(address + i, 0xFFFF) for i in range(words)))

    def build_address(self):
        for base, size in sorted(self.sectors):
            index = self.read(base, size).find(BUILD_SIGN)
            if index >= 0:
                return base + index // 2
        return 0

    def query(self, command, address, length):
        """Values that follow the acknowledgement and the command echo, or None for an unknown command."""
        if command == GET_MEMORY:
            data = self.read(address, length)
            return struct.pack("<I", address) + data + struct.pack("<H", crc16(data))
        if command == GET_CPU_TYPE:
            return struct.pack("<HH", self.cpu, self.revision)
        if command == GET_VERSION_SELVINEX:
            return struct.pack("<I", self.version_selvinex)
        if command == GET_VERSION_TI:
            return struct.pack("<I", self.version_ti)
        if command == GET_HARDWARE_ID:
            # the board version of the OTP build record (bytes 4-5)
            return struct.pack("<HH", self.memory.get(OTP_BASE + 2, 0xFFFF), 0)
        if command == GET_CPU_COUNT:
            return struct.pack("<HH", 1, 0)
        if command == GET_BUILD_ADDRESS:
            return struct.pack("<I", self.build_address())
        return None

    def serve(self, conn):
        buffer, pending = b"", None      # pending: (block, address, words) of a Program awaiting data
        while True:
            chunk = conn.recv(4096)
            if not chunk:
                return
            buffer += chunk
            while True:
                if pending:
                    block, address, words = pending
                    if len(buffer) < words * 2 + 2:
                        break
                    data, crc, buffer = buffer[:words * 2], buffer[words * 2:words * 2 + 2], buffer[words * 2 + 2:]
                    pending = None
                    if struct.unpack("<H", crc)[0] != crc16(data):
                        conn.sendall(struct.pack("<3H", block, DATA, FAIL))
                        continue
                    done = self.program(address, data)
                    conn.sendall(struct.pack("<6H", block, DATA, OK, block, FLASH, OK if done else FAIL))
                    continue
                if buffer[:2] == b"\x12\x34" and (len(buffer) < 12 or crc16(buffer[:10]) != struct.unpack("<H", buffer[10:12])[0]):
                    buffer = buffer[2:]
                    conn.sendall(b"\x12\x34")
                    continue
                if len(buffer) < 12:
                    break
                header, buffer = buffer[:12], buffer[12:]
                address, length, block, command, crc = struct.unpack("<IHHHH", header)
                if crc != crc16(header[:10]):
                    conn.sendall(struct.pack("<3H", block, HEADER, FAIL))
                elif command == PROGRAM:
                    conn.sendall(struct.pack("<3H", block, HEADER, OK))
                    pending = (block, address, length)
                elif command == ABORT:
                    conn.sendall(struct.pack("<3H", 0xFFFF, HEADER, OK))
                elif command == ERASE:
                    done = self.erase(address)
                    conn.sendall(struct.pack("<6H", 0, HEADER, OK, 0, FLASH, OK if done else FAIL))
                else:
                    values = self.query(command, address, length)
                    if values is None:
                        conn.sendall(struct.pack("<3H", 0, HEADER, FAIL))
                    else:
                        conn.sendall(struct.pack("<4H", 0, HEADER, OK, command) + values)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--cpu", type=lambda s: int(s, 0), default=0x02, choices=sorted(SECTORS))
    parser.add_argument("--revision", type=lambda s: int(s, 0), default=0x0001)
    parser.add_argument("--version-selvinex", type=lambda s: int(s, 0), default=0x00010002)
    parser.add_argument("--version-ti", type=lambda s: int(s, 0), default=0x00000210)
    args = parser.parse_args()

    bootloader = Bootloader(args.cpu, args.revision, args.version_selvinex, args.version_ti)
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", args.port))
    server.listen(1)
    print("PORT %d" % server.getsockname()[1], flush=True)

    def accept():
        while True:
            conn, _ = server.accept()
            conn.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
            with conn:
                try:
                    bootloader.serve(conn)
                except OSError:
                    pass

    threading.Thread(target=accept, daemon=True).start()
    sys.stdin.read()


if __name__ == "__main__":
    main()
