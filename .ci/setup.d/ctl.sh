#!/usr/bin/env bash
# MKV export (ExportPanel ЗаписьMKV) runs mkvmerge from the "mkv" folder beside the client's program;
# here that is Debian's mkvmerge (package mkvtoolnix, .ci/apt.d/ctl), linked in under the name the code uses.
# Idempotent.
set -euo pipefail
cd "$(dirname "$0")/../.."
if command -v mkvmerge >/dev/null 2>&1; then
  mkdir -p bin/mkv
  ln -sf "$(command -v mkvmerge)" bin/mkv/mkvmerge.exe
fi
