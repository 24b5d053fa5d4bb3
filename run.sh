#!/usr/bin/env bash
# run.sh test  - builds the solution and runs every test
# run.sh start - starts the travel service stand-in, then the app on the device stand-in
set -euo pipefail
cd "$(dirname "$0")"
RUN="$PWD/.run"

# The travel service stand-in answers as https://prod-api.example: a self-signed certificate for that
# name, the hosts line pointing it at this machine, and SSL_CERT_FILE so the dotnet processes trust it.
setup() {
    mkdir -p "$RUN/certs"
    local cert="$RUN/certs/prod-api.example.pem"
    if [ ! -f "$cert" ]; then
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=prod-api.example" \
            -addext "subjectAltName=DNS:prod-api.example" -addext "basicConstraints=critical,CA:TRUE" \
            -keyout "$RUN/certs/prod-api.example.key" -out "$cert" 2>/dev/null
    fi
    grep -q "prod-api.example" /etc/hosts || echo "127.0.0.1 prod-api.example" >> /etc/hosts
    export SSL_CERT_FILE="$cert"
}

case "${1:-}" in
    test)
        setup
        dotnet build Voyage.sln -nologo -v q
        dotnet test Voyage.sln --no-build -nologo
        ;;
    start)
        setup
        dotnet build Voyage.sln -nologo -v q >"$RUN/build.log" || { cat "$RUN/build.log"; exit 1; }
        dotnet stubs/Server/bin/Debug/net10.0/Server.dll >"$RUN/server.log" 2>&1 &
        server=$!
        trap 'kill $server 2>/dev/null' EXIT
        for _ in $(seq 100); do
            (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && break
            sleep 0.2
        done
        VOYAGE_DATA="${VOYAGE_DATA:-$RUN/data}" dotnet stubs/Device/bin/Debug/net10.0/Device.dll "${@:2}"
        ;;
    *)
        echo "usage: run.sh test|start" >&2
        exit 2
        ;;
esac
