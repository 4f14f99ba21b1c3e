#!/usr/bin/env bash
# Makes test key material with openssl: a test certification centre (CA) and a user's key certificate, in a
# PKCS#12 key file that the app imports and signs with (signing library stand-in, stubs/euscp).
#
#   tests/make-key.sh <folder> <login> "<full name>" <password> [data.json]
#
# In <folder>: ca.key, ca.crt (the CA, made once per folder; its name is the first certification centre of the
# server stand-in's list), <login>.key (PKCS#8), <login>.crt, <login>.pfx (the key file, with the password),
# <login>.token (a USB token holding the key file, for $DM_HOME/usb.json). With data.json (the server stand-in's
# data), <folder>/data.json is that data with the CA's certificate and the user's certificate and Mobile ID key
# added, and
# <folder>/files links to the data's files folder: run the server with --data <folder>/data.json.
set -euo pipefail
folder=$1 login=$2 name=$3 password=$4 data=${5:-}
mkdir -p "$folder"
cd "$folder"

if [ ! -f ca.crt ]; then
    openssl req -x509 -utf8 -newkey ec -pkeyopt ec_paramgen_curve:prime256v1 -nodes -keyout ca.key -out ca.crt \
        -days 3650 -subj "/O=DM/CN=Тестовий ЦСК DM" -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
fi

openssl genpkey -algorithm EC -pkeyopt ec_paramgen_curve:prime256v1 -out "$login.key"
openssl req -new -utf8 -key "$login.key" -out "$login.csr" \
    -subj "/O=ТОВ «ДМ»/title=Начальник отдела/L=Київ/CN=$name/serialNumber=TINUA-1234567890/organizationIdentifier=NTRUA-12345678/emailAddress=$login@example.com"
printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,nonRepudiation\n' > "$login.ext"
openssl x509 -req -in "$login.csr" -CA ca.crt -CAkey ca.key -set_serial "0x$(openssl rand -hex 8)" -days 365 \
    -extfile "$login.ext" -out "$login.crt" 2>/dev/null
openssl pkcs12 -export -inkey "$login.key" -in "$login.crt" -certfile ca.crt -name "$name" \
    -passout "pass:$password" -out "$login.pfx"
rm -f "$login.csr" "$login.ext"

# A USB token: its device descriptor (vendor 03EB, product 9301) and then what it holds, the key file.
{ printf '\x12\x01\x00\x02\x00\x00\x00\x40\xeb\x03\x01\x93\x00\x01\x01\x02\x03\x01'; cat "$login.pfx"; } > "$login.token"

if [ -n "$data" ]; then
    certificate=$(openssl x509 -in "$login.crt" -outform DER | base64 -w0)
    key=$(openssl pkcs8 -topk8 -nocrypt -in "$login.key" -outform DER | base64 -w0)
    data=$(cd "$OLDPWD" && realpath "$data")
    [ -f data.json ] || cp "$data" data.json
    [ -e files ] || ln -s "$(dirname "$data")/files" files
    ca=$(openssl x509 -in ca.crt -outform DER | base64 -w0)
    sed -i "s|\"caCertificates\": \[\]|\"caCertificates\": [ \"$ca\" ]|" data.json
    sed -i "s|\"login\": \"$login\",|\"login\": \"$login\", \"certificate\": \"$certificate\", \"mobileIdKey\": \"$key\",|" data.json
fi
