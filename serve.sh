#!/bin/bash
# Serves one part on 127.0.0.1: ./serve.sh 002_galdeVel 8080
# fastcgi-mono-server4 (on port + 1000) behind nginx; the print server's stand-in keeps its files in
# KCPSERVER_DATADIR (default: data/<part>, made when missing). Stopping the script stops both servers.
set -e
part=${1:?usage: serve.sh <001_galdeVel|002_galdeVel> <port>}
port=${2:?usage: serve.sh <001_galdeVel|002_galdeVel> <port>}
here=$(cd "$(dirname "$0")" && pwd)
root=$here/$part/src
[ -f "$root/bin/galdeVel.dll" ] || dotnet build "$root/galdeVel.csproj" -v q
export KCPSERVER_DATADIR=${KCPSERVER_DATADIR:-$here/data/$part}
mkdir -p "$KCPSERVER_DATADIR"
export MONO_IOMAP=all
jobdata=/JobData/
[ "$part" = 001_galdeVel ] && jobdata=/galdeVel/JobData/
tmp=$(mktemp -d)
cat > "$tmp/nginx.conf" <<CONF
daemon off; pid $tmp/nginx.pid; error_log $tmp/error.log;
events {}
http { access_log off; client_body_temp_path $tmp/body; client_max_body_size 0;
  fastcgi_temp_path $tmp/fastcgi; proxy_temp_path $tmp/proxy; uwsgi_temp_path $tmp/uwsgi; scgi_temp_path $tmp/scgi;
  include /etc/nginx/mime.types;
  server { listen 127.0.0.1:$port; root $root;
    location $jobdata { alias $KCPSERVER_DATADIR/JobData/; }
    location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port + 1000)); } } }
CONF
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$tmp"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$((port + 1000)) &
nginx -c "$tmp/nginx.conf" &
wait
