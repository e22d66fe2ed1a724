#!/usr/bin/env bash
# Builds everything and runs the tests under Xvfb (they start stubs/SqlServer themselves);
# ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build SQLSrvGUI.slnx -c Release -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xml=$(mktemp)
xvfb-run -a mono "$runner" tests/SQLSrvGUI.Tests/bin/Release/net48/SQLSrvGUI.Tests.dll -parallel none -xml "$xml" "$@"
python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    passed, failed = int(a.get("passed")), int(a.get("failed")) + int(a.get("errors", 0))
except Exception:
    passed, failed = 0, 1
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or not passed else 0)
PY
