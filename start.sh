#!/usr/bin/env bash
# Builds the part into example/ and starts, on loopback: the directory stand-in (slapd, port 3890), the
# site with the licence stand-in (fastcgi-mono-server4 behind nginx, port 8089). Run again to restart.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run=$root/.run
mkdir -p "$run"
dotnet build "$root/src" -nologo -v q

shopt -s nullglob
for pid in "$run"/*.pid; do kill "$(cat "$pid")" 2>/dev/null || true; done
sleep 1

cd "$root/stubs/Directory"
rm -rf db && mkdir db
slapadd -f slapd.conf -l users.ldif
setsid slapd -f slapd.conf -h ldap://127.0.0.1:3890/ -d none </dev/null >"$run/slapd.log" 2>&1 &
echo $! >"$run/slapd.pid"

cd "$root"
export MONO_IOMAP=all
setsid fastcgi-mono-server4 /applications=/:"$root/example/",/activation:"$root/stubs/Activation/" \
    /socket=tcp:127.0.0.1:9089 </dev/null >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"

cat >"$run/nginx.conf" <<CONF
pid nginx.pid;
error_log error.log;
events {}
http {
    access_log off;
    client_body_temp_path tmp;
    fastcgi_temp_path tmp;
    server {
        listen 127.0.0.1:8089;
        root $root/example;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9089;
        }
    }
}
CONF
nginx -p "$run" -c nginx.conf -e "$run/error.log"

for port in 3890 9089 8089; do
    until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.5; done
done
echo "Open http://127.0.0.1:8089/ and sign in as EXAMPLE\\jdoe with password example."
