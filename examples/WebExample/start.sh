#!/usr/bin/env bash
# Starts the example on 127.0.0.1: fastcgi-mono-server4 runs the application (this folder, built into ./bin),
# nginx in front of it passes every request to it. Usage: start.sh [HTTP_PORT] [FASTCGI_PORT]  (defaults 8080 9000).
# Runs in the foreground; Ctrl-C (or SIGTERM) stops both servers.
set -euo pipefail
http_port=${1:-8080}
fastcgi_port=${2:-9000}
app_dir=$(cd "$(dirname "$0")" && pwd)
run_dir=$(mktemp -d /tmp/brisalia-example.XXXXXX)
chmod 755 "$run_dir"

cat > "$run_dir/nginx.conf" <<CONF
daemon off;
pid $run_dir/nginx.pid;
error_log $run_dir/nginx-error.log;
events {}
http {
    access_log $run_dir/nginx-access.log;
    client_body_temp_path $run_dir/client_body;
    fastcgi_temp_path $run_dir/fastcgi;
    proxy_temp_path $run_dir/proxy;
    uwsgi_temp_path $run_dir/uwsgi;
    scgi_temp_path $run_dir/scgi;
    server {
        listen 127.0.0.1:$http_port;
        root $app_dir;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF

fastcgi-mono-server4 --applications=/:"$app_dir" --socket=tcp:127.0.0.1:"$fastcgi_port" &
fastcgi_pid=$!
nginx -c "$run_dir/nginx.conf" -p "$run_dir" &
nginx_pid=$!
trap 'kill $nginx_pid $fastcgi_pid 2>/dev/null; wait; rm -rf "$run_dir"' EXIT INT TERM
echo "example: http://127.0.0.1:$http_port/api/docs (header X-Api-Key), fastcgi on 127.0.0.1:$fastcgi_port"
wait -n
