# Stand-in for a fieldbus communication module's JSON web API (module, network and ADI pages), served from an in-memory ADI table; with --gripper, an electric gripper's parameters and motion.
"""Answers the GET paths JsonSocket asks for from the module state below; adi/update.json writes into the table.

Usage: python3 stubs/module_web.py [--host 127.0.0.1] [--port 80] [--uptime MS] [--gripper [--workpiece MM]]
Prints "ready <port>" on stdout once it listens; runs until killed.
--gripper serves an electric gripper instead: its parameters as ADIs numbered by their parameter codes, with user
levels, control authority, and status flags that follow the control flags and commands written (see GRIPPER below).
"""
import argparse, json, struct, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

# Data types (JsonSocketDataType numbers) and their sizes in bytes (CHAR and OCTET are one byte per sub-element).
SIZES = {0: 1, 1: 1, 2: 2, 3: 4, 4: 1, 5: 2, 6: 4, 7: 1, 8: 1, 9: 1, 10: 2, 11: 4, 12: 1, 16: 8, 17: 8, 18: 4}
FORMATS = {1: "b", 2: "h", 3: "i", 4: "B", 5: "H", 6: "I", 8: "B", 16: "q", 17: "Q", 18: "f"}
GET, SET = 1, 2  # access descriptor bits

MODULE = {"modulename": "GW-EIP-2", "serial": "A01B2C3D", "fwvertext": "1.37.2", "networktype": 155,
          "mac": "02-30-11-0A-0B-0C", "comm1": [1, 1, 1], "comm2": [0, 0, 0]}


def adi(instance, name, types, descriptor, value, minimum=None, maximum=None, names=None, subelements=None, enum=None):
    return {"instance": instance, "name": name, "types": types, "descriptor": descriptor, "value": value,
            "min": minimum, "max": maximum, "default": value, "names": names, "subelements": subelements, "enum": enum}


# The ADI table; numeric values are little endian (dataformat 0).
ADIS = [
    adi(1, "Position", [3], GET | SET, struct.pack("<i", 1500), struct.pack("<i", 0), struct.pack("<i", 100000)),
    adi(2, "Mode", [8], GET | SET, bytes([1]), enum=[(0, "Idle"), (1, "Grip"), (2, "Release"), (3, "")]),
    adi(3, "Limits", [5, 5], GET | SET, struct.pack("<HH", 10, 900), names=["Lower", "Upper"], subelements=[1, 1]),
    adi(5, "Name", [7], GET, b"gripper", subelements=[7]),
]
STARTED = time.monotonic()
UPTIME = 0


def find(instance):
    return next((a for a in ADIS if a["instance"] == instance), None)


def element_sizes(entry):
    counts = entry["subelements"] or [1] * len(entry["types"])
    return [SIZES.get(t, 1) * n for t, n in zip(entry["types"], counts)]


def hexs(data):
    return None if data is None else data.hex().upper()


def select(query):
    """The table slice a query names: offset=N counts rows, inst=N counts instance numbers (missing ones give None)."""
    count = int(query.get("count", ["1"])[0])
    if "inst" in query:
        first = int(query["inst"][0])
        return [find(i) for i in range(first, first + count)]
    offset = int(query.get("offset", ["0"])[0])
    return ADIS[offset:offset + count]


def metadata(entry):
    if entry is None:
        return None
    result = {"instance": entry["instance"], "name": entry["name"], "numelements": len(entry["types"]),
              "datatype": entry["types"], "descriptor": [entry["descriptor"]] * len(entry["types"])}
    for key, field in (("elementname", "names"), ("numsubelements", "subelements")):
        if entry[field] is not None:
            result[key] = entry[field]
    for key in ("min", "max", "default"):
        if entry[key] is not None:
            result[key] = hexs(entry[key])
    return result


def data(entry):
    if entry is None:
        return {"error": 4}  # UnsupportedInstance
    if not entry["descriptor"] & GET:
        return {"error": 9}  # AttributeNotGetable
    return hexs(entry["read"]() if entry.get("read") else entry["value"])


