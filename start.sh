#!/usr/bin/env bash
# Starts the Lorvobex sites: the SQL Server stand-in (stubs/SqlServer, login sa / Lorvobex#2026),
# one Mono FastCGI server per site and nginx in front.
#   ./start.sh          build, then start (group on 8081, blog on 8082, cms on 8083)
#   ./start.sh stop     stop everything this script started
# Mail from the sites goes to a local SMTP receiver (Debian's python3-aiosmtpd) that prints it to run/smtp.log.
# Settings (environment): RUN_DIR (default ./run), SITES (default all), GROUP_PORT, BLOG_PORT, CMS_PORT, SQL_PORT,
# SMTP_PORT (default 2525), NO_BUILD=1 (skip the build).
set -e
root=$(cd "$(dirname "$0")" && pwd)
run=${RUN_DIR:-$root/run}
declare -A ports=([group]=${GROUP_PORT:-8081} [blog]=${BLOG_PORT:-8082} [cms]=${CMS_PORT:-8083})
sites=${SITES:-group blog cms}

stop() {
    [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
    for f in "$run"/*.pids; do
        [ -f "$f" ] && { kill $(cat "$f") 2>/dev/null || true; rm -f "$f"; }
    done
    rm -f "$run"/*.sock
}

if [ "$1" = "stop" ]; then stop; exit 0; fi
stop
[ -n "$NO_BUILD" ] || dotnet build "$root/Lorvobex.slnx" -v q -nologo
mkdir -p "$run/tmp" "$run/sqldata"

sqlport=${SQL_PORT:-1433}
sqlserver="$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll"
nohup dotnet "$sqlserver" --data "$run/sqldata" --port "$sqlport" >"$run/sql.log" 2>&1 &
echo $! >"$run/sql.pids"
for i in $(seq 100); do grep -q listening "$run/sql.log" && break; sleep 0.2; done
grep -q listening "$run/sql.log" || { cat "$run/sql.log"; exit 1; }

smtpport=${SMTP_PORT:-2525}
PYTHONUNBUFFERED=1 nohup /usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$smtpport" >"$run/smtp.log" 2>&1 &
echo $! >"$run/smtp.pids"

servers=""
for site in $sites; do
    [ -f "$root/www/$site/Web.config" ] || continue
    # first start: a working copy of the site (installing deletes /Install/ and rewrites /xml/*.config)
    if [ ! -d "$run/$site" ]; then
        cp -r "$root/www/$site" "$run/$site"
        sed -i "s|<ServerSmtp>.*</ServerSmtp>|<ServerSmtp>127.0.0.1:$smtpport</ServerSmtp>|" "$run/$site/xml/webconfig.config" 2>/dev/null || true
        # the CMS has no installer: its schema and first admin are loaded from www/cms.sql, its dbconfig points here
        if [ "$site" = cms ]; then
            dotnet "$sqlserver" --data "$run/sqldata" --script cms "$root/www/cms.sql"
            sed -i "s|<DbHostIP>.*</DbHostIP>|<DbHostIP>127.0.0.1,$sqlport</DbHostIP>|" "$run/cms/xml/dbconfig.config"
        fi
    fi
    mkdir -p "$run/$site/bin" && cp -r "$root/www/$site/bin/." "$run/$site/bin/"
    MONO_MANAGED_WATCHER=disabled nohup fastcgi-mono-server4 --applications=/:"$run/$site" \
        --socket=unix --filename="$run/$site.sock" >"$run/$site.log" 2>&1 &
    echo $! >"$run/$site.pids"
    servers="$servers
    server {
        listen 127.0.0.1:${ports[$site]};
        root $run/$site;
        location ~ /\$ { index Default.aspx index.aspx index.htm index.html; }
        location / {
            fastcgi_pass unix:$run/$site.sock;
            fastcgi_buffering off;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO \"\";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }"
done

cat >"$run/nginx.conf" <<EOF
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx.log;
events { worker_connections 256; }
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    $servers
}
EOF
for site in $sites; do
    [ -f "$root/www/$site/Web.config" ] || continue
    for i in $(seq 100); do [ -S "$run/$site.sock" ] && break; sleep 0.2; done
done
nginx -p "$run" -c "$run/nginx.conf"
echo "SQL Server stand-in: 127.0.0.1,$sqlport (sa / Lorvobex#2026; data in $run/sqldata)"
for site in $sites; do [ -f "$root/www/$site/Web.config" ] && echo "$site: http://127.0.0.1:${ports[$site]}/"; done
echo "stop with: $0 stop"
