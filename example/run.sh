#!/usr/bin/env bash
# Starts the Firebase stand-in on 127.0.0.1 and the game host beside it, pointed there; input lines go to the host.
set -e
cd "$(dirname "$0")/.."
port=${PORT:-8380}
dotnet build -v q --nologo stubs/FirebaseServer >&2
dotnet build -v q --nologo example >&2
dotnet stubs/FirebaseServer/bin/Debug/net10.0/FirebaseServer.dll "$port" >&2 &
trap 'kill $!' EXIT
sleep 1
GODOT_HTTP_ORIGIN="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/SpaceRider.Example.dll
