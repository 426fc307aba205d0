#!/usr/bin/env bash
# Builds everything, starts the tour webservice stand-in in the background (unless one already runs
# on the port), starts the app on the phone stand-in in this terminal, and stops the webservice it
# started when the app ends.
set -e
cd "$(dirname "$0")"
dotnet build BRARERIX.slnx --nologo -v q
port=${TOUR_PORT:-8000}
if ! (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    dotnet stubs/TourService/bin/Debug/net10.0/TourService.dll "$port" > tourservice.log 2>&1 &
    service=$!
    trap 'kill $service' EXIT
    sleep 1
fi
export TOUR_API="http://127.0.0.1:$port/api/"
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
