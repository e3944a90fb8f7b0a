#!/usr/bin/env bash
# Starts the backend stand-in on 127.0.0.1:5080 and the app; the server stops when the app quits.
# Arguments go to the app (e.g. --link "http://127.0.0.1:5080/ping?pingcode=100001").
set -e
cd "$(dirname "$0")/.."
dotnet build WOK.slnx -v q -nologo > /dev/null
dotnet run --project stubs/Server --no-build -- --urls http://127.0.0.1:5080 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.3; done
dotnet run --project example --no-build -- "$@"
