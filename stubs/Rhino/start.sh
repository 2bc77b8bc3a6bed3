#!/usr/bin/env bash
# Starts the host stand-in with the plug-in: bash stubs/Rhino/start.sh [script file]
# Builds the solution first when stubs/Rhino has not been built yet.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/../.." && pwd)"

find_exe() {
  { find -L "$ROOT/stubs/Rhino/bin" -path '*/net48/Rhino.exe' 2>/dev/null || true; } | sort | head -n 1
}

EXE="$(find_exe)"
if [ -z "$EXE" ]; then
  (cd "$ROOT" && dotnet build IxlaRia.sln) >&2
  EXE="$(find_exe)"
fi
if [ -z "$EXE" ]; then
  echo "start.sh: Rhino.exe was not built (see the build output above)" >&2
  exit 1
fi

MONO_IOMAP=all exec mono "$EXE" "$@"