def update(query):
    """Writes value (hex) into the whole ADI or into element elem; answers a result code (JsonSocketResultCode)."""
    entry = find(int(query.get("inst", ["-1"])[0]))
    if entry is None:
        return 4
    if not entry["descriptor"] & SET:
        return 8  # AttributeNotSetable
    if entry.get("level", 0) > GRIPPER["user"]:
        return 0x16  # ProtectedAccess
    value = bytes.fromhex(query.get("value", [""])[0])
    sizes = element_sizes(entry)
    start, size = 0, sum(sizes)
    if "elem" in query:
        elem = int(query["elem"][0])
        if not 0 <= elem < len(sizes):
            return 0x0C  # OutOfRange
        start, size = sum(sizes[:elem]), sizes[elem]
    if len(value) != size:
        return 0x0A if len(value) > size else 0x0B  # TooMuchData / NotEnoughData
    if entry.get("write"):
        return entry["write"](value)
    new = entry["value"][:start] + value + entry["value"][start + size:]
    fmt = FORMATS.get(entry["types"][0])
    if fmt and len(entry["types"]) == 1 and entry["min"] is not None:
        number = struct.unpack("<" + fmt, new)[0]
        if number < struct.unpack("<" + fmt, entry["min"])[0]:
            return 0x12  # ValueTooLow
        if entry["max"] is not None and number > struct.unpack("<" + fmt, entry["max"])[0]:
            return 0x11  # ValueTooHigh
    if entry["enum"] is not None and new[0] not in [v for v, _ in entry["enum"]]:
        return 0x0C
    entry["value"] = new
    return 0


# The gripper (--gripper). Its state; the ADIs below read it and the control, command, login and authority writes
# change it. Positions are in micrometres, the unit of the control and status frames.
OPERATOR, SERVICE, ROOT = 0, 1, 2
FIELDBUS, ETHERNET = 1, 2
PASSWORDS = {"service": SERVICE, "root": ROOT}
# Status flags (IxterenStatusFlags) and control flags (IxterenControlFlags); the control bit 24 must stay set for
# the module to move, clearing it stops it fast.
S_GPE, S_REFERENCED, S_NO_WP, S_GRIPPED, S_POS_REACHED = 0x80, 0x40000, 0x80000, 0x100000, 0x200000
S_READY, S_AUTHORITY_FB, S_READY_SD, S_NOT_FEASIBLE, S_SUCCESS, S_WARNING, S_ERROR = \
    0x1000000, 0x2000000, 0x4000000, 0x8000000, 0x10000000, 0x40000000, 0x80000000
C_GPE, C_JOG_NEG, C_JOG_POS, C_REF, C_GRIP, C_POS_ABS, C_POS_REL, C_ENABLE, C_ACK, C_DIR = \
    0x80, 0x10000, 0x20000, 0x40000, 0x100000, 0x200000, 0x400000, 0x1000000, 0x4000000, 0x80000000
MOTIONS = C_JOG_NEG | C_JOG_POS | C_REF | C_GRIP | C_POS_ABS | C_POS_REL
RESULTS = S_NO_WP | S_GRIPPED | S_POS_REACHED | S_NOT_FEASIBLE | S_SUCCESS
ERR_FAST_STOP, WRN_NOT_FEASIBLE, WRN_POS_LIMIT = 217, 148, 149
CMD_ACKNOWLEDGE, CMD_FAST_STOP, CMD_REFERENCE, CMD_REBOOT, CMD_PREPARE_SHUTDOWN = 0x8B, 0x90, 0x92, 0xE0, 0xE6

# It powers up in fast stop (an error to acknowledge), with the fieldbus holding the control authority.
GRIPPER = {"user": OPERATOR, "authority": FIELDBUS, "control": 0, "flags": 0, "error": ERR_FAST_STOP, "warning": 0,
           "referenced": False, "position": 35000, "workpiece": 20000}


def number(instance, fmt="<f"):
    return struct.unpack(fmt, find(instance)["value"])[0]


def not_feasible():
    GRIPPER["flags"] |= S_NOT_FEASIBLE
    GRIPPER["warning"] = WRN_NOT_FEASIBLE
    return 0


def status():
    g = GRIPPER
    flags = g["flags"] | (S_REFERENCED if g["referenced"] else 0) | (S_GPE if g["control"] & C_GPE else 0)
    flags |= (S_AUTHORITY_FB if g["authority"] == FIELDBUS else 0) | (S_WARNING if g["warning"] else 0)
    flags |= S_ERROR if g["error"] else (S_READY if g["control"] & C_ENABLE else 0)
    return struct.pack(">I", flags) + struct.pack("<iiI", g["position"], 0, g["warning"] << 16 | g["error"])


