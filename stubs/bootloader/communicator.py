#!/usr/bin/env python3
"""Stand-in for the bootloader communicator the program runs to flash the module's firmware
(`java.exe -jar ezbl_tools.jar -communicator -com=PORT -baud=BAUD -timeout=MS -artifact=FILE`),
which can't be had here. env.sh links it on PATH under the exact name the program starts,
"java.exe " with its trailing space.

It opens the port, sends the artifact to the module in boot mode ("BL", the length in 4 bytes
high first, the image, its 8-bit sum), waits for the module's answer and prints its lines; the
fourth is "Firmware update complete " only when the module took the whole image. Its progress,
a line for each 64-byte block sent, goes to standard error.
"""
import os
import select
import sys
import termios
import tty


def main():
    options = dict(argument[1:].split("=", 1) for argument in sys.argv[1:] if "=" in argument)
    port_name, artifact = options.get("com", ""), options.get("artifact", "")
    timeout = int(options.get("timeout", "2000")) / 1000.0
    print("Opening %s at %s baud" % (port_name, options.get("baud", "?")))
    try:
        with open(artifact, "rb") as file:
            image = file.read()
        port = os.open(port_name, os.O_RDWR | os.O_NOCTTY)
    except OSError as error:
        print("Cannot start: %s" % error)
        return 1
    tty.setraw(port)
    termios.tcflush(port, termios.TCIOFLUSH)
    print("Sending %s, %d bytes" % (artifact, len(image)))
    data = b"BL" + len(image).to_bytes(4, "big") + image + bytes([sum(image) & 0xFF])
    sent, total = 0, len(data)
    while data:
        written = os.write(port, data[:64])
        data, sent = data[written:], sent + written
        sys.stderr.write("Sent %d of %d bytes\n" % (sent, total))
        sys.stderr.flush()
    answer = b""
    while not answer.endswith(b"\n"):
        ready, _, _ = select.select([port], [], [], timeout)
        if not ready:
            break
        answer += os.read(port, 64)
    os.close(port)
    answer = answer.decode("ascii", "replace").strip()
    print("Module answered: %s" % (answer or "nothing"))
    if answer == "OK %d" % len(image):
        print("Firmware update complete ")
        return 0
    print("Firmware update failed")
    return 1


if __name__ == "__main__":
    sys.exit(main())
