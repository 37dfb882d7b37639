#!/usr/bin/env bash
# The README's test command: builds what the tests need and runs them under Xvfb.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/setup.sh"
export MONO_IOMAP=all LD_PRELOAD="$root/stubs/ptyshim/ptyshim.so"
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test "$root/tests/Unity.Tests/Unity.Tests.csproj" -nologo "$@"
