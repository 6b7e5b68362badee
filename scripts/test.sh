#!/bin/bash
# On a clean checkout, as root on a bare Debian machine: installs what is missing, starts MariaDB (with
# the schema loaded), the FTP server and the printer, builds the solution and runs all the tests.
set -e
cd "$(dirname "$0")/.."
bash scripts/services.sh
dotnet build BackOffice.sln -v q -nologo
# The runner is copied beside the tests: that folder is then the programs' folder and the current
# one, where they write upload/, download/, PDAPrint/ and WX/TXT/.
cd tests/bin/Debug/net48
cp "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/"* .
rm -rf upload download PDAPrint WX
# The base station stand-in beside the programs, as in their own folder; it starts in C:\ (see run-pdaprint.sh).
mkdir -p WX 'C:\' && cp ../../../../002_PDAPrint/bin/Debug/net48/WX/wx.exe WX/
set +e
# The windows need an X display: a free one of Xvfb's when none is set.
X=()
[ -n "$DISPLAY" ] || X=(xvfb-run -a -s "-screen 0 1024x768x24")
MONO_IOMAP=all "${X[@]}" mono xunit.console.exe Tests.dll -noappdomain -parallel none | tee xunit.log
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' xunit.log |
  { read total errors failed skipped; echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
exit $rc
