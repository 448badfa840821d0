#!/usr/bin/env bash
# ./build.sh test            installs what is missing, builds every project, runs all tests
# ./build.sh host FOLDER     starts the host example on a solution folder (commands on stdin)
set -euo pipefail
cd "$(dirname "$0")"

install_missing() {
  local missing=()
  command -v ps >/dev/null || missing+=(procps)
  command -v mono >/dev/null || missing+=(mono-devel)
  if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
  fi
}

case "${1:-test}" in
  test)
    install_missing
    output=$(mktemp)
    trap 'rm -f "$output"' EXIT
    dotnet build All.sln -nologo -v q -clp:ErrorsOnly
    dotnet test tests/Tests.csproj --no-build -nologo -v q --logger "console;verbosity=normal" | tee "$output"
    # part 019 (net48) runs under Mono; its summary line reads "Tests019  Total: N, Errors: N, Failed: N, Skipped: N"
    dotnet build tests/Part019/Tests019.csproj -nologo -v q -clp:ErrorsOnly
    mono "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/Part019/bin/Debug/net48/Tests019.dll | tee -a "$output"
    awk '$1 == "Passed:" { p += $2 } $1 == "Failed:" { f += $2 }
      $2 == "Total:" { p += $3 - $5 - $7 - $9; f += $5 + $7 }
      END { printf "%d passed, %d failed\n", p, f }' "$output"
    ;;
  host)
    shift
    dotnet build host/Host.csproj -nologo -v q -clp:ErrorsOnly
    dotnet run --project host/Host.csproj --no-build -- "$@"
    ;;
  *)
    echo "usage: ./build.sh test | ./build.sh host FOLDER" >&2
    exit 2
    ;;
esac
