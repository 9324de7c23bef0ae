#!/usr/bin/env bash
# Builds, starts, stops and tests the site.
#   ./run.sh start   build, start MariaDB (fresh, db/*.sql loaded), the SQL Server stand-in, the
#                    outside-services stand-in and the site, and print the site's address
#   ./run.sh stop    stop what start started
#   ./run.sh test    build, start, run the tests, print "N passed, N failed", stop
set -uo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/.run"
SITE=http://127.0.0.1:18080
export MONO_IOMAP=all MONO_MANAGED_WATCHER=disabled
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

MARIADB_PORT=13306
TDS_PORT=11433
MYSQL=(mariadb --no-defaults -uroot --socket="$RUN/mariadb.sock")

build() {
    dotnet build "$ROOT/AdminPanelAPI.csproj" -nologo -v q -clp:ErrorsOnly || return 1
    dotnet build "$ROOT/stubs/SqlServer/SqlServerStandIn.csproj" -nologo -v q -clp:ErrorsOnly || return 1
    dotnet build "$ROOT/stubs/Services/ServicesStandIn.csproj" -nologo -v q -clp:ErrorsOnly || return 1
}

# The folders that the HostingPath, FenravelPath, CodesPath and TDSFilesPath settings name, with the
# files shipped in files/ that jobs read and nothing writes.
make_folders() {
    local dir
    for dir in Hosting/AdminPanelAPI/FILES Hosting/AdminPanelAPI/SandBox/EinvoiceRequest \
        Hosting/AdminPanelAPI/SandBox/EinvoiceResponse Hosting/AdminPanelAPI/Req_Resp Hosting/AdminPanelAPI/ChatData \
        Hosting/AdminPanel/LIVETDS Hosting/AdminPanel/Formats Hosting/Dravabex/assets Fenravel/Deepseek/Response \
        CODES TDSFiles; do
        mkdir -p "$RUN/$dir"
    done
    cp -r "$ROOT/files/." "$RUN/"
}

# The mail servers: dovecot (IMAP, 127.0.0.1:10143) under conf/dovecot.conf and the SMTP server
# stubs/Mail/smtpd.py (127.0.0.1:10025), both on the Maildirs of .run/mail. The SMTP server's STARTTLS
# certificate (127.0.0.1, self-signed) is trusted by the site's Mono through its own store (.run/config).
start_mail() {
    rm -rf "$RUN/mail" "$RUN/dovecot" "$RUN/config"
    mkdir -p "$RUN/mail" "$RUN/dovecot/state" "$RUN/config/.mono/new-certs/Trust"
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$RUN/smtp.key" -out "$RUN/smtp.pem" -days 30 -subj "/CN=127.0.0.1" \
        -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1" >/dev/null 2>&1
    cp "$RUN/smtp.pem" "$RUN/config/.mono/new-certs/Trust/$(openssl x509 -hash -noout -in "$RUN/smtp.pem").0"
    touch "$RUN/mail/users"
    local uid
    uid=$(id -u); [ "$uid" -eq 0 ] && uid=$(id -u mail) && chown "$uid:$uid" "$RUN/mail"
    sed "s|@RUN@|$RUN|g; s|@UID@|$uid|g" "$ROOT/conf/dovecot.conf" >"$RUN/dovecot.conf"
    (exec dovecot -F -c "$RUN/dovecot.conf" >>"$RUN/dovecot.log" 2>&1) &
    echo $! >"$RUN/dovecot.pid"
    (exec /usr/bin/python3 "$ROOT/stubs/Mail/smtpd.py" "$RUN/mail" 10025 "$uid" "$RUN/smtp.pem" "$RUN/smtp.key" >"$RUN/smtp.log" 2>&1) &
    echo $! >"$RUN/smtp.pid"
}

