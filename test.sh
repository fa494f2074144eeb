#!/usr/bin/env bash
# Builds and starts FreightApp, loads the schema afresh, runs the tests over HTTP and stops what it started.
set -e
cd "$(dirname "$0")"
./start.sh
mysql freight < src/App_Data/schema.sql
set +e
dotnet test tests/FreightApp.Tests
rc=$?
./start.sh stop
exit $rc
