#!/usr/bin/env bash
# Prepares FOLDER for the program to run from (stubs/start.sh and the tests' fixture call it).
# MONO_IOMAP=all maps C:\TELVEFEN\Unity\... to FOLDER/C:/TELVEFEN/Unity/... when a file is opened,
# but File.Exists/Directory.Exists look for the name as written, backslashes and all. So besides
# the folders, each path that the program tests that way gets a link at its literal name:
# conf\settings.json, conf\config.json, the unit_uptime folder and its two files. So that the links
# lead somewhere, missing files are made as a first run finds them: empty uptime files and an
# empty config.json object ({}).
# Usage: prepare-run.sh FOLDER
set -euo pipefail
mkdir -p "$1"
cd "$1"
unity=C:/TELVEFEN/Unity
mkdir -p "$unity"/{conf,Logs,unit_uptime}
touch "$unity"/unit_uptime/{uptimeCache.txt,timestampLog.txt}
[ -e "$unity/conf/config.json" ] || echo '{}' > "$unity/conf/config.json"
for path in conf/settings.json conf/config.json unit_uptime unit_uptime/uptimeCache.txt unit_uptime/timestampLog.txt; do
    flat=${unity//\//\\}\\${path//\//\\}
    # A folder or file that an earlier run made at the literal name gives way to the link.
    [ -L "$flat" ] || rm -rf "$flat"
    ln -sfn "$unity/$path" "$flat"
done
