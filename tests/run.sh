#!/usr/bin/env bash
# Builds the whole solution and runs the tests under Mono on an X display.
# Mono's WinForms keeps per-process state (the first WinForms thread, the programs' App handlers), so the tests that
# run a whole program's Main, the observer's WCF test that stalls after them and the archive-view test (it hung after
# another control had run in the same host), each run in a test host of their own.
# Mono's test host now and then crashes (a native SIGSEGV, not a failed test) or does not end after the tests ran:
# then the run is made again (three tries at most); a failed test fails at once. The groups of their own hosts, each
# done in well under a minute, are cut off after a minute and a half (the long exports' after five minutes); the main group
# (six to nine minutes here) after twenty.
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all  # the code's backslash paths
export XDG_CONFIG_HOME="$(mktemp -d)"  # the programs' profiles and settings: this run's own (servers named by earlier runs' views are not met)
dotnet build Surveillance.sln || exit 1
own="AutoClientTests AnprAppUITests AnprChannelsTests AnprRecParamsTests ObserverClientTests WrapperArchiveTests AutoClientArchiveTests AnprAppUIFramesTests AnprArchiveProgramTests AnprAutoProgramTests AnprCarsListTests"
long="TwoMinuteFolderExportTests ProH264ExportTests ExportByServersTests"  # exports of minutes of the record
rest=$(for c in $own $long; do printf '&FullyQualifiedName!~Tests.%s' "$c"; done)
log=$(mktemp)
run() {  # filter, seconds a try may take
  for try in 1 2 3; do
    timeout -k 20 "$2" xvfb-run -a dotnet test tests/Tests.csproj --no-build --blame --filter "$1" 2>&1 | tee "$log"
    rc=${PIPESTATUS[0]}
    [ "$rc" -eq 0 ] && return 0
    [ "$rc" -eq 124 ] || grep -q "Test host process crashed" "$log" || return "$rc"
    echo "the test host crashed or did not end: running the tests once more"
  done
  return "$rc"
}
status=0
run "${rest#&}" 1200 || status=1
for c in $own; do run "FullyQualifiedName~Tests.$c" 90 || status=1; done
for c in $long; do run "FullyQualifiedName~Tests.$c" 300 || status=1; done
rm -f "$log"
exit "$status"
