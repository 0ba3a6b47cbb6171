#!/usr/bin/env bash
# The README's test command: builds everything, starts the stub service on a free loopback port
# with its clock an hour ahead, runs the xunit tests under Mono against it with fresh settings,
# stops the service and ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build examples/CynoNo.Example.csproj -nologo -v q
dotnet build tests/CynoNo.Tests.csproj -nologo -v q

# A temp folder of its own, so the tests start from the shipped app.config and an empty log.
export TMPDIR="$(mktemp -d)"
python3 stubs/notebook_service.py 0 --clock-offset 3600 > "$TMPDIR/service.out" &
service=$!
trap 'kill $service' EXIT
for _ in $(seq 50); do grep -q listening "$TMPDIR/service.out" && break; sleep 0.1; done
export NOTEBOOK_SERVER="$(sed -n 's/^listening on //p' "$TMPDIR/service.out")"

packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
status=0
MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/CynoNo.Tests.dll -parallel none -noappdomain -noshadow > "$TMPDIR/xunit.out" 2>&1 || status=$?
cat "$TMPDIR/xunit.out"

summary="$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$TMPDIR/xunit.out" | tail -1)"
read -r total errors failed skipped <<< "$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((${total:-0} - ${failed:-0} - ${skipped:-0})) passed, $((${failed:-0} + ${errors:-0})) failed"
[ "$status" -eq 0 ] && [ "${total:-0}" -gt 0 ]
