#!/usr/bin/env bash
# Installs on a new Debian machine what the build, the tests and the start need.
set -euo pipefail
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v mariadbd >/dev/null || [ -x /usr/sbin/mariadbd ] || need+=(mariadb-server)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
[ -e /usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf ] || need+=(fonts-dejavu-core)
[ -e /usr/lib/libgdiplus.so ] || [ -e /usr/lib/libgdiplus.so.0 ] || ls /usr/lib/*/libgdiplus.so* >/dev/null 2>&1 || need+=(libgdiplus)
if [ ${#need[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q --no-install-recommends "${need[@]}" mono-complete ca-certificates-mono
fi
command -v dotnet >/dev/null || { echo "dotnet SDK is required" >&2; exit 1; }
