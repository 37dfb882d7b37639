#!/usr/bin/env bash
# Builds the program and its stand-ins' pieces, then starts it as the README says: from the folder run/
# (its C:\TELVEFEN\... files are kept there, laid out by stubs/prepare-run.sh), with the stand-ins'
# settings.json, the `shutdown` stand-in first on PATH and the serial shim preloaded, on an Xvfb
# display when there is none.
# Arguments go to the program (nowd skips the watchdog).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/setup.sh"
bash "$root/stubs/prepare-run.sh" "$root/run"
cd "$root/run"
settings=C:/TELVEFEN/Unity/conf/settings.json
cp "$root/stubs/settings.json" "$settings"
export MONO_IOMAP=all PATH="$root/stubs/path:$PATH" LD_PRELOAD="$root/stubs/ptyshim/ptyshim.so"
if [ -z "${DISPLAY:-}" ]; then
    # An X server of its own that outlives the program, so that `restart` can start it again.
    n=90
    while [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
    Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    export DISPLAY=:$n
    sleep 1
fi
exec mono "$root/src/bin/Debug/net48/Unity.exe" "$@"
