#!/usr/bin/env bash
# Builds the native stand-ins (C: gcc, OpenSSL's libcrypto from libssl-dev, libxml2 from libxml2-dev) into the shared
# output folder bin/, where Mono finds [DllImport("X.dll")] as libX.so.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="${1:-$(cd "$here/../.." && pwd)/bin}"
mkdir -p "$out"
cc="gcc -shared -fPIC -O2 -Wall -Wextra -Wno-format-truncation -fvisibility=hidden"
# the device half (ZySESeal.c) and the seal codec (zyseseal_seal.c, on libxml2) make one library
$cc -o "$out/libZySESeal.so" "$here/ZySESeal.c" "$here/keystore.c" "$here/zyseseal_seal.c" \
    -I/usr/include/libxml2 -lxml2 -lcrypto -lpthread
$cc -o "$out/libUSK218_GM.so" "$here/USK218_GM.c" "$here/keystore.c" -ldl
$cc -o "$out/libLibLicenseU.so" "$here/LibLicenseU.c"
$cc -o "$out/libElectronicSeal.so" "$here/ElectronicSeal.c" "$here/keystore.c" -lcrypto
echo "native stand-ins built in $out"
