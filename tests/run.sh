#!/usr/bin/env bash
# Builds the whole solution and runs the tests under Mono on an X display.
# Mono's test host now and then crashes (a native SIGSEGV, not a failed test) or does not end after the tests ran:
# then the run is made again (three tries at most); a failed test fails at once.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build Surveillance.sln || exit 1
log=$(mktemp)
for try in 1 2 3; do
  timeout -k 20 300 xvfb-run -a dotnet test tests/Tests.csproj --no-build --blame 2>&1 | tee "$log"
  rc=${PIPESTATUS[0]}
  [ "$rc" -eq 0 ] && break
  [ "$rc" -eq 124 ] || grep -q "Test host process crashed" "$log" || break
  echo "the test host crashed or did not end: running the tests once more"
done
rm -f "$log"
exit "$rc"
