#!/usr/bin/env bash
# Starts the library in its Node host on this machine: builds it with the SQL Server stand-in into
# build/, installs the npm packages, starts the local servers from stubs/ where they are not running,
# then calls one function.  Usage: ./start.sh SERVICE FUNCTION [JSON]
set -euo pipefail
cd "$(dirname "$0")"
[ -d node_modules/edge-js ] || npm install --no-audit --no-fund >&2
dotnet build src/QuabeVan.csproj -o build -v q -nologo >&2
dotnet build stubs/SqlServer/SqlServer.csproj -o build -v q -nologo >&2
stubs/servers/start.sh
exec node host.js "$@"
