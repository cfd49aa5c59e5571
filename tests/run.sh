#!/usr/bin/env bash
# Builds the solution, then runs the tests with Mono under Xvfb (depth 24, for the GLX visual).
set -eu
cd "$(dirname "$0")/.."
dotnet build CalHydra.slnx -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
log=$(mktemp)
status=0
xvfb-run -a -s "-screen 0 1024x768x24" mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/LorviRen.Tests/bin/Debug/net48/LorviRen.Tests.dll 2>&1 | tee "$log" || status=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$log" | tail -n 1)
if [ -z "$summary" ]; then echo "no test summary"; exit 1; fi
set -- $(echo "$summary" | tr -dc '0-9 ')
echo "$(($1 - $2 - $3 - $4)) passed, $(($2 + $3)) failed, $4 skipped"
exit $status
