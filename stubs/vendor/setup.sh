#!/usr/bin/env bash
# Sets up and starts the vendor server stand-ins (vendor_servers.py) on 127.0.0.1: maps their
# names to 127.0.0.1 in /etc/hosts, makes a self-signed certificate for both names and has the
# system and Mono trust it, puts the firmware files (TRPMAF_V1..V5.dalrirel) in the download
# folder, and starts the servers unless they already run. Needs root.
# The servers keep their certificate and files in /tmp/mx2-vendor: site/Downloads/ and mail/.
set -e
here=$(cd "$(dirname "$0")" && pwd)
folder=/tmp/mx2-vendor
mkdir -p "$folder/site/Downloads" "$folder/mail"
for name in downloads.mx2-tuning.example smtp.gmail.com; do
    grep -q " $name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
if [ ! -f "$folder/vendor.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Mx2 vendor stand-in" \
        -addext "subjectAltName=DNS:downloads.mx2-tuning.example,DNS:smtp.gmail.com" \
        -keyout "$folder/vendor.key" -out "$folder/vendor.crt" 2>/dev/null
fi
if ! cmp -s "$folder/vendor.crt" /usr/local/share/ca-certificates/mx2-vendor-stand-in.crt; then
    cp "$folder/vendor.crt" /usr/local/share/ca-certificates/mx2-vendor-stand-in.crt
    update-ca-certificates >/dev/null 2>&1
    # Mono keeps its own copy of the trusted certificates; a replaced file is not synced by
    # update-ca-certificates' hook.
    cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1
fi
for version in 1 2 3 4 5; do
    python3 -c "
import sys, random
random.seed($version)
sys.stdout.buffer.write(b'TRPMAF' + bytes([13, $version]) + bytes(random.randrange(256) for _ in range(30000)))
" > "$folder/site/Downloads/TRPMAF_V$version.dalrirel"
done
if ! python3 -c "import socket; socket.create_connection(('127.0.0.1', 587), 1).close()" 2>/dev/null; then
    nohup python3 "$here/vendor_servers.py" "$folder" "$folder/vendor.crt" "$folder/vendor.key" \
        > "$folder/servers.log" 2>&1 &
    for i in $(seq 50); do
        python3 -c "import socket; socket.create_connection(('127.0.0.1', 587), 1).close()" 2>/dev/null && break
        sleep 0.1
    done
fi
