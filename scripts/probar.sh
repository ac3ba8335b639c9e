#!/usr/bin/env bash
# Compila y prueba CoreObrorio: instala MariaDB donde falte (como root), lo arranca,
# carga el esquema ServidorCliente y corre las pruebas.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
service mariadb start
mariadb < src/BaseDatos/ServidorCliente.sql
dotnet test CoreObrorio.slnx
