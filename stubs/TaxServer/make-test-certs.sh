#!/bin/bash
# Stand-in test setup, not the tax authority's: makes a test CA, an HTTPS certificate for
# 127.0.0.1/localhost and a client certificate for the stand-in TaxServer, and trusts the CA
# system-wide (Debian's ca-certificates-mono hook copies it into Mono's store). Needs root.
# Usage: make-test-certs.sh [DIR]   (default: certs/ beside this script; kept if already made)
set -e
DIR=${1:-$(dirname "$(readlink -f "$0")")/certs}
mkdir -p "$DIR" && cd "$DIR"
if [ ! -f client.pfx ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=SAPro Test CA $(date +%s)" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
    -keyout ca.key -out ca.crt 2>/dev/null
  sign() { # name subject extensions
    openssl req -newkey rsa:2048 -nodes -subj "$2" -keyout "$1.key" -out "$1.csr" 2>/dev/null
    printf "%s\n" "$3" > "$1.ext"
    # The serial starts with a nonzero hex digit: Mono's store does not find the key of a certificate whose serial starts with 0.
    openssl x509 -req -in "$1.csr" -CA ca.crt -CAkey ca.key -set_serial "0x1$(openssl rand -hex 16 | cut -c2-)" -days 3650 -sha256 \
      -extfile "$1.ext" -out "$1.crt" 2>/dev/null
    openssl pkcs12 -export -legacy -passout pass: -inkey "$1.key" -in "$1.crt" -certfile ca.crt -out "$1.pfx"
    rm "$1.csr" "$1.ext"
  }
  # Mono matches the host 127.0.0.1 against the CN and DNS names only, so both carry it too.
  sign server "/CN=127.0.0.1" "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost
extendedKeyUsage=serverAuth
keyUsage=critical,digitalSignature,keyEncipherment"
  sign client "/CN=SAPro Test Client/O=SAPro Test" "extendedKeyUsage=clientAuth
keyUsage=critical,digitalSignature,keyEncipherment"
fi
TRUSTED=/usr/local/share/ca-certificates/sapro-test-ca-$(openssl x509 -in ca.crt -noout -hash).crt
if ! cmp -s ca.crt "$TRUSTED"; then
  cp ca.crt "$TRUSTED"
  update-ca-certificates >/dev/null
fi
echo "$DIR"
