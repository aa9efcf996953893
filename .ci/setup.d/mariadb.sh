#!/usr/bin/env bash
# Starts the suite's database (MariaDB from Debian, standing in for the bundled MySQL that SQLSetup
# installs as a Windows service) on 127.0.0.1:3306 with a data folder of its own, in the background.
# root has an empty password over TCP, as the freshly unpacked bundled server had (SQLSetup tries it first).
# Idempotent: a running server is left as it is.
set -euo pipefail
dir="${ALRELIN_DB_DIR:-/var/tmp/alrelin-mariadb}"
port="${ALRELIN_DB_PORT:-3306}"
sock="$dir/mysqld.sock"
user="$(id -un)"
if [ -S "$sock" ] && mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1; then
  exit 0
fi
mkdir -p "$dir"
if [ ! -d "$dir/data/mysql" ]; then
  mariadb-install-db --no-defaults --user="$user" --datadir="$dir/data" --auth-root-authentication-method=socket >"$dir/install.log" 2>&1
  fresh=1
fi
nohup mariadbd --no-defaults --user="$user" --datadir="$dir/data" --socket="$sock" --pid-file="$dir/mysqld.pid" \
  --bind-address=127.0.0.1 --port="$port" --character-set-server=utf8mb4 --log-error="$dir/error.log" >/dev/null 2>&1 &
for i in $(seq 1 60); do
  mariadb-admin --socket="$sock" -uroot ping >/dev/null 2>&1 && break
  sleep 0.5
done
if [ "${fresh:-0}" = 1 ]; then
  mariadb --socket="$sock" -uroot -e "ALTER USER 'root'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('');"
fi
echo "MariaDB on 127.0.0.1:$port (data $dir/data)"
