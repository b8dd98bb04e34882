#!/bin/bash
# Builds the native stand-ins with gcc for this machine into the folder given, under the names
# Mono's DllImport probing finds on Linux ("X" and "X.dll" both load libX.so beside the assembly):
#   P2CNative, P2CNative.dll -> libP2CNative.so (needs libmd-dev)     ZLibNative.dll   -> libZLibNative.so (needs zlib1g-dev)
#   ConverterLib.dll         -> libConverterLib.so  wxHTML           -> libwxHTML.so (needs libx11-dev)
# and the kernel32 shim (libkernel32shim.so, mapped by the assemblies' .dll.config), and libfbembed.so, the name
# under which FirebirdClient's embedded mode (ServerType=1) loads Debian's Firebird 3 client.
set -euo pipefail
out="${1:?usage: build-native.sh OUTPUT_FOLDER}"
src="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$out"
cc="gcc -std=gnu11 -O2 -Wall -fPIC -shared -fvisibility=hidden"
$cc -o "$out/libP2CNative.so" "$src"/P2CNative/*.c -pthread -lmd
$cc -o "$out/libZLibNative.so" "$src/ZLibNative/zlibnative.c" -lz
$cc -o "$out/libConverterLib.so" "$src/ConverterLib/converterlib.c"
$cc -o "$out/libwxHTML.so" "$src/wxHTML/wxhtml.c" -lX11 -pthread
gcc -std=gnu11 -O2 -Wall -fPIC -shared -o "$out/libkernel32shim.so" "$src/Win32/kernel32.c"
ln -sf "/usr/lib/$(gcc -dumpmachine)/libfbclient.so.2" "$out/libfbembed.so"
