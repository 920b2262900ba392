#!/usr/bin/env bash
# Builds UID02117A, makes its database from the two SQL files when it is missing, and serves the page
# through fastcgi-mono-server4 behind nginx on 127.0.0.1:${PORT:-8080}. Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
PORT=${PORT:-8080}
dotnet build src/UID02117A.csproj -v q -nologo
mkdir -p web/App_Data .run/tmp
[ -f web/App_Data/UID02117A.db ] || cat stubs/framework.sql src/UID02117A.sql | sqlite3 web/App_Data/UID02117A.db
cat > .run/nginx.conf <<EOF
daemon off;
pid $PWD/.run/nginx.pid;
error_log $PWD/.run/nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $PWD/.run/tmp/body; fastcgi_temp_path $PWD/.run/tmp/fastcgi; proxy_temp_path $PWD/.run/tmp/proxy;
  uwsgi_temp_path $PWD/.run/tmp/uwsgi; scgi_temp_path $PWD/.run/tmp/scgi;
  server {
    listen 127.0.0.1:$PORT;
    root $PWD/web;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
EOF
trap 'kill 0' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/web" /socket=tcp:127.0.0.1:9000 &
nginx -c "$PWD/.run/nginx.conf" &
echo "Open http://127.0.0.1:$PORT/UID02117A.aspx?ZZLiveBlock=DEMO"
wait
