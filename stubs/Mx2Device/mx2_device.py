#!/usr/bin/env python3
"""Stand-in for the Mx2 MAF translator module, which can't be had here.

It opens a pseudo-terminal, links its slave side as /dev/ttyUSB0 (or --link) and answers the
module's serial protocol as the program uses it: 7-character commands, replies as lines ending
in "\\n" or as raw bytes. It keeps the module's state (three calibration tables, mode, Ignore
Below, input and output types, dual output, faults, firmware number, unit ID) and every reply is
computed from that state and from what the program sent. Its unit ID starts as an ID that is not
registered and changes only through XWRSERI. Behind the module's CAN side sits a plain simulated
ECU (class Ecu).
"""
import argparse
import os
import select
import signal
import sys
import threading
import time
import tty

ROWS = 101


def default_table(scale):
    """A rising table: column 0 in Hz (0..15000), column 1 in tenths of g/s."""
    hz = [i * 150 for i in range(ROWS)]
    flow = [int(scale * (i * 0.6 + (i * i) * 0.09) * 10) for i in range(ROWS)]
    return {"hz": hz, "flow": flow}


class Port:
    """The master side of the pty: byte reads with a timeout, and writes from several threads."""

    def __init__(self, fd):
        self.fd = fd
        self.buffer = bytearray()
        self.lock = threading.Lock()

    def read(self, count, timeout=None):
        deadline = None if timeout is None else time.monotonic() + timeout
        while len(self.buffer) < count:
            wait = None if deadline is None else max(0.0, deadline - time.monotonic())
            ready, _, _ = select.select([self.fd], [], [], wait)
            if not ready:
                break
            try:
                self.buffer += os.read(self.fd, 4096)
            except OSError:
                time.sleep(0.05)
        data = bytes(self.buffer[:count])
        del self.buffer[:count]
        return data

    def read_line(self, timeout=5.0):
        line = bytearray()
        while True:
            byte = self.read(1, timeout)
            if not byte or byte == b"\n":
                return line.decode("ascii", "replace").strip()
            line += byte

    def write(self, data):
        """Writes what fits; what nobody reads (the port closed) is dropped, as on a wire."""
        if isinstance(data, str):
            data = data.encode("ascii")
        with self.lock:
            while data:
                _, ready, _ = select.select([], [self.fd], [], 0.5)
                if not ready:
                    return
                data = data[os.write(self.fd, data):]

    def line(self, text):
        self.write(text + "\n")