def control(value):
    """A control frame: flags (big endian), position, velocity and force; rising motion bits start a motion."""
    g = GRIPPER
    if g["authority"] != ETHERNET:
        return 0x13  # AttributeControlledFromAnotherChannel
    flags = struct.unpack(">I", value[:4])[0]
    position, velocity, force = struct.unpack("<iii", value[4:])
    rising, g["control"] = flags & ~g["control"], flags
    if not flags & C_ENABLE:
        g["error"] = g["error"] or ERR_FAST_STOP
    elif rising & C_ACK:
        g["error"], g["warning"], g["flags"] = 0, 0, g["flags"] & ~RESULTS
    if not rising & MOTIONS:
        return 0
    g["flags"], g["warning"] = g["flags"] & ~RESULTS, 0
    low, high = int(number(0x0600) * 1000), int(number(0x0608) * 1000)
    if g["error"] or not (g["referenced"] or rising & C_REF):
        return not_feasible()
    if rising & C_REF:
        g["referenced"], g["position"] = True, high
        g["flags"] |= S_SUCCESS
    elif rising & (C_POS_ABS | C_POS_REL):
        target = position + (g["position"] if rising & C_POS_REL else 0)
        if not low <= target <= high or not 0 < velocity <= number(0x0630) * 1000:
            return not_feasible()
        g["position"] = target
        g["flags"] |= S_POS_REACHED
    elif rising & C_GRIP:
        if not 0 <= force <= 100:
            return not_feasible()
        inward = not flags & C_DIR
        if inward and low <= g["workpiece"] < g["position"]:
            g["position"] = g["workpiece"]
            g["flags"] |= S_GRIPPED
        else:
            g["position"] = low if inward else high
            g["flags"] |= S_NO_WP
    else:
        g["position"] = high if rising & C_JOG_POS else low
        g["warning"] = WRN_POS_LIMIT
    return 0


def command(value):
    g = GRIPPER
    if g["authority"] != ETHERNET:
        return 0x13
    g["flags"], g["warning"] = g["flags"] & ~RESULTS, 0
    code = value[0]
    if code == CMD_ACKNOWLEDGE:
        g["error"] = 0
    elif code == CMD_FAST_STOP:
        g["error"] = ERR_FAST_STOP
    elif code == CMD_REFERENCE and not g["error"]:
        g["referenced"], g["position"] = True, int(number(0x0608) * 1000)
    elif code == CMD_PREPARE_SHUTDOWN and number(0x1330, "<?"):
        g["flags"] |= S_READY_SD
    elif code == CMD_REBOOT and g["flags"] & S_READY_SD:
        g.update(user=OPERATOR, authority=FIELDBUS, control=0, flags=0, error=ERR_FAST_STOP, referenced=False)
        find(0x1330)["value"] = b"\0"
        return 0
    else:
        return not_feasible()
    g["flags"] |= S_SUCCESS
    return 0


def login(value):
    GRIPPER["user"] = PASSWORDS.get(value.rstrip(b"\0").decode("ascii", "replace"), OPERATOR)
    return 0


def authority(value):
    """Granted only in the error state (or unchanged); a request over the web with the Ethernet bit takes Ethernet."""
    wanted = ETHERNET if value[0] & ETHERNET else value[0] & 0x0F
    if wanted != GRIPPER["authority"] and not GRIPPER["error"]:
        return 0x0D  # InvalidState
    GRIPPER["authority"] = wanted
    return 0


def text(value, size):
    return value.encode("ascii").ljust(size, b"\0")


