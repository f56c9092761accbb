#!/usr/bin/env bash
# Builds what is not built yet, then starts BridaDor under Mono with the stand-ins in stubs/.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
exe=$here/src/BridaDor/bin/Debug/net48/BridaDor.exe

[ -f "$exe" ] || dotnet build "$here/src/BridaDor" >&2
[ -f "$here/stubs/Brirera/bin/Debug/net48/Brirera.exe" ] || dotnet build "$here/stubs/Brirera" >&2
[ -f "$here/stubs/shell32/libshell32.so" ] ||
	gcc -shared -fPIC -o "$here/stubs/shell32/libshell32.so" "$here/stubs/shell32/shell32.c"

# With arguments, start the installed copy as its macro shortcuts do: the built copy starts the
# installed one without them.
installed="$HOME/WaveMetrics/Brirera Pro 6 Switch Files/BridaDor.exe"
[ $# -eq 0 ] || [ ! -f "$installed" ] || exe=$installed

export MONO_IOMAP=all
export LD_LIBRARY_PATH=$here/stubs/shell32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
exec mono "$exe" "$@"
