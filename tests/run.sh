#!/usr/bin/env bash
# Starts the site with start.sh, puts its own rows into the stand-in database and checks the page with curl.
cd "$(dirname "$0")/.."
passed=0 failed=0
check() { # name, expected, actual
    if [ "$2" == "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: expected [$2], got [$3]"; fi
}
stop() { kill $(cat run/fastcgi.pid run/nginx.pid /run/mysqld/mysqld.pid 2>/dev/null) 2>/dev/null; }
trap stop EXIT
rm -f App_Data/log.txt
./start.sh || { echo "0 passed, 1 failed"; exit 1; }
mariadb -u root surveillance -e "DELETE FROM tblSMBlocking;
    INSERT INTO tblSMBlocking VALUES (1, 12.5, 'Equity', 'Equity new', 1), (2, 7, 'Debt', 'Debt new', 2);"

url=http://127.0.0.1:8080/FrontEnd/SurveillanceMeasure.aspx
get() { curl -sS -G "$url" "$@"; }
for i in $(seq 60); do [ "$(curl -s -o /dev/null -w '%{http_code}' "$url")" == 200 ] && break; sleep 1; done

q='DBIP=127.0.0.1&DBName=surveillance&DBUID=odin&DBPWD=odin'
key=$(sed -n 's/.*key="WAVE_API_KEY" value="\([^"]*\)".*/\1/p' Web.config)
tdes() { printf %s "$1" | openssl enc -des-ede-ecb -K "$(printf %s "$2" | openssl md5 -r | cut -c1-32)" -a -A; }
rows=$'1~12.50~Equity~Equity new~\r\n2~7.00~Debt~Debt new~'
lastlog() { tail -n 1 App_Data/log.txt | grep -c 'Page_Load | .*Exception'; }

# The jobs: a plain, a base64 (type=1) and a TDES (type=2) query string, with the default separators.
check "plain query string" "$rows" "$(get --data "$q")"
check "type=1 base64" "$rows" "$(get -d type=1 --data-urlencode "enct=$(printf %s "$q" | base64 -w0)")"
check "type=2 TDES" "$rows" "$(get -d type=2 --data-urlencode "enct=$(tdes "$q" "$key")")"

# Separators from the request, and a Version at the newest row's.
check "colsep and rowsep" '1|12.50|Equity|Equity new|#2|7.00|Debt|Debt new|' \
    "$(get --data "$q" --data-urlencode 'colsep=|' --data-urlencode 'rowsep=#')"
check "Version 2 of 2" "" "$(get --data "$q&Version=2")"

# The log: each request with DBPWD masked, never the password.
for label in "1.Backworrd Compatible" "2.SurveillanceMeasureParameter" "3.SurveillanceMeasureParameter"; do
    check "log of $label" masked "$(grep -q "| $label | .*DBPWD=\*\*\*\*" App_Data/log.txt && echo masked)"
done
check "password not logged" 0 "$(grep -c 'DBPWD=odin' App_Data/log.txt)"

# Failures: an empty body and the exception in the log.
check "wrong TDES key" "" "$(get -d type=2 --data-urlencode "enct=$(tdes "$q" wrong-key)")"
check "wrong TDES key logged" 1 "$(lastlog)"
check "broken enct" "" "$(get -d type=1 -d 'enct=%25%25')"
check "broken enct logged" 1 "$(lastlog)"
check "DBIP not in DB_SERVERS (localhost, the same database)" "" "$(get --data "${q/127.0.0.1/localhost}")"

echo "$passed passed, $failed failed"
[ "$failed" == 0 ]
