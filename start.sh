#!/usr/bin/env bash
# Builds and starts the program in a 32-bit Mono. Keys typed on standard input reach its window;
# Escape, or the end of the input, closes it.
cd "$(dirname "$0")" && . ./x86.sh >&2
exec "$MONO32" bin/Release/net48/Program.exe
