#!/usr/bin/env bash
# Starts the API replacement on 127.0.0.1:8086, then the app (example/) pointed at it.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/MobileApi -v q -nologo -clp:ErrorsOnly
dotnet build example -v q -nologo -clp:ErrorsOnly
dotnet stubs/MobileApi/bin/Debug/net10.0/MobileApi.dll &
api=$!
trap 'kill $api' EXIT
until (echo > /dev/tcp/127.0.0.1/8086) 2>/dev/null; do sleep 0.5; done
MIVARA_API_URL=http://127.0.0.1:8086/ dotnet example/bin/Debug/net10.0/example.dll
