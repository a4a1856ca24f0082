#!/usr/bin/env bash
# Builds the program and runs all tests under Xvfb, with the stand-ins' environment.
set -e
source "$(dirname "$0")/env.sh"
cd "$top"
xvfb-run -a dotnet test tests/TorbeZa.Tests "$@"
