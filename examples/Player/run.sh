#!/usr/bin/env bash
# Starts the stub server (the analytics collector on 127.0.0.1:5080, where src/Resources/AnalyticsConfig.json sends), then
# the Player, which reads commands from standard input. The server stops when the Player ends. The collected messages go
# to $ANALYTICS_OUT (default: player-analytics.jsonl in the temp folder), one JSON line each.
set -euo pipefail
cd "$(dirname "$0")/../.."
out="${ANALYTICS_OUT:-${TMPDIR:-/tmp}/player-analytics.jsonl}"
work="$(mktemp -d)"
build() { dotnet build "$@" -nologo > "$work/build.log" || { cat "$work/build.log"; exit 1; }; }
build stubs/Server/Server.csproj -o "$work/server"
build examples/Player/Player.csproj
dotnet "$work/server/Server.dll" 5080 --analytics-out "$out" &
pid=$!
trap 'kill $pid 2> /dev/null; rm -rf "$work"' EXIT
until (exec 3<> /dev/tcp/127.0.0.1/5080) 2> /dev/null; do kill -0 $pid; sleep 0.2; done
dotnet run --project examples/Player --no-build
