#!/usr/bin/env bash
# Builds the stand-ins, the program and its tests, and runs the tests under a 32-bit Mono.
cd "$(dirname "$0")" && . ./x86.sh
dotnet build tests/Program.Tests.csproj -c Release -nologo -v q
runner=$(find "$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: //')/xunit.runner.console/2.9.3" -name xunit.console.x86.exe -path '*/net48/*')
set +e
"$MONO32" "$runner" tests/bin/Release/net48/Program.Tests.dll -noshadow -parallel none | tee .x86/test.log
code=${PIPESTATUS[0]}
set -e
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' .x86/test.log | tail -1)
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
exit $code
