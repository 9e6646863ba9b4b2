#!/usr/bin/env bash
# Private MariaDB behind the SQL Server stand-in: 127.0.0.1:33306, data in .run/mariadb.
#   mariadb.sh start  - start it (returns at once when it already answers)
#   mariadb.sh stop   - shut it down
#   mariadb.sh load   - (re)create BrameLix, Efac_login, NEWSOFTV from db/*.sql and stubs/softv/*.sql
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.run"; DATA="$RUN/mariadb"; SOCK="$RUN/mariadb.sock"; PORT=33306
client() { mariadb --no-defaults --protocol=socket -S "$SOCK" -uroot "$@"; }
up() { mariadb-admin --no-defaults --protocol=socket -S "$SOCK" -uroot ping >/dev/null 2>&1; }

case "${1:-}" in
start)
  up && exit 0
  mkdir -p "$DATA"
  if [ ! -d "$DATA/mysql" ]; then
    mariadb-install-db --no-defaults --user=root --datadir="$DATA" --auth-root-authentication-method=socket \
      --skip-test-db >"$RUN/mariadb-install.log" 2>&1
  fi
  # sql_mode: not strict ('' into int columns gives 0, as SQL Server converts it), backslashes are plain
  # characters in literals, double quotes quote identifiers (T-SQL QUOTED_IDENTIFIER ON).
  mariadbd --no-defaults --user=root --datadir="$DATA" --socket="$SOCK" --port=$PORT --bind-address=127.0.0.1 \
    --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.err" --skip-name-resolve --skip-log-bin \
    --lower-case-table-names=1 --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    --sql-mode=NO_BACKSLASH_ESCAPES,ANSI_QUOTES,NO_ENGINE_SUBSTITUTION \
    --max-allowed-packet=256M --innodb-buffer-pool-size=64M --innodb-log-file-size=32M \
    --explicit-defaults-for-timestamp=1 >/dev/null 2>&1 &
  for _ in $(seq 1 120); do up && break; sleep 0.5; done
  up || { echo "MariaDB did not start, see $RUN/mariadb.err" >&2; exit 1; }
  client -e "CREATE USER IF NOT EXISTS 'sa'@'127.0.0.1' IDENTIFIED BY 'sa';
             GRANT ALL PRIVILEGES ON *.* TO 'sa'@'127.0.0.1' WITH GRANT OPTION;
             CREATE USER IF NOT EXISTS 'root'@'127.0.0.1' IDENTIFIED BY 'sa';
             GRANT ALL PRIVILEGES ON *.* TO 'root'@'127.0.0.1' WITH GRANT OPTION; FLUSH PRIVILEGES;"
  ;;
stop)
  up || exit 0
  mariadb-admin --no-defaults --protocol=socket -S "$SOCK" -uroot shutdown
  ;;
load)
  up || { echo "MariaDB is not running (mariadb.sh start)" >&2; exit 1; }
  client -e "DROP DATABASE IF EXISTS BrameLix; DROP DATABASE IF EXISTS Efac_login; DROP DATABASE IF EXISTS NEWSOFTV;
             CREATE DATABASE BrameLix; CREATE DATABASE Efac_login; CREATE DATABASE NEWSOFTV;"
  shopt -s nullglob
  for f in "$ROOT"/db/*.sql; do
    case "$(basename "$f")" in efac_login.sql) db=Efac_login ;; *) db=BrameLix ;; esac
    client "$db" <"$f" || { echo "loading $f failed" >&2; exit 1; }
  done
  for f in "$ROOT"/stubs/softv/*.sql; do
    client NEWSOFTV <"$f" || { echo "loading $f failed" >&2; exit 1; }
  done
  ;;
*) echo "usage: $0 start|stop|load" >&2; exit 2 ;;
esac
