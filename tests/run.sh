#!/usr/bin/env bash
# Builds everything and runs the tests under Mono inside Xvfb, with the proxy servers that the
# proxy tests talk to; ends with a "N passed, N failed" line.
set -u
cd "$(dirname "$0")/.."
dotnet build tests/miviNor.Tests.csproj -nologo -v q || exit 1
bash tests/proxies.sh start || exit 1
trap 'bash tests/proxies.sh stop' EXIT
out=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe \
	tests/bin/Debug/net48/miviNor.Tests.dll -noappdomain -parallel none "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$out" | tail -n 1 |
	awk -F'[:,] *' '{ print $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed, " $8 " skipped" }'
rm -f "$out"
exit "$rc"
