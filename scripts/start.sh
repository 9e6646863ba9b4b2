#!/usr/bin/env bash
# Start command: builds ZenviRo.host and the stand-ins, starts MariaDB with the schemas and demo data loaded and the
# SQL Server, stamping and SMTP stand-ins (scripts/services.sh; stop them with `scripts/services.sh stop`), then runs
# the host with the arguments given:
#   scripts/start.sh [Clase.]Funcion clave [clave2|tipo]   e.g. scripts/start.sh Graba_Factura_Digital.GetGraba_Factura_Digital 1
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
host="$root/ZenviRo.functions/host"
cd "$root"
# paths the code joins with backslashes stay as they are
export MONO_IOMAP=all
for p in ZenviRo.functions/host/ZenviRo.host.csproj stubs/sqlserver/SqlServerStandIn.csproj stubs/pac/PacStandIn.csproj stubs/smtp/SmtpSink.csproj; do
  out=$(dotnet build "$p" -nologo -v q 2>&1) || { echo "$out" >&2; exit 1; }
done
scripts/services.sh start
exec mono "$host/bin/Debug/ZenviRo.host.exe" "$@"
