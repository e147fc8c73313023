#!/bin/bash
# Builds both parts and runs the tests, which serve each part with serve.sh on a fresh data folder.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo 001_galdeVel/src/galdeVel.csproj
dotnet build -v q -nologo 002_galdeVel/src/galdeVel.csproj
dotnet test tests/galdeVel.Tests.csproj
