#!/usr/bin/env bash
# Builds the solution and runs the tests (./build.sh test) or an example host
# (./build.sh office SCRIPT | ./build.sh torsarix SCRIPT) under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
CFG=Debug
PKG=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
XUNIT="$PKG/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"

build() {
	gcc -shared -fPIC -o stubs/user32/libuser32.so stubs/user32/user32.c
	dotnet build VALNENEX.sln -c $CFG -nologo -v q
}

run_tests() {
	local total=0 failed=0 rc=0 out
	for dll in tests/*/bin/$CFG/net48/*.Tests.dll; do
		out=$(mktemp)
		xvfb-run -a mono "$XUNIT" "$dll" -parallel none -noshadow 2>&1 | tee "$out" || rc=1
		local line
		line=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$out" | tail -1 || true)
		if [ -z "$line" ]; then rc=1; failed=$((failed + 1)); else
			total=$((total + $(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")))
			failed=$((failed + $(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line") + $(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")))
		fi
		rm -f "$out"
	done
	echo "tests: $((total - failed)) passed, $failed failed"
	[ $rc -eq 0 ] && [ $failed -eq 0 ]
}

case "${1:-}" in
	test) build; run_tests ;;
	office)
		build
		RUN=$PWD/run/office; INI=$RUN/config/BMDNTCS/VALNENEXClient.ini
		mkdir -p "$(dirname "$INI")"
		[ -f "$INI" ] || sed "s#^ADDINS_ExeFile=.*#ADDINS_ExeFile=$PWD/stubs/ArchiveHost/bin/$CFG/net48/ArchiveHost.exe#" 001_VALNENEX/VALNENEXClient.ini > "$INI"
		SCRIPT=${2:--}; [ "$SCRIPT" = - ] || SCRIPT=$(realpath "$SCRIPT")
		cd "$RUN" && XDG_CONFIG_HOME="$RUN/config" ARCHIVEHOST_JOURNAL="$RUN/archive-journal.txt" \
			xvfb-run -a mono "$OLDPWD/examples/OfficeHost/bin/$CFG/net48/OfficeHost.exe" "$SCRIPT" ;;
	torsarix)
		build
		RUN=$PWD/run/torsarix; mkdir -p "$RUN/tmp"
		SCRIPT=${2:--}; [ "$SCRIPT" = - ] || SCRIPT=$(realpath "$SCRIPT")
		cd "$RUN" && TMPDIR="$RUN/tmp" mono "$OLDPWD/examples/TorsaRixHost/bin/$CFG/net48/TorsaRixHost.exe" "$SCRIPT" ;;
	*) echo "usage: ./build.sh test | office SCRIPT | torsarix SCRIPT" >&2; exit 2 ;;
esac
