#!/usr/bin/env bash
# Builds the plug-in and runs its tests, with the Redis server and the backend stand-in they use started
# on 127.0.0.1 and stopped afterwards. Needs dotnet, mono, node and redis-server (see .ci/run).
set -euo pipefail
cd "$(dirname "$0")/.."

(cd stubs/backend && npm ci --no-audit --no-fund --silent)

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
redis-server --port 6379 --bind 127.0.0.1 --save '' --appendonly no > /dev/null &
pids+=($!)
# The accounts of src/Rallano.IDS.dll.config.
BACKEND_ADMIN=admin:admin BACKEND_USER=operator:operator PORT=8080 node stubs/backend/server.js &
pids+=($!)

for port in 6379 8080; do
  for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
  done
done

dotnet build
dotnet test --no-build
