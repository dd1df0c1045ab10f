#!/usr/bin/env bash
# Starts the add-ins in the stand-in host: builds Jalranix.dll and the host, then runs
#   Revit.exe bin/Debug/net48/Jalranix.addin <model> [command...]
# under Mono (xvfb gives the dialogs a display when there is none). Installs mono-complete and xvfb where missing.
#   ./start.sh [model.xml] [command[:id,id...][@x,y,z]...]...   (model defaults to the sample model; README)
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth >/dev/null
fi
make -s -C stubs/user32
export LD_LIBRARY_PATH="$PWD/stubs/user32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet build Jalranix.csproj -nologo -v q -clp:NoSummary >/dev/null
dotnet build stubs/Revit/Revit.csproj -nologo -v q -clp:NoSummary >/dev/null
model="${1:-stubs/Revit/models/sample.xml}"
shift || true
# With a display the dialogs a command opens can be answered; without one xvfb gives them one.
if [ -n "${DISPLAY:-}" ]; then run=(); else run=(xvfb-run -a); fi
MONO_IOMAP=all exec "${run[@]}" mono stubs/Revit/bin/Debug/net48/Revit.exe bin/Debug/net48/Jalranix.addin "$model" "$@"
