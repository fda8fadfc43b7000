#!/bin/bash
# Builds the DalrafenReporting (Web API 2 + OData v4) and serves it at http://127.0.0.1:8082/
# with fastcgi-mono-server4 behind nginx (both from Debian). The site folder is this folder:
# Global.asax, web.config, Views/ and bin/ (plug-ins go in Plugins/<name>/).
#   ./run-local.sh          build, start the SQL Server stand-in if nothing listens on 14330, serve
#   ./run-local.sh stop     stop what this script started
# PORT (nginx, default 8082) and FCGI_PORT (default 9082) may be set in the environment.
set -e
SITE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$SITE")"
RUN="${TMPDIR:-/tmp}/dalrafenreporting"
PORT="${PORT:-8082}"
FCGI_PORT="${FCGI_PORT:-9082}"
mkdir -p "$RUN"

stop() {
    for p in nginx fastcgi sqlserver; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
}

if [ "$1" = "stop" ]; then
    stop
    exit 0
fi
stop

dotnet build "$SITE/DalrafenReporting.csproj" -nologo -v q

# The databases are on the SQL Server stand-in (web.config points at 127.0.0.1,14330).
if ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
    dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q
    nohup dotnet "$ROOT/stubs/SqlServer/bin/Debug/SqlServer.dll" --port 14330 --data "$RUN/data" >"$RUN/sqlserver.log" 2>&1 &
    echo $! >"$RUN/sqlserver.pid"
fi

nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    /logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
echo $! >"$RUN/fastcgi.pid"

cat >"$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi_temp;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"
echo "DalrafenReporting: http://127.0.0.1:$PORT/ (logs in $RUN)"
