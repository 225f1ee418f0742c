#!/usr/bin/env bash
# Starts the inspections server stand-in on this machine, then the app as the phone does, and prints the
# page on screen.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build inicio/Inicio.csproj -v q -nologo
dotnet build stubs/InspeccionesApi/InspeccionesApi.csproj -v q -nologo
PORT="${VALNOTRO_API_PORT:-5080}"
dotnet run --no-build --project stubs/InspeccionesApi -- --urls "http://127.0.0.1:$PORT" &
API=$!
trap 'kill $API 2>/dev/null' EXIT
for _ in $(seq 1 100); do (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break; sleep 0.2; done
VALNOTRO_API_URL="http://127.0.0.1:$PORT/" dotnet run --no-build --project inicio/Inicio.csproj
