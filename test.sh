#!/usr/bin/env bash
# Installs what the build and the tests need and is missing (Mono for the net48 tests, openssl for
# the test certificates), builds, and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
need=""
command -v mono >/dev/null || need="mono-complete ca-certificates-mono"
command -v openssl >/dev/null || need="$need openssl"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need
fi
export MONO_IOMAP=all
dotnet build SAPro.sln
log=$(mktemp)
trap 'rm -f "$log"' EXIT
dotnet test tests/SAPro.Tests/SAPro.Tests.csproj --no-build | tee "$log"
# The summary in the plain form CI reads: "N passed, N failed".
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$log" | tail -1
