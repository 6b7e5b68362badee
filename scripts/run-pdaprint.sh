#!/bin/bash
# Starts PDAPrint in run/pdaprint, a copy of its build output: the program prints the tickets dropped
# into run/pdaprint/PDAPrint and reads and writes run/pdaprint/WX/TXT. Under Xvfb (with a tray host)
# when no DISPLAY is set. MariaDB and the printer must be running: scripts/services.sh starts them.
cd "$(dirname "$0")/.."
[ -f 002_PDAPrint/bin/Debug/net48/PDAPrint.exe ] || dotnet build BackOffice.sln -v q
if [ -z "$DISPLAY" ]; then
  Xvfb :8 -screen 0 1024x768x24 >/dev/null 2>&1 &
  export DISPLAY=:8
  sleep 1
  trayer --edge bottom --align right --widthtype pixel --width 64 --heighttype pixel --height 24 >/dev/null 2>&1 &
fi
mkdir -p run/pdaprint && cp -r 002_PDAPrint/bin/Debug/net48/. run/pdaprint/
cd run/pdaprint
# WX\wx.exe is started with WorkingDirectory C:\, which Mono looks for as a folder of that name.
mkdir -p PDAPrint WX/TXT 'C:\'
MONO_IOMAP=all exec mono PDAPrint.exe
