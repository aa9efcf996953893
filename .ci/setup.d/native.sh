#!/usr/bin/env bash
# Builds the native stand-ins in stubs/native/ (one shared library each) into stubs/native/bin/. The video-client
# library's build copies them beside VideoClient.dll (VideoClient/VideoClient.csproj), and they are also
# installed into /usr/local/lib, where the loader finds them from anywhere (the test runner runs shadow copies of
# the assemblies from a temporary folder). VideoClient/VideoClient.dll.config maps the DllImports' names onto them.
set -euo pipefail
cd "$(dirname "$0")/../../stubs/native"
mkdir -p bin
cc() { gcc -shared -fPIC -O2 -Wall -Wl,-soname,"$1" -o "bin/$1" "${@:2}"; }
cc libjpeglib-stub.so jpeglib/jpeglib.c -ljpeg -lm
cc libJ-stub.so J/J.c jpeglib/jpeglib.c -ljpeg -lm
cc libminsquare-stub.so MinSquareDLL/minsquare.c -lm
cc libgsmlib-stub.so gsmlib/gsmlib.c -ldl
cc libhikplaym4-stub.so HikPlayM4/hikplay.c playm4/playm4.c -lavcodec -lavutil -lpthread
cc libdhplay-stub.so dhplay/dhplay.c playm4/playm4.c -lavcodec -lavutil -lpthread
cc libstorage-stub.so storage/storage.c storage/engine.c -ldl -lpthread
cc libh264enc-stub.so h264enc/h264enc.c -lavcodec -lavutil
if [ -w /usr/local/lib ]; then
  install -m 755 bin/*-stub.so /usr/local/lib/
  ldconfig
fi
