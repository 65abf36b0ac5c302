#!/usr/bin/env bash
# Starts the local servers that stand in for the outside ones the code names, each on this machine
# and each only when it is not running yet: Redis on 127.0.0.1:12000, an SMTP server on
# 127.0.0.1:587 that keeps what it receives in SMTP_MAILDIR, and dovecot's IMAP on 127.0.0.1:993.
# Needs Debian's redis-server, python3-aiosmtpd, dovecot-imapd and openssl.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
state=${QUABEVAN_SERVERS:-/tmp/quabevan-servers}
maildir=${SMTP_MAILDIR:-/tmp/quabevan-smtp}
mkdir -p "$state" "$maildir"/{tmp,new,cur}

listening() { ss -ltn "sport = :$1" | grep -q LISTEN; }
wait_for() { for _ in $(seq 50); do listening "$1" && return 0; sleep 0.2; done; echo "port $1 did not open" >&2; return 1; }

if ! listening 12000; then
  redis-server --bind 127.0.0.1 --port 12000 --requirepass REDIS_PASSWORD --save "" --daemonize yes \
    --logfile "$state/redis.log"
  wait_for 12000
fi

if ! listening 587; then
  nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:587 -c aiosmtpd.handlers.Mailbox "$maildir" \
    >"$state/smtp.log" 2>&1 &
  wait_for 587
fi

if ! listening 993; then
  # A certificate for localhost and 127.0.0.1 that the machine trusts, so the client's TLS check passes.
  if [ ! -f "$state/localhost.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
      -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
      -keyout "$state/localhost.key" -out "$state/localhost.crt" 2>/dev/null
    cp "$state/localhost.crt" /usr/local/share/ca-certificates/quabevan-localhost.crt
    update-ca-certificates >/dev/null 2>&1
    cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true
  fi
  echo 'IMAP_USERNAME:{PLAIN}IMAP_PASSWORD' > "$state/imap.passwd"
  mkdir -p "$state/mail" "$state/run"
  chown mail:mail "$state/mail"
  sed "s#STATE#$state#g" "$here/dovecot.conf" > "$state/dovecot.conf"
  dovecot -c "$state/dovecot.conf"
  wait_for 993
fi
