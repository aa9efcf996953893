#!/usr/bin/env bash
# Account of the Alrelin.BL DB-request tests on the suite's MariaDB: its own user and database
# (alrelin_bl_test), so those tests do not depend on root, whose password the SQLSetup tests change.
# Idempotent: an account that already logs in is left as it is.
set -euo pipefail
here="$(dirname "$0")"
bash "$here/mariadb.sh" >/dev/null
dir="${ALRELIN_DB_DIR:-/var/tmp/alrelin-mariadb}"
port="${ALRELIN_DB_PORT:-3306}"
if mariadb -h127.0.0.1 -P"$port" -ualrelin_bl -palrelin_bl -e "select 1" >/dev/null 2>&1; then
  exit 0
fi
mariadb --socket="$dir/mysqld.sock" -uroot -e "CREATE USER IF NOT EXISTS 'alrelin_bl'@'localhost' IDENTIFIED BY 'alrelin_bl'; CREATE USER IF NOT EXISTS 'alrelin_bl'@'127.0.0.1' IDENTIFIED BY 'alrelin_bl'; GRANT ALL ON alrelin_bl_test.* TO 'alrelin_bl'@'localhost'; GRANT ALL ON alrelin_bl_test.* TO 'alrelin_bl'@'127.0.0.1';"
echo "MariaDB account alrelin_bl for the Alrelin.BL tests"
