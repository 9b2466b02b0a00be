#!/usr/bin/env bash
# Starts the Northwind AccountService and the OWC example page on http://127.0.0.1:8080 after
# `dotnet build Solution.slnx`: the SQL Server stand-in, fastcgi-mono-server4 and nginx. The
# services' console (metering log, events) is printed here. Ctrl-C stops them all.
set -e
cd "$(dirname "$0")"
RUN=/tmp/northwind-start
mkdir -p "$RUN" 002_OWCServerControls/example/bin
cp 002_OWCServerControls/bin/Debug/*.dll 003_Rhythm/bin/Debug/*.dll 002_OWCServerControls/example/bin/
trap 'exit' INT TERM
trap 'kill $(jobs -p) 2>/dev/null' EXIT
mono stubs/SqlServer/bin/Debug/SqlServer.exe 14330 001_DataAccess/Northwind.sql &
fastcgi-mono-server4 /socket=tcp:127.0.0.1:9000 \
	/applications=/:"$PWD/004_NorthwindServiceInterfaces/web",/owc:"$PWD/002_OWCServerControls/example" &
nginx -p "$RUN" -e "$RUN/error.log" -c "$PWD/nginx.conf" -g 'daemon off;' &
echo "AccountService: http://127.0.0.1:8080/AccountService.asmx  OWC example: http://127.0.0.1:8080/owc/Default.aspx"
wait
