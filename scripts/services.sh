#!/usr/bin/env bash
# Starts (or stops) on 127.0.0.1 only what the tests and the start need: the private MariaDB with the
# schemas loaded, the SQL Server stand-in (stubs/sqlserver), the stamping stand-in (stubs/pac) and the
# SMTP sink (stubs/smtp). Build the solution first. Usage: scripts/services.sh start|stop
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/.run"
mkdir -p "$run/mail" "$run/pac"

exe() { # newest build of a stand-in: the solution's bin/ or $ARTIFACTS
  ls -t "$root"/stubs/*/bin/*/"$1.exe" ${ARTIFACTS:+"$ARTIFACTS"/bin/*/*/"$1.exe"} 2>/dev/null | head -1 || true
}
wait_port() { for _ in $(seq 1 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }
launch() { # name port args...
  local name=$1 port=$2; shift 2
  if [ -f "$run/$name.pid" ] && kill -0 "$(cat "$run/$name.pid")" 2>/dev/null; then return 0; fi
  local path; path=$(exe "$name"); [ -n "$path" ] || { echo "$name.exe not built" >&2; return 1; }
  nohup mono "$path" "$port" "$@" >"$run/$name.log" 2>&1 &
  echo $! >"$run/$name.pid"
  wait_port "$port"
}

case "${1:-}" in
  start)
    "$root/scripts/mariadb.sh" start
    "$root/scripts/mariadb.sh" load
    launch SqlServerStandIn 14330
    launch PacStandIn 18080 "$run/pac"
    launch SmtpSink 2525 "$run/mail"
    ;;
  stop)
    for name in SmtpSink PacStandIn SqlServerStandIn; do
      [ -f "$run/$name.pid" ] && { kill "$(cat "$run/$name.pid")" 2>/dev/null || true; rm -f "$run/$name.pid"; }
    done
    "$root/scripts/mariadb.sh" stop
    ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
