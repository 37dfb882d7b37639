#!/usr/bin/env bash
# Builds the program and its stand-ins' pieces, then starts it as the README says: from the folder run/
# (its C:\TELVEFEN\... files are kept there), with the stand-ins' settings.json, the `shutdown`
# stand-in first on PATH and the serial shim preloaded, under Xvfb when there is no display.
# Arguments go to the program (nowd skips the watchdog).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/setup.sh"
mkdir -p "$root/run"/C:/TELVEFEN/Unity/{conf,Logs,unit_uptime}
cd "$root/run"
settings=C:/TELVEFEN/Unity/conf/settings.json
[ -f "$settings" ] || cp "$root/stubs/settings.json" "$settings"
export MONO_IOMAP=all PATH="$root/stubs/path:$PATH" LD_PRELOAD="$root/stubs/ptyshim/ptyshim.so"
if [ -n "${DISPLAY:-}" ]; then
    exec mono "$root/src/bin/Debug/net48/Unity.exe" "$@"
fi
exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$root/src/bin/Debug/net48/Unity.exe" "$@"
