#!/usr/bin/env bash
# Starts asyncReprocessor under Mono against the ppdf replacement (stubs/PpdfServer) on 127.0.0.1:18080,
# the url that config/env.properties names. Usage: run.sh FOLDER_IDS VERSION_IDS_OR_FILE [PASSWORD]
set -eu
root=$(cd "$(dirname "$0")/../.." && pwd)
out=$root/out
dotnet build "$root/stubs/PpdfServer/PpdfServer.csproj" -o "$out/ppdf" -v q -nologo
dotnet build "$root/src/asyncReprocessor/asyncReprocessor.csproj" -o "$out/asyncReprocessor" -v q -nologo

mono "$out/ppdf/PpdfServer.exe" 18080 admin@brisalia.local:secret > "$out/ppdf.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/18080) 2>/dev/null; do sleep 0.2; done

config=$out/asyncReprocessor/asyncReprocessor.exe.config
set_key() { sed -i "s|key=\"$1\" value=\"[^\"]*\"|key=\"$1\" value=\"$2\"|" "$config"; }
set_key app.path "$out/asyncReprocessor"
set_key folder.ids "$1"
set_key version.ids "$2"
set_key password "${3:-secret}"
cd "$out/asyncReprocessor" && mono asyncReprocessor.exe
