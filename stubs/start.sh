#!/usr/bin/env bash
# Builds and starts the program with its stand-ins: the Mx2 module on /dev/ttyUSB0
# (stubs/Mx2Device), and through env.sh the vendor servers and the bootloader communicator.
# Under Xvfb when there is no display.
set -e
source "$(dirname "$0")/env.sh"
cd "$top"
dotnet build src/TorbeZa.csproj
python3 stubs/Mx2Device/mx2_device.py "$@" > /tmp/mx2-device.log &
module=$!
trap 'kill $module 2>/dev/null' EXIT
sleep 1
cd src/bin/Debug/net48
if [ -z "$DISPLAY" ]; then
    xvfb-run -a mono TorbeZa.exe
else
    mono TorbeZa.exe
fi
