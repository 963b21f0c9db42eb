#!/usr/bin/env bash
# Builds everything and runs all tests: the pty library (stubs/pty), an X display if none is set,
# then `dotnet test` with the library preloaded, since the tests open serial ports on ptys.
set -euo pipefail
cd "$(dirname "$0")"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1024x768x24" bash "$0" "$@"
fi
mkdir -p build
gcc -shared -fPIC -O2 -o build/libptyshim.so stubs/pty/ptyshim.c -ldl
dotnet build DriveTools.sln
LD_PRELOAD="$PWD/build/libptyshim.so" dotnet test tests/Tests.csproj --no-build "$@"
