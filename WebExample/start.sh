#!/usr/bin/env bash
# Builds and serves the web framework's example application: nginx on 127.0.0.1:$WEB_PORT in
# front of fastcgi-mono-server4 on 127.0.0.1:$FASTCGI_PORT (Debian packages nginx and
# mono-fastcgi-server4). Runs until stopped (Ctrl+C or SIGTERM). SKIP_BUILD=1 skips the build.
set -euo pipefail
cd "$(dirname "$0")"
APP_DIR="$PWD"
WEB_PORT="${WEB_PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-9000}"
[ "${SKIP_BUILD:-}" = 1 ] || dotnet build WebExample.csproj -nologo -v q

RUN_DIR="$(mktemp -d /tmp/privobex-web.XXXXXX)"
chmod 755 "$RUN_DIR"
cat > "$RUN_DIR/nginx.conf" <<CONF
worker_processes 1;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN_DIR/body;
    fastcgi_temp_path $RUN_DIR/fastcgi;
    proxy_temp_path $RUN_DIR/proxy;
    uwsgi_temp_path $RUN_DIR/uwsgi;
    scgi_temp_path $RUN_DIR/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $APP_DIR;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF

fastcgi-mono-server4 --applications=/:"$APP_DIR" --socket=tcp:127.0.0.1:"$FASTCGI_PORT" \
    > "$RUN_DIR/fastcgi.log" 2>&1 &
FASTCGI_PID=$!
nginx -e "$RUN_DIR/error.log" -c "$RUN_DIR/nginx.conf" -g 'daemon off;' &
NGINX_PID=$!
stop() {
    kill "$NGINX_PID" "$FASTCGI_PID" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$RUN_DIR"
}
trap stop EXIT
trap 'exit 0' TERM INT
echo "Serving $APP_DIR on http://127.0.0.1:$WEB_PORT/ (fastcgi on 127.0.0.1:$FASTCGI_PORT, logs in $RUN_DIR)"
wait
