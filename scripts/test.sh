#!/bin/bash
# On a clean checkout, as root on a bare Debian machine: installs what is missing, starts MariaDB (with
# the schema loaded), the FTP server and the printer, builds the solution and runs all the tests.
set -e
cd "$(dirname "$0")/.."
ROOT=$PWD
bash scripts/services.sh
dotnet build BackOffice.sln -v q -nologo
if [ -z "$DISPLAY" ]; then
  Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 &
  export DISPLAY=:99
  sleep 1
fi
# The tests run in a folder of their own: the programs write upload/, download/, PDAPrint/ and WX/TXT/ there.
rm -rf run/tests && mkdir -p run/tests && cd run/tests
set +e
MONO_IOMAP=all mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  "$ROOT/tests/bin/Debug/net48/Tests.dll" -noappdomain -parallel none | tee xunit.log
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' xunit.log |
  { read total errors failed skipped; echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
exit $rc
