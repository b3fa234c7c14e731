#!/usr/bin/env bash
# DorveNor: ./run.sh start | stop | test
#   start  installs what is missing, builds, starts the stand-ins (SQL Server, SMTP), fastcgi-mono-server4 and nginx
#   test   builds, starts everything on a new database, runs the tests under tests/, stops again
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
WEB=$ROOT/src/DorveNor
PORT=${PORT:-8080}

install() {
    if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx >/dev/null
    fi
    dotnet build "$WEB/DorveNor.csproj" -nologo -v q
}

stop() {
    for f in "$RUN"/*.pid; do
        [ -e "$f" ] && kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    done
    sleep 1
}

wait_port() {
    for _ in $(seq 1 60); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 1; done
    echo "nothing answers on port $1" >&2; return 1
}

start() {
    stop
    mkdir -p "$RUN/tmp"
    python3 "$ROOT/stubs/sqlserver/tds.py" 14330 "${DB:-$RUN/dorvenor.db}" "$WEB/App_Data/DorveNor.sql" > "$RUN/sqlserver.log" 2>&1 & echo $! > "$RUN/sqlserver.pid"
    python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > "$RUN/smtp.log" 2>&1 & echo $! > "$RUN/smtp.pid"
    MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1 & echo $! > "$RUN/fastcgi.pid"
    cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/tmp/body; fastcgi_temp_path $RUN/tmp/fastcgi; proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi; scgi_temp_path $RUN/tmp/scgi;
    server {
        listen 127.0.0.1:$PORT;
        root $WEB;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    nginx -c "$RUN/nginx.conf"
    wait_port 14330; wait_port 2525; wait_port 9000; wait_port "$PORT"
    curl -s -o /dev/null --max-time 300 "http://127.0.0.1:$PORT/login"
    echo "DorveNor is at http://127.0.0.1:$PORT/ (mails: $RUN/smtp.log)"
}

case "${1:-start}" in
    start) install; start ;;
    stop) stop ;;
    test)
        install
        dotnet build "$ROOT/tests/DorveNor.Tests/DorveNor.Tests.csproj" -nologo -v q
        rm -f "$RUN/test.db"
        trap stop EXIT
        DB=$RUN/test.db start
        out=$(mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" "$ROOT/tests/DorveNor.Tests/bin/DorveNor.Tests.dll" -noshadow 2>&1) && rc=0 || rc=$?
        echo "$out"
        echo "$out" | sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' | { read -r t e f s; echo "$((t - e - f - s)) passed, $((e + f)) failed, $s skipped"; }
        exit $rc ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
