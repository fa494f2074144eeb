#!/usr/bin/env bash
# Builds and starts FreightApp on http://127.0.0.1:8080/ (MariaDB, fastcgi-mono-server4, nginx).
# Stop it with: ./start.sh stop
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/run
export MONO_IOMAP=all

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -p "$RUN/" -c "$ROOT/nginx.conf" -s stop 2>/dev/null || true
    if [ -f "$RUN/fastcgi.pid" ]; then
        pid=$(cat "$RUN/fastcgi.pid")
        kill "$pid" 2>/dev/null || true
        for i in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        kill -9 "$pid" 2>/dev/null || true
    fi
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
}
if [ "$1" = stop ]; then stop; exit 0; fi

dotnet build src/FreightApp.csproj -nologo -v q

# MariaDB: start it if it is not running; on first use create the database, its user and the schema.
if ! mysqladmin ping --silent 2>/dev/null; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 30); do mysqladmin ping --silent 2>/dev/null && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS freight;
  CREATE USER IF NOT EXISTS 'freight'@'localhost' IDENTIFIED BY 'freight';
  CREATE USER IF NOT EXISTS 'freight'@'127.0.0.1' IDENTIFIED BY 'freight';
  GRANT ALL ON freight.* TO 'freight'@'localhost';
  GRANT ALL ON freight.* TO 'freight'@'127.0.0.1';"
if [ -z "$(mysql -N -e 'SHOW TABLES' freight)" ]; then mysql freight < src/App_Data/schema.sql; fi

stop
mkdir -p "$RUN"
nohup fastcgi-mono-server4 --socket=tcp:127.0.0.1:9000 --applications=/:"$ROOT/src" \
    --logfile="$RUN/fastcgi.log" --loglevels=Standard > "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -p "$RUN/" -c "$ROOT/nginx.conf"
for i in $(seq 60); do
    code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/ || true)
    [ "$code" = 200 ] && break
    sleep 2
done
if [ "$code" != 200 ]; then echo "FreightApp did not start (HTTP $code); see run/" >&2; exit 1; fi
echo "FreightApp runs on http://127.0.0.1:8080/; stop it with ./start.sh stop"
