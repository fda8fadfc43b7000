#!/usr/bin/env bash
# Local set-up for Dalrafen.SQLUpdate (016) against the SQL Server stand-in (stubs/SqlServer):
#  - Mono's emulated registry: HKLM\SOFTWARE\Microsoft\InetStp PathWWWRoot = <wwwroot>
#  - <wwwroot>/CentralAdministrator/web.config with SelvaTiaConnectionString -> 127.0.0.1,<port>
#  - the SelvaTia database with its schema (020's create-selvatia.sh), if it is not there yet;
#    the stand-in must be listening on <port>.
# Usage: setup-local.sh <port> <stand-in data folder> <wwwroot folder>
set -euo pipefail
port="${1:?port}"; data="${2:?data folder}"; www="${3:?wwwroot folder}"
mkdir -p "$data" "$www/CentralAdministrator"
data="$(cd "$data" && pwd)"; www="$(cd "$www" && pwd)"

# Mono keeps HKLM under /etc/mono/registry, or under $MONO_REGISTRY_PATH where that is set.
registry="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/inetstp"
mkdir -p "$registry"
cat > "$registry/values.xml" <<XML
<values>
<value name="PathWWWRoot" type="string">$www</value>
</values>
XML

cat > "$www/CentralAdministrator/web.config" <<XML
<?xml version="1.0" encoding="utf-8"?>
<configuration>
  <connectionStrings>
    <add name="SelvaTiaConnectionString" connectionString="Data Source=127.0.0.1,$port;Initial Catalog=SelvaTia;User ID=sa;Password=x;Encrypt=False" providerName="System.Data.SqlClient" />
  </connectionStrings>
</configuration>
XML

# SelvaTia with its schema, made as run-site.sh makes it (the stand-in listens on <port>).
"$(dirname "$0")/../AdministratorConsole.Core.Models.DB/create-selvatia.sh" "Data Source=127.0.0.1,$port;Initial Catalog=SelvaTia;User ID=sa;Password=x"
