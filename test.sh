#!/bin/bash
# Starts the API with start.sh, runs the tests against it, and stops what start.sh started.
ROOT="$(cd "$(dirname "$0")" && pwd)"
if ! "$ROOT/start.sh"; then
    "$ROOT/start.sh" stop
    exit 1
fi
dotnet test "$ROOT/tests/Jalredex.TicketingSystem.API.Tests/Jalredex.TicketingSystem.API.Tests.csproj"
status=$?
"$ROOT/start.sh" stop
exit $status