class Ecu:
    """A plain engine ECU on the CAN bus behind the module, answering per ISO 15765-4 and
    SAE J1979 from its own state: a VIN, pending, stored and permanent trouble codes (Mode 04
    clears the first two), and live values that move."""

    VIN = "1G1YY26U465100001"
    PIDS = [0x04, 0x05, 0x0C, 0x06, 0x0D, 0x07, 0x08, 0x09, 0x10, 0x0F, 0x11, 0x0B, 0x0E, 0x44]

    def __init__(self, ids, kbps):
        self.ids = ids
        self.kbps = kbps
        self.pending = [0x0171]
        self.stored = [0x0300, 0x0301, 0x4123]
        self.permanent = [0x0300]
        self.learned = True
        self.started = time.monotonic()

    def answer_id(self):
        return "18DAF110" if self.ids == 29 else "7E8"

    def hears(self, module_kbps, module_extended, request_id=None):
        if module_kbps != self.kbps or module_extended != (self.ids == 29):
            return False
        if request_id is None:
            return True
        return request_id in ((0x7E0, 0x7DF) if self.ids == 11 else (0x18DA10F1, 0x18DB33F1))

    def pid_bytes(self, pid):
        """The data bytes of a Mode 01 PID now."""
        t = time.monotonic() - self.started
        wave = (int(t * 10) % 20) / 20.0
        if pid == 0x0C:
            rpm = int((800 + 2000 * wave) * 4)
            return [rpm >> 8, rpm & 0xFF]
        if pid == 0x10:
            maf = int((5 + 60 * wave) * 100)
            return [maf >> 8, maf & 0xFF]
        if pid == 0x44:
            value = int(32768 * (0.98 + 0.04 * wave))
            return [value >> 8, value & 0xFF]
        values = {0x04: 40 + int(100 * wave), 0x05: 130, 0x06: 128 + int(10 * wave) - 5,
                  0x07: 131, 0x08: 128 - int(8 * wave) + 4, 0x09: 126, 0x0B: 35 + int(60 * wave),
                  0x0D: int(80 * wave), 0x0E: 140, 0x0F: 65, 0x11: 30 + int(120 * wave)}
        return [values[pid]]

    def codes(self, service):
        return {0x07: self.pending, 0x03: self.stored, 0x0A: self.permanent}[service]

    def answer(self, data):
        """The ECU's answer frames (8 data bytes each) to a request frame."""
        length, service = data[0], data[1] if len(data) > 1 else 0
        if length == 2 and service == 0x01 and data[2] in self.PIDS:
            payload = [0x41, data[2]] + self.pid_bytes(data[2])
        elif length == 2 and service == 0x09 and data[2] == 0x02:
            payload = [0x49, 0x02, 0x01] + [ord(c) for c in self.VIN]
        elif length == 1 and service in (0x07, 0x03, 0x0A):
            codes = self.codes(service)
            payload = [service + 0x40, len(codes)]
            for code in codes:
                payload += [code >> 8, code & 0xFF]
        elif length == 1 and service == 0x04:
            self.pending = []
            self.stored = []
            payload = [0x44]
        else:
            payload = [0x7F, service, 0x11]
        return self.frames(payload)

    @staticmethod
    def frames(payload):
        if len(payload) <= 7:
            return [([len(payload)] + payload + [0] * 7)[:8]]
        frames = [[0x10 | (len(payload) >> 8), len(payload) & 0xFF] + payload[:6]]
        rest, sequence = payload[6:], 1
        while rest:
            frames.append(([0x20 | sequence] + rest[:7] + [0] * 7)[:8])
            rest, sequence = rest[7:], (sequence + 1) % 16
        return frames

    def traffic(self, step, extended):
        """Bus frames other nodes send: (id, 8 data bytes)."""
        t = step % 256
        ids = [0x18FEF100, 0x18F00400, 0x18FEEE00] if extended else [0x0C9, 0x1E9, 0x3D1]
        return [(ids[0], [0x12, t, 0x00, 0x40, 0x00, 0x00, 0x00, 0x00]),
                (ids[1], [0x34, 0x00, (t // 8) & 0xFF, 0x00, 0x00, 0x00, 0x00, 0x00]),
                (ids[2], [0x12, 0x7D, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00])]


def can_lines(can_id, data):
    """A CAN frame as the module hands it to the program: one line per token."""
    text = "%X" % can_id if can_id > 0x7FF else "%03X" % can_id
    return "RX  \n" + text + "\n%02X\n" % len(data) + "".join("%02X\n" % byte for byte in data)


class Module:
    def __init__(self, port, firmware, ecu, boot_failures, table_bytes=None, fuel_trim=None):
        self.port = port
        self.firmware = firmware
        self.table_bytes = table_bytes
        self.fuel_trim = fuel_trim
        self.boot = False
        self.boot_failures = boot_failures
        self.image = b""
        self.ecu = ecu
        self.kbps = 500
        self.extended = False
        self.resistor = False
        self.can_errors = 0
        self.can_running = False
        self.id_filter = None
        self.byte_filter = None
        self.tables = [default_table(1.0), default_table(0.8), default_table(1.0)]
        self.mode = 0
        self.ignore_below = 0
        self.input_type = 1
        self.output_type = 1
        self.dual_out = 0
        self.faults = 2 | 32
        self.unit_id = "11223344"
        self.actual_hz = 0
        self.wideband = 0
        self.trims = 0
        self.streaming = False
        self.acknowledged = 0

    # --- calibration -----------------------------------------------------------------------

    def send_table(self, number):
        table = self.tables[number - 1]
        data = bytearray()
        for value in table["flow"] + table["hz"]:
            data += bytes([(value >> 8) & 0xFF, value & 0xFF])
        data += bytes([self.mode, self.ignore_below & 0xFF, self.ignore_below >> 8,
                       self.input_type, self.output_type])
        if self.output_type == 2 and self.firmware > 11:
            data.append(self.dual_out)
        self.port.write(bytes(data[:self.table_bytes]))

    def receive_table(self, number):
        self.port.line("Ready%d" % number)
        data = self.port.read(404, timeout=2.0)
        self.port.write(bytes([len(data) >> 8, len(data) & 0xFF]))
        if len(data) != 404:
            self.port.line("failed")
            return
        values = [data[i] | (data[i + 1] << 8) for i in range(0, 404, 2)]
        for target in ([0, 1, 2] if number == 4 else [number - 1]):
            self.tables[target] = {"flow": values[:ROWS], "hz": values[ROWS:]}
        self.port.line("done")

    # --- live data --------------------------------------------------------------------------

    def lookup(self, table, x, source, result):
        """Linear interpolation of table[result] at x along table[source]; also the row."""
        xs, ys = table[source], table[result]
        if x <= xs[0]:
            return ys[0], 0
        for row in range(ROWS - 1):
            if xs[row] <= x < xs[row + 1]:
                span = xs[row + 1] - xs[row]
                part = (x - xs[row]) / span if span else 0.0
                return ys[row] + part * (ys[row + 1] - ys[row]), row
        return ys[-1], ROWS - 1

    def frame(self, step):
        """One live frame: the primary input sweeps up and down its table's range, starting
        at 30 % of it."""
        primary_table, secondary_table, output_table = self.tables
        low, high = min(primary_table["hz"]), max(primary_table["hz"])
        phase = ((step + 30) % 200) / 100.0
        sweep = phase if phase <= 1.0 else 2.0 - phase
        primary = int(low + sweep * (high - low))
        secondary = int(primary * 0.9)
        flow, row = self.lookup(primary_table, primary, "hz", "flow")
        secondary_flow = 0.0
        if secondary >= self.ignore_below:
            secondary_flow, _ = self.lookup(secondary_table, secondary, "hz", "flow")
        if self.mode == 0:
            flow += secondary_flow
        elif self.mode == 2:
            flow = max(0.0, flow - secondary_flow)
        elif self.mode == 3:
            flow = (flow + secondary_flow) / 2
        output, _ = self.lookup(output_table, flow, "flow", "hz")
        lambda_x100 = 100 + (step % 9) - 4
        trim_raw = 0
        if self.trims:
            fuel_trim = self.fuel_trim if self.fuel_trim is not None else ((step % 21) - 10) / 2.0
            trim_raw = int(round((2 * fuel_trim + (400 if self.trims == 1 else 200)) / 0.78125))
        values = [int(output), primary, secondary]
        data = bytearray()
        for value in values:
            data += bytes([(value >> 8) & 0xFF, value & 0xFF])
        flow_tenths = int(flow) & 0xFFFF
        data += bytes([row, lambda_x100, flow_tenths >> 8, flow_tenths & 0xFF,
                       (trim_raw >> 8) & 0xFF, trim_raw & 0xFF])
        return bytes(data)

    def stream(self):
        step = 0
        while self.streaming:
            self.port.write(b"DATA\n" + self.frame(step))
            step += 1
            time.sleep(0.1)


    # --- CAN -------------------------------------------------------------------------------

    def to_ecu(self, request_id, data):
        """Puts a frame on the bus; the ECU's answer frames come back to the program."""
        if not self.ecu.hears(self.kbps, self.extended, request_id):
            self.can_errors += 1
            return
        answer_id = int(self.ecu.answer_id(), 16)
        for frame in self.ecu.answer(data):
            self.port.write(can_lines(answer_id, frame))

    def open_session(self):
        if self.ecu.hears(self.kbps, self.extended):
            self.port.write(can_lines(int(self.ecu.answer_id(), 16), [0x01, 0x7E, 0, 0, 0, 0, 0, 0]))
        else:
            self.can_errors += 1

    def bus_stream(self):
        step = 0
        while self.can_running:
            if self.ecu.hears(self.kbps, self.extended):
                for can_id, data in self.ecu.traffic(step, self.extended):
                    if self.id_filter is not None and can_id != self.id_filter:
                        continue
                    if self.byte_filter is not None and data[self.byte_filter[0] % 8] != self.byte_filter[1]:
                        continue
                    self.port.write(can_lines(can_id, data))
            step += 1
            time.sleep(0.05)

    def pid_stream(self, pids):
        while self.can_running:
            if self.ecu.hears(self.kbps, self.extended):
                answer_id = int(self.ecu.answer_id(), 16)
                for pid in pids:
                    for frame in self.ecu.answer([0x02, 0x01, pid]):
                        self.port.write(can_lines(answer_id, frame))
            time.sleep(0.1)

    def start(self, target, *args):
        self.can_running = True
        threading.Thread(target=target, args=args, daemon=True).start()

    def handle_can(self, command):
        port = self.port
        if command == "XRXFLAG":
            port.line("0x%02X" % (0x04 if self.can_errors else 0x00))
            port.line("0x%04X" % (0x0020 if self.can_running else 0x0000))
            port.line("0x0000")
            port.line(str(min(self.can_errors, 255)))
        elif command == "XGETKPS":
            port.line(str(self.kbps))
        elif command in ("XKPS500", "XKPS250"):
            self.kbps = int(command[4:])
            port.line("CAN bus speed set to %d kbps" % self.kbps)
        elif command == "XFUELPR":
            port.line("Fuel pressure = %.1f psi" % (58.0 + (time.monotonic() % 3)))
        elif command in ("XRESIST", "XNOREST"):
            self.resistor = command == "XRESIST"
            port.line("Termination resistor " + ("enabled" if self.resistor else "disabled"))
        elif command in ("XEXTEND", "XNOEXTN"):
            self.extended = command == "XEXTEND"
        elif command == "XTOYCOM":
            self.open_session()
        elif command == "XTOYALL":
            if self.ecu.hears(self.kbps, self.extended):
                self.ecu.learned = False
                port.write(can_lines(int(self.ecu.answer_id(), 16), [0x02, 0x7B, 0x02, 0, 0, 0, 0, 0]))
        elif command == "XCANSTR":
            port.line("CAN bus data stream at %d kbps " % self.kbps)
            self.start(self.bus_stream)
        elif command == "XFLTRID":
            port.line("Ready")
            value = port.read(4, timeout=2.0)
            self.id_filter = int.from_bytes(value, "big") if len(value) == 4 else None
            port.line("Filtering CAN ID %X" % (self.id_filter or 0))
        elif command == "XCANFLR":
            port.line("Ready")
            value = port.read(2, timeout=2.0)
            if len(value) == 2:
                self.byte_filter = (value[0], value[1])
                port.line("Filtering data byte %d = %02X" % self.byte_filter)
        elif command == "XPIDSCN":
            port.line("Ready")
            value = port.read(2, timeout=2.0)
            mask = int.from_bytes(value, "big") if len(value) == 2 else 0
            self.log("PID mask %d" % mask)
            pids = [pid for bit, pid in enumerate(Ecu.PIDS) if mask & (1 << bit)]
            port.line("Scanning %d PIDs" % len(pids))
            self.start(self.pid_stream, pids)
        elif command == "XCUSCAN":
            port.line("Ready")
            header = port.read(5, timeout=2.0)
            data = port.read(header[4], timeout=2.0) if len(header) == 5 else b""
            port.line("Frame sent")
            if len(header) == 5 and data:
                self.to_ecu(int.from_bytes(header[:4], "big"), list(data))
        elif command == "XENDCAN":
            self.can_running = False
            self.id_filter = None
            self.byte_filter = None
        else:
            return False
        return True


    # --- bootloader -------------------------------------------------------------------------

    def take_image(self):
        """Boot mode: the bootloader communicator sends "BL", the image length (4 bytes, high
        first), the image and its 8-bit sum. The module answers "OK n" once it has the whole image
        (then runs it: an image that starts with TRPMAF gives its 7th byte as the firmware
        number) or "ERR n" and waits for the image again."""
        if self.port.read(1) != b"B" or self.port.read(1, timeout=1.0) != b"L":
            return
        header = self.port.read(4, timeout=2.0)
        length = int.from_bytes(header, "big") if len(header) == 4 else 0
        image = self.port.read(length, timeout=10.0)
        checksum = self.port.read(1, timeout=2.0)
        self.log("boot image %d of %d bytes" % (len(image), length))
        if len(image) != length or not checksum or checksum[0] != sum(image) & 0xFF or self.boot_failures > 0:
            self.boot_failures = max(0, self.boot_failures - 1)
            self.port.line("ERR %d" % len(image))
            return
        self.image = image
        if image[:6] == b"TRPMAF":
            self.firmware = image[6]
        self.boot = False
        self.port.line("OK %d" % len(image))

    # --- commands ---------------------------------------------------------------------------

    def handle(self, command):
        port = self.port
        if command == "XTRPDEV":
            port.line("TRPMULTI")
        elif command == "XMAFTYP":
            port.write(bytes([self.input_type]))
        elif command == "XOUTTYP":
            port.write(bytes([self.output_type]))
        elif command == "XFIRMWR":
            port.write(bytes([self.firmware]))
        elif command == "XFAULTS":
            port.line(str(self.faults))
        elif command == "XCLRFLT":
            self.faults = 0
            port.line("Stored faults cleared")
        elif command == "XGETSER":
            port.line(self.unit_id)
        elif command == "XWRSERI":
            port.line("Ready4")
            new_id = port.read_line()
            if len(new_id) == 8 and new_id.isdigit():
                self.unit_id = new_id
            port.line(self.unit_id)
        elif command == "XMAFMOD":
            port.line("Ready6")
            mode = port.read(1, timeout=2.0)
            if mode and mode[0] <= 3:
                self.mode = mode[0]
            port.write(bytes([self.mode]))
        elif command == "XOFFHZZ":
            port.line("Ready7")
            value = port.read(2, timeout=2.0)
            if len(value) == 2:
                self.ignore_below = value[0] | (value[1] << 8)
            port.write(bytes([self.ignore_below & 0xFF, self.ignore_below >> 8]))
        elif command[:6] == "XNEWCA" and command[6] in "1234":
            self.receive_table(int(command[6]))
        elif command[:6] == "XGETCA" and command[6] in "123":
            self.send_table(int(command[6]))
        elif command in ("XTYPONE", "XTYPTWO"):
            self.input_type = 1 if command == "XTYPONE" else 2
            port.line("Input tables are now " + ("frequency" if self.input_type == 1 else "voltage") + " based")
        elif command in ("XOUTONE", "XOUTTWO"):
            self.output_type = 1 if command == "XOUTONE" else 2
            port.line("Output table is now " + ("frequency" if self.output_type == 1 else "voltage") + " based")
        elif command in ("XTWOOUT", "XONEOUT"):
            self.dual_out = 1 if command == "XTWOOUT" else 0
            port.line("Dual voltage outputs " + ("enabled" if self.dual_out else "disabled"))
        elif command in ("XCALCHZ", "XACTUAL"):
            self.actual_hz = 1 if command == "XACTUAL" else 0
            port.line("Showing " + ("actual" if self.actual_hz else "calculated") + " Hz")
        elif command in ("XINNOVA", "XNOINNO", "XAEMAFR", "XNONAEM"):
            self.wideband = {"XINNOVA": 1, "XAEMAFR": 2}.get(command, 0)
            port.write(bytes([self.wideband]))
        elif command in ("XTRIMS1", "XTRIMS2"):
            self.trims = int(command[6])
            port.line("Fuel trims bank %d" % self.trims)
        elif command == "XSNDSTR":
            if not self.streaming:
                self.streaming = True
                threading.Thread(target=self.stream, daemon=True).start()
        elif command == "XRECEVD":
            self.acknowledged += 1
        elif command == "XGOBOOT":
            port.line("Ready3")
            self.boot = True
        elif command == "XSTPSTR":
            self.streaming = False
            time.sleep(0.15)
            port.line("STOP")
        else:
            self.handle_can(command)

    def run(self):
        while True:
            if self.boot:
                self.take_image()
                continue
            first = self.port.read(1)
            if first != b"X":
                continue
            command = "X" + self.port.read(6, timeout=1.0).decode("ascii", "replace")
            self.log(command)
            self.handle(command)

    def log(self, command):
        sys.stdout.write(command + "\n")
        sys.stdout.flush()


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--link", default="/dev/ttyUSB0")
    parser.add_argument("--firmware", type=int, default=12)
    parser.add_argument("--ecu-ids", type=int, choices=[11, 29], default=11,
                        help="the ECU's identifiers: 11-bit (7E0/7E8) or 29-bit (18DA10F1/18DAF110)")
    parser.add_argument("--ecu-kbps", type=int, choices=[500, 250], default=500,
                        help="the car's CAN bus speed")
    parser.add_argument("--boot-failures", type=int, default=0,
                        help="how many firmware images the bootloader rejects before it takes one")
    parser.add_argument("--table-bytes", type=int, default=None,
                        help="how many bytes of each table reply reach the program (a cut link)")
    parser.add_argument("--fuel-trim", type=float, default=None,
                        help="a fixed fuel trim in the live frames (large while not in closed loop)")
    options = parser.parse_args()

    master, slave = os.openpty()
    # The stand-in keeps the slave side open too, so the pty stays up while the program
    # closes and reopens the port.
    tty.setraw(slave)
    if os.path.lexists(options.link):
        os.remove(options.link)
    os.symlink(os.ttyname(slave), options.link)

    def stop(*_):
        if os.path.islink(options.link) and os.readlink(options.link) == os.ttyname(slave):
            os.remove(options.link)
        os._exit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    sys.stdout.write("Mx2 stand-in on %s (%s)\n" % (options.link, os.ttyname(slave)))
    sys.stdout.flush()
    Module(Port(master), options.firmware, Ecu(options.ecu_ids, options.ecu_kbps), options.boot_failures,
           options.table_bytes, options.fuel_trim).run()


if __name__ == "__main__":
    main()
