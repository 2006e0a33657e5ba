#!/usr/bin/env bash
# Makes the sample keys for the USB-key stand-in libZySESeal.so (layout in keystore.c), with openssl:
#   <target>/ca/            this project's sample CA (SM2): ca.pem, ca.cer (DER), ca.key, copied from the optional
#                           arguments <ca.pem> <ca.key>, else from sample-ca/ beside this script, else kept when it
#                           exists, else made
#   <target>/sm2user/       a user key with an SM2 certificate issued by the sample CA, its private key and a seal
#                           (made by make_sample_seal.cs with the project's own seal code, from the build in bin/)
#   <target>/rsauser/       a user key with an RSA certificate (self-signed)
#   <target>/sealmaker/     a seal-making card (file 17) with an SM2 certificate issued by the sample CA
#   <target>/gacard/        a GA e-seal card for libElectronicSeal.so (layout in ElectronicSeal.c) with an SM2 certificate
#                           issued by the sample CA; its seal picture is drawn by make_sample_seal.cs
#   <target>/pfx/           the two user pairs as PFX files (password 12345678), for importing into a key
# Every key's user PIN and administrator PIN is 12345678 (6 tries). No key holds a registration (file 15),
# a secret (file 12) or a seal-making authorization (file 16).
# Use: ZYSESEAL_KEYS=<target> for all three keys, ZYSESEAL_KEYS=<target>/sm2user for the single SM2 key;
# ELECTRONICSEAL_CARD=<target>/gacard for the card (PIN 12345678).
set -euo pipefail
target="${1:?usage: make_sample_keys.sh <target folder> [<ca.pem> <ca.key>]}"
mkdir -p "$target/ca" "$target/pfx"
ca="$target/ca"
here="$(cd "$(dirname "$0")" && pwd)"
if [ $# -ge 3 ]; then
    cp "$2" "$ca/ca.pem"
    cp "$3" "$ca/ca.key"
elif [ -f "$here/sample-ca/ca.pem" ] && [ -f "$here/sample-ca/ca.key" ]; then
    cp "$here/sample-ca/ca.pem" "$here/sample-ca/ca.key" "$ca/"
elif [ ! -f "$ca/ca.pem" ] || [ ! -f "$ca/ca.key" ]; then
    openssl genpkey -algorithm EC -pkeyopt ec_paramgen_curve:SM2 -out "$ca/ca.key"
    openssl req -x509 -new -key "$ca/ca.key" -sm3 -sigopt distid:1234567812345678 -days 3650 \
        -subj "/C=CN/O=Security sample/CN=Security Sample SM2 CA" -addext "basicConstraints=critical,CA:TRUE" \
        -addext "keyUsage=critical,keyCertSign,cRLSign" -out "$ca/ca.pem"
fi
openssl x509 -in "$ca/ca.pem" -outform DER -out "$ca/ca.cer"
tmp="$(mktemp -d)"
trap 'rm -rf "$tmp"' EXIT
printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,nonRepudiation\nsubjectKeyIdentifier=hash\nauthorityKeyIdentifier=keyid\n' > "$tmp/user.ext"

# key <folder> <csp> <device> <serial>: key.ini and an empty file store
key() {
    rm -rf "${target:?}/$1"
    mkdir -p "$target/$1/containers" "$target/$1/files"
    cat > "$target/$1/key.ini" <<EOF
csp=$2
device=$3
serial=$4
app=SealApp
userpin=12345678
usermaxretries=6
userretries=6
adminpin=12345678
adminmaxretries=6
adminretries=6
EOF
}

# sm2pair <folder> <subject>: an SM2 key and its certificate from the sample CA, as sign.key and sign.cer
sm2pair() {
    local dir="$1"
    mkdir -p "$dir"
    openssl genpkey -algorithm EC -pkeyopt ec_paramgen_curve:SM2 -out "$dir/sign.key"
    openssl req -new -key "$dir/sign.key" -sm3 -sigopt distid:1234567812345678 -subj "$2" -out "$tmp/req.csr"
    openssl x509 -req -in "$tmp/req.csr" -CA "$ca/ca.pem" -CAkey "$ca/ca.key" -set_serial "0x$(openssl rand -hex 8)" \
        -sm3 -sigopt distid:1234567812345678 -vfyopt distid:1234567812345678 -days 1825 -extfile "$tmp/user.ext" \
        -outform DER -out "$dir/sign.cer" 2>/dev/null
}

key sm2user "Longmai mToken GM3000 CSP V1.1" "SimKey-SM2-User" "SIMKEY0000000001"
sm2pair "$target/sm2user/containers/user-sm2" "/C=CN/O=Security sample/CN=Sample SM2 User"

key rsauser "Zhong Tian CSP V1.1" "SimKey-RSA-User" "SIMKEY0000000002"
rsa="$target/rsauser/containers/user-rsa"
mkdir -p "$rsa"
# Mono's certificate store (merge signing takes the key from there) drops an RSA private key whose private exponent
# is shorter than the modulus, so such a key is drawn again
while
    openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 1825 -subj "/C=CN/O=Security sample/CN=Sample RSA User" \
        -keyout "$rsa/sign.key" -outform DER -out "$rsa/sign.cer" 2>/dev/null
    d="$(openssl rsa -in "$rsa/sign.key" -noout -text | awk '/^privateExponent/{f=1;next} /^[a-z]/{f=0} f{gsub(/[ :]/,"");printf "%s",$0}')"
    d="${d#00}"
    [ ${#d} -lt 512 ]
do :; done

key sealmaker "HNCA-HaiTai Cryptographic Service Provider" "SimKey-SealMaker" "SIMKEY0000000003"
sm2pair "$target/sealmaker/containers/sealmaker-sm2" "/C=CN/O=Security sample/CN=Sample Seal Maker"
printf 'seal-making card' > "$target/sealmaker/files/17"

rm -rf "${target:?}/gacard"
sm2pair "$target/gacard" "/C=CN/O=Security sample/CN=Sample GA Seal Card"
mkdir -p "$target/gacard/ext"
head -c 10001 /dev/zero > "$target/gacard/ext/2"  # byte 10000 of file 2: 1 when the card signs a digest
cat > "$target/gacard/key.ini" <<EOF
uid=GA3SIM0000000001
pin=12345678
pinmaxretries=6
pinretries=6
pinboard=0
view=0
sealid=110100000001
sealname=示例公司合同专用章
sealtype=02
sealserial=1101000000010001
sealspec=40/40
productdate=20260101
approvaldate=20260101
usercompany=示例公司
approvalcompany=示例市公安局
socialcredit=91110100000000001X
personname=张三
EOF

for user in sm2 rsa; do
    dir="$target/${user}user/containers/user-$user"
    openssl x509 -inform DER -in "$dir/sign.cer" -out "$tmp/cert.pem"
    openssl pkcs12 -export -inkey "$dir/sign.key" -in "$tmp/cert.pem" -passout pass:12345678 -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out "$target/pfx/${user}user.pfx"
done
echo "sample keys made in $target (PIN 12345678)"

# The seal on the SM2 user key, made with the project's own seal code from the build in bin/
keys="$(cd "$target" && pwd)"
(cd "$here/../../bin" && MONO_IOMAP=all ZYSESEAL_KEYS="$keys" csharp -r:System.Drawing -r:Newtonsoft.Json.dll \
    -r:Zalriza.License.dll -r:Zalriza.SESeal.dll -r:Zalriza.Common.dll "$here/make_sample_seal.cs" >/dev/null)
