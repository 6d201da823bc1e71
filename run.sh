#!/usr/bin/env bash
# Starts the server stand-in, then the Player with the given view; stops the server when the Player ends.
#   ./run.sh <view> [Player options]      (server ports: HTTPS 21854, HTTP 21855; override with HTTPS_PORT/HTTP_PORT)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build VELDERA.sln -v q -nologo >/dev/null
HTTPS_PORT=${HTTPS_PORT:-21854}
HTTP_PORT=${HTTP_PORT:-21855}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --https-port "$HTTPS_PORT" --http-port "$HTTP_PORT" > "${SERVER_LOG:-/tmp/veldera-server.log}" 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$HTTP_PORT") 2>/dev/null && break; sleep 0.2; done
dotnet Player/bin/Debug/net10.0/Player.dll "$@"
