#!/usr/bin/env bash
# Starts the game server stand-in, then the game's host; stops the server when the host ends.
set -euo pipefail
cd "$(dirname "$0")"
export GAME_SERVER="${GAME_SERVER:-http://127.0.0.1:5080}"
dotnet build host/Host.csproj -v q -nologo >/dev/null
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >data-server.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet host/bin/Debug/net10.0/Host.dll