def gripper(workpiece):
    """Turns this stand-in into the gripper: firmware 2.1.5, gripper type 8, little endian, networktype Modbus TCP."""
    GRIPPER["workpiece"] = int(workpiece * 1000)
    MODULE.update(modulename="GRIPPER", fwvertext="2.1.5", networktype=147, mac="02-30-11-0A-0B-0D")
    levels = [(0, "Internal"), (1, "Fieldbus"), (2, "Ethernet")]
    ADIS[:] = [
        dict(adi(0x0040, "plc_sync_input", [6], GET, bytes(16), subelements=[4]), read=status),
        dict(adi(0x0048, "plc_sync_output", [6], GET | SET, bytes(16), subelements=[4]),
             read=lambda: struct.pack(">I", GRIPPER["control"]) + bytes(12), write=control),
        dict(adi(0x0100, "command_code", [4], GET | SET, b"\0"), write=command),
        dict(adi(0x0110, "ctrl_authority", [8], GET | SET, b"\0", enum=levels),
             read=lambda: bytes([GRIPPER["authority"]]), write=authority),
        adi(0x0220, "set_force", [4], GET | SET, bytes([50]), bytes([0]), bytes([100])),
        dict(adi(0x0230, "actual_pos", [18], GET, struct.pack("<f", 0)),
             read=lambda: struct.pack("<f", GRIPPER["position"] / 1000)),
        dict(adi(0x0360, "mot_tp_volt_off", [1], GET | SET, bytes([5]), struct.pack("<b", -20), struct.pack("<b", 20)),
             level=SERVICE),
        adi(0x0500, "module_type", [8], GET, bytes([8]), enum=[(8, "Gripper type 8")]),
        dict(adi(0x0600, "min_pos", [18], GET | SET, struct.pack("<f", 0)), level=SERVICE),
        dict(adi(0x0608, "max_pos", [18], GET | SET, struct.pack("<f", 70)), level=SERVICE),
        dict(adi(0x0630, "max_vel", [18], GET | SET, struct.pack("<f", 100), struct.pack("<f", 1), struct.pack("<f", 200)),
             level=SERVICE),
        adi(0x1000, "serial_no_txt", [7], GET, text("SN-0042", 16), subelements=[16]),
        adi(0x1040, "compat_mode", [0], GET, b"\0"),
        adi(0x1118, "sw_version_txt", [7], GET, text("2.1.5", 22), subelements=[22]),
        dict(adi(0x1200, "actual_user", [8], GET, b"\0", enum=[(0, "Operator"), (1, "Service"), (2, "Root")]),
             read=lambda: bytes([GRIPPER["user"]])),
        dict(adi(0x1208, "login", [7], SET, bytes(16), subelements=[16]), write=login),
        adi(0x1330, "enable_softreset", [0], GET | SET, b"\0"),
    ]


def page(path, query):
    if path == "/network/ethstatus.json":
        return {"mac": MODULE["mac"], "comm1": MODULE["comm1"], "comm2": MODULE["comm2"]}
    if path == "/module/info.json":
        ms = UPTIME + int((time.monotonic() - STARTED) * 1000)
        return {"modulename": MODULE["modulename"], "serial": MODULE["serial"], "fwvertext": MODULE["fwvertext"],
                "uptime": [ms >> 32, ms & 0xFFFFFFFF], "networktype": MODULE["networktype"], "cpuload": 3}
    if path == "/adi/info.json":
        return {"webversion": 2, "dataformat": 0, "numadis": len(ADIS)}
    if path == "/adi/metadata2.json":
        return [metadata(e) for e in select(query)]
    if path == "/adi/data.json":
        return [data(e) for e in select(query)]
    if path == "/adi/enum.json":
        entry = find(int(query.get("inst", ["-1"])[0]))
        return [{"value": v, "string": s} for v, s in (entry or {}).get("enum") or []]
    if path == "/adi/update.json":
        return {"result": update(query)}
    return None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        try:
            body = page(url.path, parse_qs(url.query))
        except ValueError:
            body, status = {"result": 2}, 400  # InvalidMessageFormat
        else:
            status = 404 if body is None else 200
        text = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(text)))
        self.end_headers()
        self.wfile.write(text)

    def log_message(self, *args):
        pass


def main():
    global UPTIME
    parser = argparse.ArgumentParser()
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=80)
    parser.add_argument("--uptime", type=int, default=0, help="milliseconds the module has run at start")
    parser.add_argument("--gripper", action="store_true", help="serve the gripper's parameters and motion")
    parser.add_argument("--workpiece", type=float, default=20, help="position (mm) where the gripper meets a workpiece")
    args = parser.parse_args()
    UPTIME = args.uptime
    if args.gripper:
        gripper(args.workpiece)
    server = ThreadingHTTPServer((args.host, args.port), Handler)
    print("ready", server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
