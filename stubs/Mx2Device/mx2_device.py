#!/usr/bin/env python3
"""Stand-in for the Mx2 MAF translator module, which can't be had here.

It opens a pseudo-terminal, links its slave side as /dev/ttyUSB0 (or --link) and answers the
module's serial protocol as the program uses it: 7-character commands, replies as lines ending
in "\\n" or as raw bytes. It keeps the module's state (three calibration tables, mode, Ignore
Below, input and output types, dual output, faults, firmware number, unit ID) and every reply is
computed from that state and from what the program sent. Its unit ID starts as an ID that is not
registered and changes only through XWRSERI.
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


class Module:
    def __init__(self, port, firmware):
        self.port = port
        self.firmware = firmware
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
        self.port.write(bytes(data))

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
            fuel_trim = ((step % 21) - 10) / 2.0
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
        elif command == "XSTPSTR":
            self.streaming = False
            time.sleep(0.15)
            port.line("STOP")

    def run(self):
        while True:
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
    Module(Port(master), options.firmware).run()


if __name__ == "__main__":
    main()
