# Sourced by the start and test scripts: builds the pty ioctl shim (stubs/ptyshim) and sets
# what the program needs under Mono: the shim preloaded, and MONO_IOMAP=all for its
# backslash paths.
top=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
mkdir -p "$top/stubs/ptyshim/bin"
gcc -shared -fPIC -O2 -o "$top/stubs/ptyshim/bin/ptyshim.so" "$top/stubs/ptyshim/ptyshim.c" -ldl
export LD_PRELOAD="$top/stubs/ptyshim/bin/ptyshim.so"
export MONO_IOMAP=all
