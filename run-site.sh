#!/bin/bash
# Builds one of the web apps and serves it with fastcgi-mono-server4 behind nginx (both from
# Debian) on 127.0.0.1. The site folder is the part's own folder: Global.asax, web.config, the
# .asmx files or Views/, and bin/.
#   ./run-site.sh 009|022|001        build, start the SQL Server stand-in on 14330 if nothing
#                                    listens there, create SelvaTia if it doesn't exist
#                                    (020's create-selvatia.sh), and serve
#   ./run-site.sh 009|022|001 stop   stop what this script started
#   009 CentralServerWebServices  http://127.0.0.1/CentralServerWebServices/  (PORT 80, FCGI_PORT 9009)
#   022 DalrafenReporting         http://127.0.0.1:8082/                      (PORT 8082, FCGI_PORT 9082)
#   001 AdministratorConsole      http://127.0.0.1:8081/                      (PORT 8081, FCGI_PORT 9081)
set -e
# Debian puts nginx in /usr/sbin, which is not on every user's PATH.
PATH="$PATH:/usr/sbin"
ROOT="$(cd "$(dirname "$0")" && pwd)"
case "$1" in
    009) NAME=CentralServerWebServices; SITE="$ROOT/CentralServerWebServices"; APP=/CentralServerWebServices/; PORT="${PORT:-80}"; FCGI_PORT="${FCGI_PORT:-9009}" ;;
    022) NAME=DalrafenReporting; SITE="$ROOT/DalrafenReporting"; APP=/; PORT="${PORT:-8082}"; FCGI_PORT="${FCGI_PORT:-9082}" ;;
    001) NAME=AdministratorConsole; SITE="$ROOT/AdministratorConsole"; APP=/; PORT="${PORT:-8081}"; FCGI_PORT="${FCGI_PORT:-9081}"
         # Building the SpacePlanning plug-in builds the console and puts the plug-in in its Plugins/;
         # the Revit Server plug-in's build puts it in Plugins/RevitServer/.
         BUILD="$ROOT/AdministratorConsole.ProjectType.SpacePlanning.Web/AdministratorConsole.ProjectType.SpacePlanning.Web.csproj"
         PLUGIN="$ROOT/AdministratorConsole.ProjectType.RevitServer/AdministratorConsole.ProjectType.RevitServer.csproj" ;;
    *) echo "usage: $0 009|022|001 [stop]" >&2; exit 2 ;;
esac
RUN="${TMPDIR:-/tmp}/$NAME"
DATA="${TMPDIR:-/tmp}/sqlserver-standin"
mkdir -p "$RUN" "$DATA"

stop() {
    for p in nginx fastcgi; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
}

if [ "$2" = "stop" ]; then
    stop
    exit 0
fi
stop

dotnet build "${BUILD:-$SITE/$NAME.csproj}" -nologo -v q
[ -z "$PLUGIN" ] || dotnet build "$PLUGIN" -nologo -v q

# The databases are on the SQL Server stand-in (web.config points at 127.0.0.1,14330); it is
# left running for the other sites (stop it with: kill $(cat $DATA/sqlserver.pid)).
if ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
    dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q
    nohup dotnet "$ROOT/stubs/SqlServer/bin/Debug/SqlServer.dll" --port 14330 --data "$DATA" >"$DATA/sqlserver.log" 2>&1 &
    echo $! >"$DATA/sqlserver.pid"
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.2; done
fi
# The central database: the tables of RevitDataContext's mapping, then 020's SelvaTia.sql.
"$ROOT/AdministratorConsole.Core.Models.DB/create-selvatia.sh"

VPATH="${APP%/}"
nohup fastcgi-mono-server4 /applications="${VPATH:-/}":"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    /logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
echo $! >"$RUN/fastcgi.pid"

if [ "$APP" != / ]; then
    mkdir -p "$RUN/www"
    ln -sfn "$SITE" "$RUN/www$VPATH"
fi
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
        root $( [ "$APP" = / ] && echo "$SITE" || echo "$RUN/www" );
        location $APP {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"
echo "$NAME: http://127.0.0.1:$PORT$APP (logs in $RUN)"
