#!/usr/bin/env bash
# Stand-in network for the display stand-ins (stubs/display.py): a client namespace idc-client
# (bridge 10.230.1.1/24) and two display namespaces, idc-disp1 (10.230.1.11) and idc-disp2
# (10.230.1.12), joined to it by veth pairs. Display 1's serial side is linked by socat to a
# pty at /dev/ttyUSB0. LAN searches run only inside idc-client.
#   up        set it all up          down      take it all down
#   exec CMD  run CMD in idc-client with the pty shim preloaded and DISP1_IP / DISP2_IP set
#   test      build, set up, run every test in idc-client under Xvfb, take down
set -eu
here=$(cd "$(dirname "$0")" && pwd)
run=/tmp/idc-stubs
case "${1:-}" in
up)
  "$0" down >/dev/null 2>&1 || true
  mkdir -p "$run"
  gcc -shared -fPIC -O2 -o "$run/ptyshim.so" "$here/ptyshim.c" -ldl
  ip netns add idc-client
  ip -n idc-client link set lo up
  ip -n idc-client link add br0 type bridge
  ip -n idc-client addr add 10.230.1.1/24 dev br0
  ip -n idc-client link set br0 up
  for n in 1 2; do
    ip netns add idc-disp$n
    ip -n idc-disp$n link set lo up
    ip link add idc-v$n netns idc-client type veth peer name eth0 netns idc-disp$n
    ip -n idc-client link set idc-v$n master br0 up
    ip -n idc-disp$n addr add 10.230.1.1$n/24 dev eth0
    ip -n idc-disp$n link set eth0 up
    (cd "$here" && exec ip netns exec idc-disp$n python3 display.py display$n.json) >"$run/display$n.log" 2>&1 &
    echo $! >"$run/display$n.pid"
  done
  for i in $(seq 50); do grep -q ready "$run/display1.log" "$run/display2.log" 2>/dev/null && \
    [ "$(grep -l ready "$run"/display*.log | wc -l)" = 2 ] && break; sleep 0.1; done
  ip netns exec idc-client socat PTY,link=/dev/ttyUSB0,raw,echo=0 TCP:10.230.1.11:10009,retry=50,interval=0.1 \
    >"$run/socat.log" 2>&1 &
  echo $! >"$run/socat.pid"
  for i in $(seq 50); do [ -e /dev/ttyUSB0 ] && break; sleep 0.1; done
  # Holds the pty's far end open, so the link stays when a program closes and reopens the port.
  sleep infinity 3<>/dev/ttyUSB0 &
  echo $! >"$run/hold.pid"
  ;;
down)
  set +e
  for p in hold socat display1 display2; do
    [ -f "$run/$p.pid" ] && { pkill -P "$(cat "$run/$p.pid")" 2>/dev/null; kill "$(cat "$run/$p.pid")" 2>/dev/null; rm -f "$run/$p.pid"; }
  done
  for ns in idc-disp1 idc-disp2 idc-client; do ip netns pids $ns 2>/dev/null | xargs -r kill 2>/dev/null; ip netns del $ns 2>/dev/null; done
  rm -f /dev/ttyUSB0
  true
  ;;
exec)
  shift
  exec ip netns exec idc-client env LD_PRELOAD="$run/ptyshim.so" DISP1_IP=10.230.1.11 DISP2_IP=10.230.1.12 \
    MONO_IOMAP=all "$@"
  ;;
test)
  cd "$here/.."
  dotnet build DisplayTools.sln
  "$0" up
  trap '"$0" down' EXIT
  "$0" exec xvfb-run -a dotnet test tests/Tests.csproj --no-build
  ;;
*)
  echo "usage: $0 up|down|exec CMD...|test" >&2; exit 2 ;;
esac
