# Stand-in for a module that answers the HMS IP configuration protocol (UDP 3250, broadcast) from its own addressing state.
"""Packets: 2-byte marker C1 AB, 6-byte destination MAC, 6-byte source MAC, 2-byte command (big endian), 2-byte
body length (little endian), body. A ping (destination FF..FF) is answered with the module record as tag-length-value entries;
command 1 is answered with a fresh 4-byte challenge; command 2 (configuration) and 3 (wink) must echo it.

Usage: python3 stubs/hicp_module.py --mac 02-00-00-00-00-05 [--ip A.B.C.D --mask .. --gateway .. --hostname ..]
Run it inside the network namespace that holds the module's side of the link. Prints "ready" once bound and
"wink" when winked; stops on SIGTERM.
"""
import argparse, os, socket, struct, sys

MARKER = struct.pack("<H", 0xABC1)
BROADCAST = b"\xff" * 6
PORT = 3250


def address(text):
    return socket.inet_aton(text)[::-1]  # addresses travel in reversed byte order


def tlv(tag, value):
    return bytes([tag, len(value)]) + value


class Module:
    def __init__(self, args):
        self.mac = bytes.fromhex(args.mac.replace("-", ""))
        self.name, self.version = args.name, args.version
        self.config = {"ip": address(args.ip), "mask": address(args.mask), "gateway": address(args.gateway),
                       "dns1": address("0.0.0.0"), "dns2": address("0.0.0.0"), "dhcp": 0, "hostname": args.hostname.encode()}
        self.challenge = None

    def packet(self, destination, command, body):
        return MARKER + destination + self.mac + struct.pack(">H", command) + struct.pack("<H", len(body)) + body

    def record(self, destination):
        c = self.config
        body = (tlv(1, self.version.encode()) + tlv(2, self.name.encode()) + tlv(4, c["ip"]) + tlv(5, c["mask"]) +
                tlv(6, c["gateway"]) + tlv(7, c["dns1"]) + tlv(8, c["dns2"]) + tlv(9, bytes([c["dhcp"]])) +
                tlv(10, c["hostname"]))
        return self.packet(destination, 0, body)

    def configure(self, body):
        """Body: challenge, 32 bytes of the tool's own block, then tags 0-4 addresses, 6 host name, 5 DHCP."""
        keys = {0: "ip", 1: "mask", 2: "gateway", 3: "dns1", 4: "dns2"}
        offset, new = 36, dict(self.config)
        while len(body) - offset >= 2 and body[offset + 1] <= len(body) - offset - 2:
            tag, value = body[offset], body[offset + 2:offset + 2 + body[offset + 1]]
            if tag in keys and len(value) == 4:
                new[keys[tag]] = value
            elif tag == 5 and len(value) == 1:
                new["dhcp"] = value[0]
            elif tag == 6:
                new["hostname"] = value
            offset += 2 + len(value)
        self.config = new

    def handle(self, data):
        """Returns the reply to send, or None."""
        if len(data) < 18 or data[:2] != MARKER or data[8:14] == self.mac:
            return None
        destination, source = data[2:8], data[8:14]
        command, length = struct.unpack(">H", data[14:16])[0], struct.unpack("<H", data[16:18])[0]
        body = data[18:]
        if length != len(body):
            return None
        if destination == BROADCAST and length == 0:
            return self.record(source)
        if destination != self.mac:
            return None
        if command == 1:
            self.challenge = os.urandom(4)
            return self.packet(source, 1, self.challenge + b"\x0a")
        if self.challenge is None or body[:4] != self.challenge:
            return None
        self.challenge = None
        if command == 2:
            self.configure(body)
        elif command == 3:
            print("wink", flush=True)
        return None


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--mac", required=True)
    parser.add_argument("--name", default="Gateway EIP")
    parser.add_argument("--version", default="3.02.1")
    parser.add_argument("--ip", default="0.0.0.0")
    parser.add_argument("--mask", default="0.0.0.0")
    parser.add_argument("--gateway", default="0.0.0.0")
    parser.add_argument("--hostname", default="")
    module = Module(parser.parse_args())
    udp = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    udp.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    udp.setsockopt(socket.SOL_SOCKET, socket.SO_BROADCAST, 1)
    udp.bind(("0.0.0.0", PORT))
    print("ready", flush=True)
    while True:
        reply = module.handle(udp.recv(1500))
        if reply is not None:
            udp.sendto(reply, ("255.255.255.255", PORT))


if __name__ == "__main__":
    main()
