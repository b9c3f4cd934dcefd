#!/usr/bin/env bash
# Builds Melnora and serves it: the SQL Server stand-in (stubs/SqlServer), Mono's FastCGI ASP.NET
# server on the web root src/, and nginx in front of it. Stops all three on Ctrl-C or TERM.
#   MELNORA_PORT  HTTP port (8080)        MELNORA_DB  database file (data/melnora.db, built when new)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${MELNORA_PORT:-8080}"
fastcgi_port="${MELNORA_FASTCGI_PORT:-$((port + 1))}"
db="${MELNORA_DB:-$here/data/melnora.db}"
# the database port is the one Web.config's connection string names
sql_port="$(grep -o 'Data Source=[^;]*' "$here/src/Web.config" | sed 's/.*,//')"

dotnet build "$here/src/Melnora.csproj" -nologo -v q
dotnet build "$here/stubs/SqlServer/SqlServer.csproj" -nologo -v q -o "$here/stubs/SqlServer/bin/out"

tmp="$(mktemp -d)"
pids=()
stop() {
    trap - EXIT INT TERM
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$tmp"
}
trap stop EXIT
trap 'exit 0' INT TERM

mkdir -p "$(dirname "$db")"
dotnet "$here/stubs/SqlServer/bin/out/SqlServer.dll" "$db" --port "$sql_port" --schema "$here/src/App_Data/Melnora.sql" &
pids+=($!)

export HOME="${HOME:-$tmp}"
fastcgi-mono-server4 /applications=/:"$here/src" /socket=tcp:127.0.0.1:"$fastcgi_port" /printlog=false &
pids+=($!)

mkdir -p "$tmp/nginx"
cat > "$tmp/nginx.conf" <<CONF
$([ "$(id -u)" = 0 ] && echo "user root;")
daemon off;
pid $tmp/nginx.pid;
error_log $tmp/nginx/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $tmp/nginx/body;
    fastcgi_temp_path $tmp/nginx/fastcgi;
    proxy_temp_path $tmp/nginx/proxy;
    uwsgi_temp_path $tmp/nginx/uwsgi;
    scgi_temp_path $tmp/nginx/scgi;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:$port;
        root $here/src;
        index Default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
nginx -c "$tmp/nginx.conf" -p "$tmp/nginx" &
pids+=($!)

echo "Melnora: http://127.0.0.1:$port/"
wait -n "${pids[@]}"
