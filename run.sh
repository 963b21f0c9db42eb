#!/usr/bin/env bash
# Starts one program of the project against the stand-ins of stubs/ (see README.md):
#   bash run.sh writeonline | tuning
# The drive stand-in and the serial line run while the program runs; the program works in build/run.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
dotnet build DriveTools.sln -nologo -v q -clp:NoSummary
mkdir -p build/run
gcc -shared -fPIC -O2 -o build/libptyshim.so stubs/pty/ptyshim.c -ldl
run=$root/build/run
cd "$run"
trap 'kill $(jobs -p) 2>/dev/null' EXIT

# The serial line: a pty pair; the drive answers on $run/drive, the program opens $run/host.
line() {
  rm -f "$run/host" "$run/drive"
  socat pty,raw,echo=0,link="$run/host" pty,raw,echo=0,link="$run/drive" &
  while [ ! -e "$run/drive" ]; do sleep 0.1; done
  mono "$root/stubs/Drive/bin/Debug/net48/Drive.exe" "$root/stubs/Drive/$1" --uss "$run/drive" &
  sleep 1
  echo "serial port of the drive: $run/host"
}

export LD_PRELOAD="$root/build/libptyshim.so"
case "${1:-}" in
  writeonline)
    line g120xa.seed
    mono "$root/002_G120XAOnebuttontuning/src/G120XA_WriteOnline/bin/Debug/net48/G120XA_WriteOnline.exe" ;;
  tuning)
    # The device list is read from C:\Siemens Drive\ (on Linux: a file of that name in build/run).
    cp "$root/002_G120XAOnebuttontuning/src/G120XA_Onebuttontuning/G120XA_Device_List.xlsm" 'C:\Siemens Drive\G120XA_Device_List.xlsm'
    line g120xa.seed
    mono "$root/examples/TuningOverUss/bin/Debug/net48/TuningOverUss.exe" "$run/host" ;;
  *)
    echo "usage: bash run.sh writeonline | tuning" >&2; exit 2 ;;
esac
