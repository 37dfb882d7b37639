#!/usr/bin/env bash
# Builds the program, the serial shim and the outside programs' stand-ins.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src/Unity.csproj" -nologo -v q
gcc -shared -fPIC -o "$root/stubs/ptyshim/ptyshim.so" "$root/stubs/ptyshim/ptyshim.c" -ldl
bash "$root/stubs/setup-programs.sh"
