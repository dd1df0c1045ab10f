#!/usr/bin/env bash
# Builds Jalranix.dll, the stand-ins and the tests, and runs the tests under Mono (xvfb gives
# Windows Forms a display). Installs Debian's mono-complete and xvfb where they are missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth >/dev/null
fi
make -s -C stubs/user32
export LD_LIBRARY_PATH="$PWD/stubs/user32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet build tests/Jalranix.Tests/Jalranix.Tests.csproj -nologo -v q -clp:NoSummary
runner="$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe"
log=$(mktemp)
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/Jalranix.Tests/bin/Debug/net48/Jalranix.Tests.dll -noshadow -parallel none "$@" | tee "$log"
rc=${PIPESTATUS[0]}
set -e
total=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" | tail -1)
rm -f "$log"
[ -n "$total" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r t e f s <<<"$total"
echo "$((t - f - s)) passed, $((f + e)) failed, $s skipped"
exit "$rc"
