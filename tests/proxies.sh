#!/bin/bash
# Starts or stops the proxies that tests/ProxyTests.cs goes through, on 127.0.0.1:
# tinyproxy (HTTP CONNECT) on 18888, microsocks on 11080 and, with -u user -P pass, on 11081.
# The tests' echo server listens on 17007. Usage: bash tests/proxies.sh start|stop
dir=${TMPDIR:-/tmp}/miviNor-proxies
case "$1" in
start)
	mkdir -p "$dir"
	printf 'Port 18888\nListen 127.0.0.1\nAllow 127.0.0.1\nConnectPort 17007\nTimeout 60\nMaxClients 20\nLogLevel Error\n' > "$dir/tinyproxy.conf"
	tinyproxy -d -c "$dir/tinyproxy.conf" > "$dir/tinyproxy.log" 2>&1 & echo $! > "$dir/pids"
	microsocks -i 127.0.0.1 -p 11080 > "$dir/socks.log" 2>&1 & echo $! >> "$dir/pids"
	microsocks -i 127.0.0.1 -p 11081 -u user -P pass > "$dir/socks-auth.log" 2>&1 & echo $! >> "$dir/pids"
	sleep 1
	;;
stop)
	[ -f "$dir/pids" ] && kill $(cat "$dir/pids") 2>/dev/null
	rm -rf "$dir"
	;;
*)
	echo "usage: $0 start|stop" >&2
	exit 1
	;;
esac
