#!/usr/bin/env bash
# Builds the program and its tests, runs the tests under Xvfb and prints "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build tests/WiseDetector.Tests -nologo -v q || exit 1
cd tests/WiseDetector.Tests/bin/Debug/net48 || exit 1
if [ -z "$DISPLAY" ]; then run=(xvfb-run -a -s "-screen 0 1600x1000x24"); else run=(); fi
out=$(mktemp)
MONO_IOMAP=all "${run[@]}" mono xunit.console.exe WiseDetector.Tests.dll -noshadow "$@" 2>&1 | tee "$out"
rc=$?
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' "$out" | tail -1)
rm -f "$out"
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r total errors failed <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - failed)) passed, $((failed + errors)) failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ] && [ "$errors" = 0 ]
