#!/bin/bash
# Builds PoshService and drives the real PoshService.exe through mono-service, as the README does.
cd "$(dirname "$0")/.." && dotnet build src -nologo -v q >/dev/null || exit 1
exe=$PWD/src/bin/Debug/net48/PoshService.exe
passed=0; failed=0; dirs=()
trap 'for d in "${dirs[@]}"; do [ -f "$d/service.lock" ] && kill "$(cat "$d/service.lock")"; rm -rf "$d"; done' EXIT

check() # name, condition
{
    if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi
}

wait_for() # condition, polled for up to 30 seconds
{
    for _ in $(seq 150); do eval "$1" && return 0; sleep 0.2; done; return 1
}

start() # starts the service in $dir, a fresh working folder made by the caller
{
    dirs+=("$dir")
    (cd "$dir" && MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:events mono-service -l:service.lock "$exe")
    wait_for '[ -s "$dir/service.lock" ]' && pid=$(cat "$dir/service.lock")
}

# a. Start, log the running temperature, stop.
dir=$(mktemp -d); mkdir -p "$dir/C:/Temp"; log="$dir/C:/Temp/PoshWeatherService.log"; start
lines() { cat "$log" 2>/dev/null | wc -l; }
check "three lines are logged" 'wait_for "[ \$(lines) -ge 3 ]"'
check "each line reads HH:mm - current temperature is N C" \
    '! grep -qvE "^[0-9]{2}:[0-9]{2} - current temperature is -?[0-9]+ C$" "$log"'
check "the temperature starts at 21 and moves by -4 to 3 a tick" \
    'awk "{ t = \$(NF - 1); d = t - (NR == 1 ? 21 : p); if (d < -4 || d > 3) exit 1; p = t }" "$log"'
kill "$pid"
check "the service ends when stopped" 'wait_for "! kill -0 $pid 2>/dev/null"'
count=$(lines); sleep 5
check "no line is logged after the stop" '[ "$(lines)" = "$count" ]'

# b. A failed write is reported to the event log.
dir=$(mktemp -d); start
entry() { grep -l "^Source: Service1$" "$dir"/events/Application/*.log 2>/dev/null | head -1; }
check "an event entry is written" 'wait_for "[ -n \"\$(entry)\" ]"'
e=$(entry)
check "the entry is an Error with event ID 1000 and the failure's message" \
    '[ -n "$e" ] && grep -qx "InstanceID: 1000" "$e" && grep -qx "EntryType: 1" "$e" &&
     grep -q "^Error during Posh Weather Service operations (" "$e"'
check "no log file is made" '[ -z "$(find "$dir" -name "*PoshWeatherService.log")" ]'

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
