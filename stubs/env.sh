# Sourced by the start and test scripts: builds the pty ioctl shim (stubs/ptyshim), starts the
# vendor server stand-ins (stubs/vendor), puts the bootloader communicator stand-in on PATH
# under the name the program starts ("java.exe ", with its trailing space), and sets what the
# program needs under Mono: the shim preloaded, and MONO_IOMAP=all for its backslash paths.
top=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
mkdir -p "$top/stubs/ptyshim/bin" "$top/stubs/bootloader/bin"
gcc -shared -fPIC -O2 -o "$top/stubs/ptyshim/bin/ptyshim.so" "$top/stubs/ptyshim/ptyshim.c" -ldl
"$top/stubs/vendor/setup.sh"
ln -sf "$top/stubs/bootloader/communicator.py" "$top/stubs/bootloader/bin/java.exe "
export PATH="$top/stubs/bootloader/bin:$PATH"
export LD_PRELOAD="$top/stubs/ptyshim/bin/ptyshim.so"
export MONO_IOMAP=all