# A fresh MariaDB with one database per db/<Database>.sql.
start_mariadb() {
    rm -rf "$RUN/mariadb"
    mariadb-install-db --no-defaults --datadir="$RUN/mariadb" --auth-root-authentication-method=normal \
        --skip-test-db --user="$(id -un)" >"$RUN/mariadb-install.log" 2>&1 || return 1
    (exec mariadbd --no-defaults --datadir="$RUN/mariadb" --socket="$RUN/mariadb.sock" --port=$MARIADB_PORT \
        --bind-address=127.0.0.1 --lower-case-table-names=1 --user="$(id -un)" \
        --pid-file="$RUN/mariadbd.pid" >"$RUN/mariadb.log" 2>&1) &
    echo $! >"$RUN/mariadb.pid"
    local i
    for ((i = 0; i < 60; i++)); do
        "${MYSQL[@]}" -e "select 1" >/dev/null 2>&1 && break
        sleep 0.5
    done
    local file db
    for file in "$ROOT"/db/*.sql; do
        db=$(basename "$file" .sql)
        "${MYSQL[@]}" -e "CREATE DATABASE \`$db\`" && "${MYSQL[@]}" "$db" <"$file" || { echo "loading $file failed"; return 1; }
    done
}

stop() {
    local name pid i
    for name in nginx mono services tds mariadb dovecot smtp; do
        [ -f "$RUN/$name.pid" ] || continue
        pid=$(cat "$RUN/$name.pid")
        kill "$pid" 2>/dev/null
        for ((i = 0; i < 100; i++)); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
        rm -f "$RUN/$name.pid"
    done
}

wait_for() { # url seconds
    local i
    for ((i = 0; i < $2; i++)); do
        code=$(curl -s -o /dev/null -w '%{http_code}' -m 60 "$1")
        case "$code" in 000|502|503|504) sleep 1 ;; *) return 0 ;; esac
    done
    return 1
}

start() {
    build || { echo "build failed"; return 1; }
    mkdir -p "$RUN"
    stop
    start_mariadb || { echo "MariaDB did not start; see $RUN/mariadb.log"; return 1; }
    (exec dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll" --port $TDS_PORT \
        --mysql "Server=$RUN/mariadb.sock;Protocol=Unix;User ID=root;" >"$RUN/tds.log" 2>&1) &
    echo $! >"$RUN/tds.pid"
    local i
    for ((i = 0; i < 60; i++)); do (echo >/dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null && break; sleep 0.5; done
    make_folders
    start_mail
    (exec dotnet "$ROOT/stubs/Services/bin/Debug/net10.0/ServicesStandIn.dll" --port 18090 >"$RUN/services.log" 2>&1) &
    echo $! >"$RUN/services.pid"
    for ((i = 0; i < 60; i++)); do (echo >/dev/tcp/127.0.0.1/18090) 2>/dev/null && break; sleep 0.5; done
    (cd "$ROOT" && XDG_CONFIG_HOME="$RUN/config" exec fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:18081 >"$RUN/mono.log" 2>&1) &
    echo $! >"$RUN/mono.pid"
    (cd "$ROOT" && exec nginx -p "$ROOT/" -c conf/nginx.conf -g 'daemon off;' >"$RUN/nginx.log" 2>&1) &
    echo $! >"$RUN/nginx.pid"
    if ! wait_for "$SITE/" 180; then
        echo "the site did not answer; see $RUN/mono.log"
        return 1
    fi
    echo "Site: $SITE"
}

run_tests() {
    start || { stop; echo "0 passed, 1 failed"; return 1; }
    local log="$RUN/test.log"
    dotnet test "$ROOT/tests/AdminPanelAPI.Tests/AdminPanelAPI.Tests.csproj" -nologo \
        --logger "console;verbosity=normal" >"$log" 2>&1
    local rc=$?
    stop
    grep -E "^\s*(Passed|Failed|Skipped) " "$log"
    local total passed failed
    total=$(grep -E "^Total tests: [0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
    passed=$(grep -E "^ +Passed: +[0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
    failed=$(grep -E "^ +Failed: +[0-9]+" "$log" | tail -1 | grep -oE "[0-9]+")
    if [ -z "$total" ]; then
        tail -40 "$log"
        echo "0 passed, 1 failed"
        return 1
    fi
    passed=${passed:-0}
    failed=${failed:-$((total - passed))}
    echo "$passed passed, $failed failed"
    [ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test) run_tests ;;
    *) echo "usage: $0 start|stop|test"; exit 2 ;;
esac
