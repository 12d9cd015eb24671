#!/usr/bin/env bash
# The test command of the repository: starts a private MariaDB server for the
# MySQL backend tests (DB_MySql), runs `dotnet test`, stops that server again.
set -euo pipefail

ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export PATH=$PATH:/usr/sbin:/usr/local/sbin

# MariaDB from Debian is the MySQL server here.
if ! command -v mariadbd >/dev/null && ! command -v mysqld >/dev/null; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q --no-install-recommends mariadb-server ||
        { apt-get update -q && apt-get install -y -q --no-install-recommends mariadb-server; }
fi
MARIADBD=$(command -v mariadbd || command -v mysqld)

TMP=$(mktemp -d)
SERVER_PID=
cleanup() {
    if [ -n "$SERVER_PID" ]; then kill "$SERVER_PID" 2>/dev/null || true; wait "$SERVER_PID" 2>/dev/null || true; fi
    rm -rf "$TMP"
}
trap cleanup EXIT
trap 'exit 130' INT TERM HUP

# 3306 if free (DB_MySql.Init only passes Server, so that is the plain case),
# otherwise the next free port, passed as MySql.Data's "(address=host:port)".
port_used() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
PORT=3306
while port_used "$PORT"; do PORT=$((PORT + 1)); done
if [ "$PORT" = 3306 ]; then SERVER=127.0.0.1; else SERVER="(address=127.0.0.1:$PORT)"; fi

AS_USER=()
[ "$(id -u)" = 0 ] && AS_USER=(--user=root)
SOCK=$TMP/mysqld.sock
mariadb-install-db --no-defaults "${AS_USER[@]}" --datadir="$TMP/data" \
    --auth-root-authentication-method=normal --skip-test-db >"$TMP/install.log" 2>&1 ||
    { cat "$TMP/install.log"; exit 1; }

# sql_mode: MariaDB's default without STRICT_TRANS_TABLES. Strict mode refuses the
#   "u" times ('2026-12-13 09:00:00Z'), '' for an open booking and `outTimeEx = ''`
#   in UPDATE ... WHERE; without it they are stored (with a warning).
# explicit_defaults_for_timestamp=ON: otherwise planer.inTimeEx becomes
#   "ON UPDATE CURRENT_TIMESTAMP" and every UPDATE of a booking overwrites it.
# default-time-zone=+00:00: TIMESTAMPs are stored as sent ("u" times are UTC);
#   a zone with summer time moves e.g. 02:30 on the switch day to 03:00.
"$MARIADBD" --no-defaults "${AS_USER[@]}" --datadir="$TMP/data" --socket="$SOCK" \
    --pid-file="$TMP/mysqld.pid" --log-error="$TMP/mysqld.err" \
    --bind-address=127.0.0.1 --port="$PORT" --skip-name-resolve \
    --sql-mode=ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION \
    --explicit-defaults-for-timestamp=ON --default-time-zone=+00:00 \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >>"$TMP/mysqld.err" 2>&1 &
SERVER_PID=$!

for _ in $(seq 120); do
    mariadb-admin --no-defaults --socket="$SOCK" -uroot ping >/dev/null 2>&1 && break
    kill -0 "$SERVER_PID" 2>/dev/null || break
    sleep 0.5
done
mariadb-admin --no-defaults --socket="$SOCK" -uroot ping >/dev/null 2>&1 ||
    { echo "MariaDB did not start:"; cat "$TMP/mysqld.err"; exit 1; }

export PLANNER_MYSQL_SERVER=$SERVER PLANNER_MYSQL_DB=planner_test PLANNER_MYSQL_USER=planner
export PLANNER_MYSQL_PASSWORD="pw-$RANDOM$RANDOM"
mariadb --no-defaults --socket="$SOCK" -uroot <<SQL
CREATE DATABASE $PLANNER_MYSQL_DB;
CREATE USER '$PLANNER_MYSQL_USER'@'127.0.0.1' IDENTIFIED BY '$PLANNER_MYSQL_PASSWORD';
GRANT ALL ON $PLANNER_MYSQL_DB.* TO '$PLANNER_MYSQL_USER'@'127.0.0.1';
SQL

rc=0
# The tests run in the practice's own time zone (not UTC), so that a mix-up of
# local and UTC times shows.
TZ=Europe/Berlin dotnet test "$ROOT/tests/Planner.Tests.csproj" "$@" || rc=$?
exit "$rc"
