#!/usr/bin/env bash
# Stand-in for the ccTalk coin and bill acceptors' serial line.
# Builds the modem-line shim ptyshim.so with gcc when needed, then makes a pseudo-terminal,
# linked at /dev/ttyUSB0, joined to the bus simulator, which follows INSERTIONS for inserted
# coins and bills. Start MeldeNia with LD_PRELOAD=<this folder>/ptyshim.so.
# Usage: start.sh INSERTIONS
set -e
here=$(cd "$(dirname "$0")" && pwd)
[ "$here/ptyshim.so" -nt "$here/ptyshim.c" ] || gcc -shared -fPIC -o "$here/ptyshim.so" "$here/ptyshim.c" -ldl
exec socat pty,raw,echo=0,link=/dev/ttyUSB0 EXEC:"mono $here/ccTalkSim.exe $(realpath -m "$1")"
