#!/usr/bin/env bash
# Sourced by test.sh and start.sh: installs what a 32-bit run needs when it is missing (Mono,
# gcc -m32, the i386 C runtime), unpacks an i386 Mono runtime into .x86/, builds the stand-in
# library from stubs/ and the program, and exports MONO32, the command that runs a .NET program
# in a 32-bit process with the stand-ins mapped in.
set -euo pipefail
x86="$PWD/.x86"
packages="mono-devel gcc-multilib libc6:i386 libgcc-s1:i386 zlib1g:i386 libgssapi-krb5-2:i386"
if ! dpkg -s $packages >/dev/null 2>&1; then
    dpkg --add-architecture i386
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $packages
fi
if [ ! -x "$x86/usr/bin/mono-sgen" ]; then
    mkdir -p "$x86/debs"
    (cd "$x86/debs" && apt-get download mono-runtime-sgen:i386 mono-runtime-common:i386)
    for deb in "$x86"/debs/*.deb; do dpkg -x "$deb" "$x86"; done
fi
sed 's#\$mono_libdir/##g' "$x86/etc/mono/config" > "$x86/config"
mkdir -p "$x86/lib"
if ls stubs/*.c >/dev/null 2>&1; then
    gcc -m32 -shared -fPIC -O1 -Wall -o "$x86/lib/libwinstub.so" stubs/*.c -lm
fi
cat > "$x86/mono32" <<MONO
#!/bin/sh
LD_LIBRARY_PATH="$x86/lib:$x86/usr/lib" exec "$x86/usr/bin/mono-sgen" --config "$x86/config" "\$@"
MONO
chmod +x "$x86/mono32"
export MONO32="$x86/mono32"
dotnet build Program.csproj -c Release -nologo -v q
