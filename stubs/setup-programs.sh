#!/usr/bin/env bash
# Builds the stand-ins for the programs outside this one (stubs/programs, stubs/broadsign) and puts
# them where the program looks for them:
#   /opt/TELVEFEN/Unity/bin/UnityBootstrap.exe, UnityWatchdog2.exe    (Program.RootPath + "bin")
#   stubs/webapi/files/centrastage/<group>/centrastage.exe             (each locationGroupCode in
#                                                                        units.json, and Default)
#   stubs/webapi/files/splashtop/SplashtopStreamer.exe                 (the address in splashtop.json)
#   /opt/broadsign/suite/bsp/share/bsp/display_unit_external_id.txt     (the player's name, if absent)
#   <run folder>/C:\Program Files\BroadSign\bsp\bin\trigger.exe        (what File.Exists sees, a link)
#   <run folder>/C:/Program Files/BroadSign/bsp/bin/trigger.exe         (what Process.Start runs: Mono
#                                                                        turns its backslashes round)
# Usage: setup-programs.sh [run folder, default run/ at the top of the repository]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=${1:-$root/run}
src=$root/stubs/programs
out=$src/build
files=$root/stubs/webapi/files
bin=/opt/TELVEFEN/Unity/bin

mkdir -p "$out" "$bin"
cc -O2 -o "$out/idle" "$src/idle.c"
mcs -nologo -out:"$out/UnityBootstrap.exe" "$src/UnityBootstrap.cs"
mcs -nologo -out:"$out/SplashtopStreamer.exe" -resource:"$out/idle",SRServer "$src/SplashtopInstaller.cs"

cp "$out/UnityBootstrap.exe" "$bin/UnityBootstrap.exe"
# Not replaced while it runs (the file would be busy); it is the same program every time.
[ -e "$bin/UnityWatchdog2.exe" ] || cp "$out/idle" "$bin/UnityWatchdog2.exe"

for group in Default $(python3 -c 'import json,sys; print(" ".join(sorted({u.get("locationGroupCode") or "Default" for u in json.load(open(sys.argv[1])).values()})))' "$root/stubs/webapi/data/units.json"); do
    mkdir -p "$files/centrastage/$group"
    echo "partial class CentraStageInstaller { const string Site = \"$group\"; }" > "$out/Site.cs"
    mcs -nologo -out:"$files/centrastage/$group/centrastage.exe" "$src/CentraStageInstaller.cs" "$out/Site.cs"
done
mkdir -p "$files/splashtop"
cp "$out/SplashtopStreamer.exe" "$files/splashtop/SplashtopStreamer.exe"

name=/opt/broadsign/suite/bsp/share/bsp/display_unit_external_id.txt
mkdir -p "$(dirname "$name")"
[ -f "$name" ] || echo "SIGN-LDN-01" > "$name"

bash "$root/stubs/broadsign/place-trigger.sh" "$run"
