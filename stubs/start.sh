#!/usr/bin/env bash
# Builds and starts the program with its stand-ins: the Mx2 module on /dev/ttyUSB0.
# Under Xvfb when there is no display.
set -e
source "$(dirname "$0")/env.sh"
cd "$top"
dotnet build src/TorbeZa.csproj
cd src/bin/Debug/net48
if [ -z "$DISPLAY" ]; then
    exec xvfb-run -a mono TorbeZa.exe
fi
exec mono TorbeZa.exe
