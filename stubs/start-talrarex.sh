#!/usr/bin/env bash
# Starts TalraRex under Mono with the stand-ins of stubs/ it needs: the Slack stand-in server, the
# vendor stand-in server, the Dropbox stand-in folder and the stand-in browser. The stand-ins stop
# when the program ends; their folders stay in $STANDIN_STATE. Arguments go to TalraRex.exe.
set -eu
root=$(cd "$(dirname "$0")/.." && pwd)
exe_dir="$root/001_TalraRex/bin/Debug/net48"
[ -f "$exe_dir/TalraRex.exe" ] || dotnet build "$root/TalraRex.slnx" -nologo -v q
state=${STANDIN_STATE:-/tmp/talrarex-standins}
slack_port=${SLACK_PORT:-8765}
vendor_port=${VENDOR_PORT:-8766}
mkdir -p "$state/dropbox" "$state/versions" "$state/store"
python3 "$root/stubs/slack_standin.py" "$root/stubs/slack_workspace.json" "$slack_port" > "$state/slack.log" 2>&1 &
slack=$!
python3 "$root/stubs/vendor_standin.py" "$vendor_port" "$state/versions" "$state/store" > "$state/vendor.log" 2>&1 &
vendor=$!
trap 'kill $slack $vendor 2>/dev/null' EXIT
export SLACK_URL="http://localhost:$slack_port"
export DEPLOY_URL="http://localhost:$vendor_port/deploy/talrarex"
export LOG_UPLOAD_URL="http://localhost:$vendor_port/xmlrpc.php"
export DROPBOX_STANDIN_DIR="$state/dropbox"
export STANDIN_BROWSER_LOG="$state/browser.log"
export PATH="$root/stubs/browser:$PATH" MONO_IOMAP=all
cd "$exe_dir"
if [ -n "${DISPLAY:-}" ]; then
    mono TalraRex.exe "$@"
else
    xvfb-run -a mono TalraRex.exe "$@"
fi
