# Stand-in for a fieldbus communication module's JSON web API (module, network and ADI pages), served from an in-memory ADI table.
"""Answers the GET paths JsonSocket asks for from the module state below; adi/update.json writes into the table.

Usage: python3 stubs/module_web.py [--host 127.0.0.1] [--port 80] [--uptime MS]
Prints "ready <port>" on stdout once it listens; runs until killed.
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
    return hexs(entry["value"])


def update(query):
    """Writes value (hex) into the whole ADI or into element elem; answers a result code (JsonSocketResultCode)."""
    entry = find(int(query.get("inst", ["-1"])[0]))
    if entry is None:
        return 4
    if not entry["descriptor"] & SET:
        return 8  # AttributeNotSetable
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
    args = parser.parse_args()
    UPTIME = args.uptime
    server = ThreadingHTTPServer((args.host, args.port), Handler)
    print("ready", server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
