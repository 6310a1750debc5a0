#!/usr/bin/env bash
# Builds the game, starts the server stand-in on 127.0.0.1:5080, waits for it, then runs the host
# (the game), reading commands from standard input. The server stops when the host does.
set -e
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:5080 "$@" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.3; done
dotnet host/bin/Debug/net10.0/Host.dll http://127.0.0.1:5080/quiz/
