#!/usr/bin/env bash
# Starts TranslateMobile here: the Polly speech stand-in in the background, then the host with this
# script's arguments ("texte" [langue source] [langue destination]), then stops the stand-in.
# Needs espeak-ng and lame: apt-get update && apt-get install -y espeak-ng lame
set -euo pipefail
cd "$(dirname "$0")/.."
export POLLY_STUB_PORT="${POLLY_STUB_PORT:-8701}"
for project in stubs/PollySpeechServer/PollySpeechServer.csproj 004_TranslateMobile/host/TranslateMobile.Host.csproj; do
    build=$(dotnet build -nologo -v q "$project" 2>&1) || { echo "$build" >&2; exit 1; }
done
dotnet stubs/PollySpeechServer/bin/Debug/net10.0/PollySpeechServer.dll >/dev/null &
server=$!
trap 'kill $server' EXIT
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$POLLY_STUB_PORT") 2>/dev/null && break
    sleep 0.1
done
AWS_ENDPOINT_URL_POLLY="http://127.0.0.1:$POLLY_STUB_PORT" dotnet 004_TranslateMobile/host/bin/Debug/net10.0/TranslateMobile.Host.dll "$@"
