#!/usr/bin/env bash
# Starts the card service stand-in in the background (its log in card-service.log) and the app on
# the stand-in device in the foreground; the service ends when the app does.
cd "$(dirname "$0")/.." || exit 1
build=$(dotnet build Mirebex.sln --nologo -v q) || { echo "$build"; exit 1; }
dotnet stubs/CardService/bin/Debug/net10.0/CardService.dll > card-service.log &
service=$!
trap 'kill $service' EXIT
until grep -q listening card-service.log; do kill -0 $service 2>/dev/null || exit 1; sleep 0.2; done
dotnet launcher/bin/Debug/net10.0/Mirebex.Launcher.dll "$@"
