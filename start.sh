#!/usr/bin/env bash
# Starts the Lorvobex sites: the SQL Server stand-in (stubs/SqlServer, login sa / Lorvobex#2026),
# one Mono FastCGI server per site and nginx in front.
#   ./start.sh          build, then start (group on 8081)
#   ./start.sh stop     stop everything this script started
# Settings (environment): RUN_DIR (default ./run), SITES (default all), GROUP_PORT, SQL_PORT, NO_BUILD=1 (skip the build).
set -e
root=$(cd "$(dirname "$0")" && pwd)
run=${RUN_DIR:-$root/run}
declare -A ports=([group]=${GROUP_PORT:-8081})
sites=${SITES:-group}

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
nohup dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --data "$run/sqldata" --port "$sqlport" >"$run/sql.log" 2>&1 &
echo $! >"$run/sql.pids"
for i in $(seq 100); do grep -q listening "$run/sql.log" && break; sleep 0.2; done
grep -q listening "$run/sql.log" || { cat "$run/sql.log"; exit 1; }

servers=""
for site in $sites; do
    # first start: a working copy of the site (installing deletes /Install/ and rewrites /xml/*.config)
    [ -d "$run/$site" ] || cp -r "$root/www/$site" "$run/$site"
    rm -rf "$run/$site/bin" && cp -r "$root/www/$site/bin" "$run/$site/bin"
    MONO_MANAGED_WATCHER=disabled nohup fastcgi-mono-server4 --applications=/:"$run/$site" \
        --socket=unix --filename="$run/$site.sock" >"$run/$site.log" 2>&1 &
    echo $! >"$run/$site.pids"
    servers="$servers
    server {
        listen 127.0.0.1:${ports[$site]};
        root $run/$site;
        location ~ /\$ { index Default.aspx index.aspx; }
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
    for i in $(seq 100); do [ -S "$run/$site.sock" ] && break; sleep 0.2; done
done
nginx -p "$run" -c "$run/nginx.conf"
echo "SQL Server stand-in: 127.0.0.1,$sqlport (sa / Lorvobex#2026; data in $run/sqldata)"
for site in $sites; do echo "$site: http://127.0.0.1:${ports[$site]}/"; done
echo "stop with: $0 stop"
