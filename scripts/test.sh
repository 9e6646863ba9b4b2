#!/usr/bin/env bash
# Builds the solution, starts the services, runs every test (under Xvfb for the window helpers) and stops
# what it started.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
# paths the code joins with backslashes stay as they are
export MONO_IOMAP=all
dotnet build BrameLix.sln -nologo -v q
scripts/services.sh start
trap 'scripts/services.sh stop' EXIT
log="$root/.run/test.log"
xvfb-run -a dotnet test tests/BrameLix.Tests/BrameLix.Tests.csproj --no-build -nologo "$@" | tee "$log"
# the summary as a plain closing line
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$log" | tail -1
