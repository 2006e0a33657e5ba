#!/usr/bin/env bash
# Builds everything and runs the tests under Mono, the windows under Xvfb; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v q || exit 1
bash stubs/native/build.sh && bash stubs/native/make_sample_keys.sh bin/keys >/dev/null || exit 1
export MONO_IOMAP=all
# the runner sits beside the assemblies, so that the code finds its files and libraries from Application.StartupPath
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/* bin/
# the tests start from a home of their own: Mono keeps the file dialog's last folder and the certificate stores there
export HOME=$PWD/bin/home && rm -rf "$HOME" && mkdir -p "$HOME"
(cd bin && timeout 2400 xvfb-run -a mono xunit.console.exe Security.Tests.dll -noappdomain -parallel none) 2>&1 | tee bin/test-output.log
summary=$(grep -E "Total: [0-9]+" bin/test-output.log | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ]
