#!/usr/bin/env bash
# Starts the game server stand-in on 127.0.0.1:$PORT (default 8080), then the program against it.
# The program reads the user's actions from standard input (see example/Commands.cs); extra
# arguments go to the server stand-in (e.g. --answer-time 8 --judge-time 8 --rounds 2), and
# EXAMPLE_ARGS to the program (e.g. EXAMPLE_ARGS="--facebook-user fb_1 --facebook-friends fb_2,fb_3").
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8080}
dotnet build Party.slnx -v q -nologo >&2
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" "$@" > server.log 2>&1 &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
dotnet example/bin/Debug/net10.0/Example.dll --server "http://127.0.0.1:$port" --prefs PlayerPrefs.json ${EXAMPLE_ARGS:-}
