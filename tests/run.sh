#!/usr/bin/env bash
# Builds everything and runs all tests under Mono in a virtual display, with the user's folders in a
# fresh temporary home and the stand-ins of stubs/ first on PATH; the services' addresses point at a
# closed local port unless a test starts a stand-in.
set -eu
cd "$(dirname "$0")/.."
dotnet build TalraRex.slnx -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
home=$(mktemp -d)
env -u XDG_CONFIG_HOME -u XDG_DATA_HOME -u DISPLAY HOME="$home" MONO_IOMAP=all \
    SLACK_URL=http://localhost:9 DEPLOY_URL=http://localhost:9/deploy LOG_UPLOAD_URL=http://localhost:9/xmlrpc.php PATH="$PWD/stubs/browser:$PATH" \
    xvfb-run -a mono "$runner" tests/TalraRex.Tests/bin/Debug/net48/TalraRex.Tests.dll -parallel none -noappdomain "$@"
