#!/usr/bin/env bash
# Starts the game headless with its server: the stand-in game server (stubs/GameServer) on a free
# loopback port with its own data folder, then the player (player/) pointed at it; the server is
# stopped when the player ends. Data lives in $GAME_DATA (default ./run-data): game/ and server/.
# Extra arguments go to the player (e.g. --seconds 30).
set -euo pipefail
cd "$(dirname "$0")"
root="$PWD"
data="${GAME_DATA:-$root/run-data}"
mkdir -p "$data/game" "$data/server"

echo "building the game server and the player..."
for project in stubs/GameServer/GameServer.csproj player/player.csproj; do
	dotnet build "$project" -nologo -v q >"$data/build.log" 2>&1 || { cat "$data/build.log"; exit 1; }
done

log="$data/server.log"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port 0 --data "$data/server" >"$log" 2>&1 &
server_pid=$!
trap 'kill "$server_pid" 2>/dev/null || true' EXIT

url=""
for _ in $(seq 1 300); do
	url="$(grep -m1 -o 'http://127\.0\.0\.1:[0-9]*/' "$log" || true)"
	[ -n "$url" ] && break
	kill -0 "$server_pid" 2>/dev/null || { cat "$log"; exit 1; }
	sleep 0.1
done
[ -n "$url" ] || { echo "the game server did not start" >&2; exit 1; }
echo "game server at $url (data $data/server)"

dotnet player/bin/Debug/net10.0/player.dll --server "$url" --data "$data/game" "$@"
