#!/bin/bash
# Starts the ticketing API at http://127.0.0.1:8080/ with everything it needs:
# PostgreSQL, the directory (slapd), the SMTP and phone stand-ins, Mono's FastCGI server and nginx.
# "./start.sh stop" ends the processes that it started.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/run"
mkdir -p "$RUN"

stop_all() {
    for pidfile in "$RUN"/*.pid; do
        [ -f "$pidfile" ] || continue
        kill "$(cat "$pidfile")" 2>/dev/null || true
        rm -f "$pidfile"
    done
}

if [ "$1" = "stop" ]; then
    stop_all
    exit 0
fi
stop_all

if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null \
    || ! command -v slapd >/dev/null || ! command -v ldapsearch >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light slapd ldap-utils
fi

# PostgreSQL: role, databases and schemas when absent.
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
for i in $(seq 30); do psql_admin -c "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
if [ -z "$(psql_admin -c "SELECT 1 FROM pg_roles WHERE rolname = 'ticketing'")" ]; then
    psql_admin -c "CREATE ROLE ticketing LOGIN PASSWORD 'ticketing'"
fi
load_database() {
    if [ -z "$(psql_admin -c "SELECT 1 FROM pg_database WHERE datname = '$1'")" ]; then
        psql_admin -c "CREATE DATABASE \"$1\" OWNER ticketing"
        PGPASSWORD=ticketing psql -h 127.0.0.1 -U ticketing -d "$1" -v ON_ERROR_STOP=1 -q -f "$2" >/dev/null
    fi
}
load_database Ralteto_Database "$ROOT/src/App_Data/Ralteto_Database.sql"
load_database Intuitive "$ROOT/stubs/intuitive.sql"

# Directory stand-in on 127.0.0.1:3389.
sed "s|@RUN@|$RUN|g" "$ROOT/stubs/ldap/slapd.conf" > "$RUN/slapd.conf"
if [ ! -f "$RUN/ldap/data.mdb" ]; then
    mkdir -p "$RUN/ldap"
    slapadd -f "$RUN/slapd.conf" -l "$ROOT/stubs/ldap/directory.ldif"
fi
slapd -f "$RUN/slapd.conf" -h "ldap://127.0.0.1:3389/"

# SMTP and phone stand-ins.
python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >> "$RUN/smtp.log" 2>&1 &
echo $! > "$RUN/smtp.pid"
python3 -u "$ROOT/stubs/phone.py" 8081 >> "$RUN/phone.log" 2>&1 &
echo $! > "$RUN/phone.pid"

# The API under Mono's FastCGI server behind nginx.
dotnet build "$ROOT/src/Jalredex.TicketingSystem.API.csproj" -nologo -v q
mkdir -p "$ROOT/src/Uploads/Docs"
# A copy of the server with its own config: the legacy policy keeps an exception on a thread of
# Mono's LDAP client (thrown when a directory connection closes) from ending the whole server.
cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe "$RUN/"
cat > "$RUN/fastcgi-mono-server4.exe.config" <<CONF
<configuration>
    <dllmap dll="fpm_helper" target="libfpm_helper.so"/>
    <runtime>
        <legacyUnhandledExceptionPolicy enabled="true"/>
    </runtime>
</configuration>
CONF
mono "$RUN/fastcgi-mono-server4.exe" /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 /logfile="$RUN/fastcgi.log" >> "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
mkdir -p "$RUN/nginx"
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"

for i in $(seq 120); do
    if curl -sf -o /dev/null http://127.0.0.1:8080/api/Value/Get; then
        echo "The API is up at http://127.0.0.1:8080/"
        exit 0
    fi
    sleep 1
done
echo "The API did not answer; see $RUN/fastcgi.log" >&2
exit 1
