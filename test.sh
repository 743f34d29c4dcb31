#!/bin/bash
# Builds the library, the example and the tests, then runs the tests under Mono (Xvfb gives them a display).
set -e
cd "$(dirname "$0")"
dotnet build example/example.csproj -nologo -v q
dotnet build tests/tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
rc=0
export XDG_DATA_HOME="$(mktemp -d)"   # a fresh profile: the trial starts anew
MONO_IOMAP=all xvfb-run -a mono "$runner" tests.dll -noshadow -parallel none -xml results.xml || rc=$?
passed=$(grep -o ' passed="[0-9]*"' results.xml | head -1 | grep -o '[0-9]*')
failed=$(grep -o ' failed="[0-9]*"' results.xml | head -1 | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $rc
