#!/bin/sh
# Starts a local OpenLDAP directory (Debian's slapd) on 127.0.0.1:${LDAP_PORT:-3890} holding the
# sample users of sample-users.ldif, for trying DalrafenADSynch and for its tests.
# Needs: apt-get install -y slapd ldap-utils (DEBIAN_FRONTEND=noninteractive).
# Stop it with: kill $(cat ${LDAP_WORK:-/tmp/dalrafen-slapd}/slapd.pid)
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
PORT=${LDAP_PORT:-3890}
WORK=${LDAP_WORK:-/tmp/dalrafen-slapd}

if [ -f "$WORK/slapd.pid" ] && kill -0 "$(cat "$WORK/slapd.pid")" 2>/dev/null; then
    echo "slapd already runs on 127.0.0.1:$PORT"
    exit 0
fi
rm -rf "$WORK"
mkdir -p "$WORK/db"
cat > "$WORK/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
pidfile $WORK/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=dalrafen,dc=example"
rootdn "cn=admin,dc=dalrafen,dc=example"
rootpw secret
directory $WORK/db
access to * by * read
CONF
slapadd -f "$WORK/slapd.conf" -l "$HERE/sample-users.ldif"
slapd -f "$WORK/slapd.conf" -h "ldap://127.0.0.1:$PORT/"
for i in 1 2 3 4 5 6 7 8 9 10; do
    ldapsearch -x -H "ldap://127.0.0.1:$PORT/" -b "dc=dalrafen,dc=example" -s base >/dev/null 2>&1 && break
    sleep 1
done
echo "slapd runs on 127.0.0.1:$PORT (base dc=dalrafen,dc=example)"
