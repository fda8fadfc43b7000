#!/bin/sh
# Creates the SelvaTia database unless it exists (SelvaTiaSetup.CreateDatabase: the tables of
# RevitDataContext's mapping, then SelvaTia.sql), through Mono's csharp on 020's build output.
#   AdministratorConsole.Core.Models.DB/create-selvatia.sh [connection string]
# The connection string defaults to SelvaTia on the SQL Server stand-in on 127.0.0.1,14330.
set -e
cd "$(dirname "$0")/bin/Debug"
SELVATIA="${1:-Data Source=127.0.0.1,14330;Initial Catalog=SelvaTia;User ID=sa;Password=x}" \
    csharp -r:System.Data -r:System.Data.Linq -r:AdministratorConsole.Core.Models.DB.dll \
    -e 'System.Console.WriteLine(AdministratorConsole.Core.Models.DB.SelvaTiaSetup.CreateDatabase(System.Environment.GetEnvironmentVariable("SELVATIA")) ? "SelvaTia created" : "SelvaTia exists");'
