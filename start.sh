#!/usr/bin/env bash
# Builds the site, starts MariaDB (standing in for SQL Server), fastcgi-mono-server4 and nginx on 127.0.0.1:8080.
# Stop: kill $(cat run/fastcgi.pid run/nginx.pid)
set -e
cd "$(dirname "$0")"
root=$PWD
dotnet build -nologo -v q
service mariadb start
mariadb -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS surveillance;
CREATE USER IF NOT EXISTS 'odin'@'localhost' IDENTIFIED BY 'odin';
GRANT ALL ON surveillance.* TO 'odin'@'localhost';
SQL
mariadb -u root surveillance < sql/surveillance.sql
mkdir -p run
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
echo $! > run/fastcgi.pid
nginx -p "$root/" -c nginx.conf -e run/nginx-error.log
echo "http://127.0.0.1:8080/FrontEnd/SurveillanceMeasure.aspx"
