#!/usr/bin/env bash
# Starts one program of the project against the stand-ins of stubs/ (see README.md):
#   bash run.sh writeonline | tuning | commission | parameters | v20 | s210 true | s210 false <project file>
# The drive stand-in and the serial line run while the program runs; the program works in build/run.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
dotnet build DriveTools.sln -nologo -v q -clp:NoSummary
mkdir -p build/run
gcc -shared -fPIC -O2 -o build/libptyshim.so stubs/pty/ptyshim.c -ldl
run=$root/build/run
cd "$run"
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT

g120xa_lists=("$root/002_G120XAOnebuttontuning/src/G120XA_Onebuttontuning/G120XA_Device_List.xlsm"
  "$root/003_G120XAPNparametermodify/src/G120XA_Upload/G120XA parameter list-202008_V1.03Cn.xlsx")

drive() {
  mono "$root/stubs/Drive/bin/Debug/net48/Drive.exe" "$root/stubs/Drive/$1" "${@:2}" &
  sleep 1
}

# The serial line: a pty pair; the drive answers on $run/drive, the program opens $run/host.
line() {
  rm -f "$run/host" "$run/drive"
  socat pty,raw,echo=0,link="$run/host" pty,raw,echo=0,link="$run/drive" &
  while [ ! -e "$run/drive" ]; do sleep 0.1; done
  drive "$1" --uss "$run/drive"
  echo "serial port of the drive: $run/host"
}

# The G120XA on S7 at 127.0.0.1:102 (port 102 needs root), and the lists the 003 programs read
# from C:\Siemens Drive\ (on Linux: files of those names in build/run).
s7() {
  for f in "${g120xa_lists[@]}"; do cp "$f" "C:\\Siemens Drive\\$(basename "$f")"; done
  drive g120xa.seed --s7 127.0.0.1:102 --list "${g120xa_lists[1]}"
}

# A 003 program from its build folder, copied to build/run/$1 with its G120XA address setting
# pointed at the drive stand-in.
program() {
  rm -rf "$run/$1"
  cp -r "$root/003_G120XAPNparametermodify/src/$1/bin/Debug/net48" "$run/$1"
  sed -i 's/value="192.168.0.123"/value="127.0.0.1"/' "$run/$1/$1.exe.config"
  mono "$run/$1/$1.exe"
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
  commission)
    s7
    program G120XAPN_Commission ;;
  parameters)
    s7
    program G120XAPN_parameter_modify ;;
  v20)
    # The list is read from the folder above the working directory, the backup is written to
    # C:\Siemens Drive\ (on Linux: a file of that name in build/run).
    v20=$root/004_V20ParameterUploadcn/src
    cp "$v20/V20 parameter list-202005_V3.97Cn.xlsx" "$root/build/"
    cp "$v20/V20 parameter backup.xlsx" 'C:\Siemens Drive\V20 parameter backup.xlsx'
    line v20.seed
    mono "$root/examples/V20Upload/bin/Debug/net48/V20Upload.exe" "$run/host" ;;
  s210)
    # The device list is read from C:\Siemens Drive\ (on Linux: a folder and a file of those names
    # in build/run); the engineering host stand-in makes projects under C:/Siemens Drive.
    mkdir -p 'C:\Siemens Drive'
    cp "$root/001_DriveS210/src/S210_Device_List.xlsx" 'C:\Siemens Drive\S210_Device_List.xlsx'
    mono "$root/examples/S210Create/bin/Debug/net48/S210Create.exe" "${@:2}" ;;
  *)
    echo "usage: bash run.sh writeonline | tuning | commission | parameters | v20 | s210 true | s210 false <project file>" >&2; exit 2 ;;
esac
