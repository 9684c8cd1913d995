#!/usr/bin/env bash
# Starts the launcher against the stand-ins: builds the solution, builds the stand-in game into
# the package the stand-in server serves, runs that server on 127.0.0.1:5080, then the launcher
# under Mono (in Xvfb when there is no display). Arguments go to the launcher, e.g. "fixing".
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cd "$root"

dotnet build GamesGraphicsMedia.sln
dotnet build stubs/Game/Game.csproj -o stubs/GameServer/data/res/1.0.0

mono stubs/GameServer/bin/Debug/net48/GameServer.exe 5080 stubs/GameServer/data &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
sleep 1

export MONO_IOMAP=all
launcher=GameLauncher/bin/Debug/net48/GameLauncher.exe
if [ -z "${DISPLAY:-}" ]; then
    xvfb-run -a -s "-screen 0 1400x1000x24" mono "$launcher" "$@"
else
    mono "$launcher" "$@"
fi
