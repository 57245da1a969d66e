#!/usr/bin/env bash
# Builds everything and runs all tests under Mono; ends with a line "N passed, N failed".
set -u
cd "$(dirname "$0")"
bash stubs/printer/setup.sh
gcc -shared -fPIC -fvisibility=hidden -O2 -Wall -o stubs/ftd2xx/libFTD2XX.so stubs/ftd2xx/ftd2xx.c -lpthread -lm \
  || { echo "0 passed, 1 failed"; exit 1; }
dotnet build Valdevia.sln -c Debug -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
# Mono finds the stand-in for "FTD2XX.dll" on LD_LIBRARY_PATH; its memory never goes under $HOME here.
export LD_LIBRARY_PATH="$PWD/stubs/ftd2xx${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export FTD2XX_STANDIN_DIR="$(mktemp -d)"
testhome="$(mktemp -d)"
trap 'rm -rf "$FTD2XX_STANDIN_DIR" "$testhome"' EXIT
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
# The tests run in a home of their own: Mono keeps the file dialogs' last folder and the program
# keeps its settings under HOME, and a last folder that is gone opens the Save dialog behind an error box.
export HOME="$testhome"
tests=tests/Valdevia.Tests/bin/Debug/net48/Valdevia.Tests.dll
# The runner runs from the test output, so Application.StartupPath is that folder (7days.ttf...).
cp -u "$(dirname "$runner")"/* "$(dirname "$tests")"/ && runner="$(dirname "$tests")/xunit.console.exe"
run() { timeout 1500 mono "$runner" "$tests" -parallel none -noshadow "$@"; }
if [ -z "${DISPLAY:-}" ]; then
  out=$(xvfb-run -a -s "-screen 0 1280x1024x24" bash -c "$(declare -f run); runner='$runner' tests='$tests'; run" 2>&1)
else
  out=$(run 2>&1)
fi
rc=$?
echo "$out"
total=$(echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' | tail -1)
set -- ${total:-0 1 0}
failed=$(( $2 + $3 ))
passed=$(( $1 - $3 ))
echo "$passed passed, $failed failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ] && [ "$1" -gt 0 ]
