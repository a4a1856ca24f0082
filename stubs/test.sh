#!/usr/bin/env bash
# Builds the program and runs all tests under Xvfb, with the stand-ins' environment.
set -e
source "$(dirname "$0")/env.sh"
cd "$top"
# Line numbers in the stack traces of failed tests.
export MONO_ENV_OPTIONS=--debug
xvfb-run -a dotnet test tests/TorbeZa.Tests "$@"
