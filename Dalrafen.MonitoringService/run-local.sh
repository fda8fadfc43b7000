#!/bin/bash
# Builds the Dalrafen monitoring service and runs it under mono-service (Mono's service host), with
# the SQL Server stand-in on 127.0.0.1:14330 that Dalrafen.MonitoringService.exe.config points at.
#   ./run-local.sh start    build, start the SQL Server stand-in if nothing listens on 14330, start the service
#   ./run-local.sh stop     stop what this script started
# The service logs to bin/Debug/logs/Dalrafen.MonitoringService.log. DALRAFENLICENSE names the
# licence server (port@host) that the service asks; its stand-in refuses every checkout.
set -e
PART="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$PART")"
BIN="$PART/bin/Debug"
RUN="${TMPDIR:-/tmp}/dalrafen-monitoring"
mkdir -p "$RUN"

stop() {
    if [ -f "$RUN/service.lock" ]; then
        pid="$(cat "$RUN/service.lock")"
        kill "$pid" 2>/dev/null || true
        for i in 1 2 3 4 5; do kill -0 "$pid" 2>/dev/null || break; sleep 1; done
        rm -f "$RUN/service.lock"
    fi
    if [ -f "$RUN/sqlserver.pid" ]; then
        kill "$(cat "$RUN/sqlserver.pid")" 2>/dev/null || true
        rm -f "$RUN/sqlserver.pid"
    fi
}

case "$1" in
    stop) stop ;;
    start)
        stop
        dotnet build "$PART/Dalrafen.MonitoringService.csproj" -nologo -v q
        if ! (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null; then
            dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q
            nohup dotnet "$ROOT/stubs/SqlServer/bin/Debug/SqlServer.dll" --port 14330 --data "$RUN/data" >"$RUN/sqlserver.log" 2>&1 &
            echo $! >"$RUN/sqlserver.pid"
        fi
        DALRAFENLICENSE="${DALRAFENLICENSE:-5053@127.0.0.1}" \
            mono-service -d:"$BIN" -l:"$RUN/service.lock" -m:Dalrafen.Monitoring "$BIN/Dalrafen.MonitoringService.exe"
        echo "Dalrafen monitoring service started (log: $BIN/logs/Dalrafen.MonitoringService.log)"
        ;;
    *) echo "Usage: $0 start|stop"; exit 2 ;;
esac
