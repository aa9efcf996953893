#!/usr/bin/env bash
# Builds the Windows-API stand-in (stubs/winapi) into bin/ beside the programs, with the services
# and drives it knows (winapi.ini).
set -euo pipefail
cd "$(dirname "$0")/../.."
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libwinapi.so stubs/winapi/winapi.c -ldl
cp stubs/winapi/winapi.ini bin/winapi.ini
# also where the loader finds it from anywhere (the test runner loads shadow copies of the assemblies)
if [ -w /usr/local/lib ]; then
  install -m 755 bin/libwinapi.so /usr/local/lib/
  ldconfig
fi
