#!/usr/bin/env bash
# Places the trigger.exe stand-in (trigger.py) where Command_BroadsignTrigger finds it when the
# program runs from FOLDER: Mono's File.Exists looks for the path as written, backslashes and all,
# (FOLDER/C:\Program Files\BroadSign\bsp\bin\trigger.exe) while Process.Start turns the
# backslashes round (FOLDER/C:/Program Files/BroadSign/bsp/bin/trigger.exe). With --remove it
# takes both away.
# Usage: place-trigger.sh FOLDER [--remove]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=$1/C:/Program\ Files/BroadSign/bsp/bin
flat=$1/'C:\Program Files\BroadSign\bsp\bin\trigger.exe'
if [ "${2:-}" = "--remove" ]; then
    rm -rf "$1/C:/Program Files" "$flat"
    exit 0
fi
mkdir -p "$dir"
cp "$here/trigger.py" "$dir/trigger.exe"
chmod +x "$dir/trigger.exe"
ln -sfn "C:/Program Files/BroadSign/bsp/bin/trigger.exe" "$flat"
