#!/bin/bash
# Starts DBManger in run/dbmanger, where it writes upload/ and download/; under Xvfb when no DISPLAY is set.
# MariaDB (and, for transfers, the FTP server) must be running: scripts/services.sh starts them.
cd "$(dirname "$0")/.."
ROOT=$PWD
[ -f 001_DBManger/bin/Debug/net48/DBManger.exe ] || dotnet build BackOffice.sln -v q
if [ -z "$DISPLAY" ]; then
  Xvfb :9 -screen 0 1024x768x24 >/dev/null 2>&1 &
  export DISPLAY=:9
  sleep 1
fi
mkdir -p run/dbmanger && cd run/dbmanger
MONO_IOMAP=all exec mono "$ROOT/001_DBManger/bin/Debug/net48/DBManger.exe"
