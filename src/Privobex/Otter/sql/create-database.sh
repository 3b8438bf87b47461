#!/bin/sh
# Creates the Otter database on a MariaDB server from schema.sql and procedures.sql.
# Usage: create-database.sh DATABASE [mariadb client options...]
#   e.g. create-database.sh otter --host=127.0.0.1 --port=3306 --user=root
# The database must not exist yet. Then point the product at it, e.g.
#   OTTER_SQL_CONNECTION_STRING="Server=127.0.0.1;Port=3306;Database=otter;User ID=root;Password="
set -e
if [ -z "$1" ]; then
    echo "usage: $0 DATABASE [mariadb client options...]" >&2
    exit 2
fi
db="$1"
shift
here="$(cd "$(dirname "$0")" && pwd)"
mariadb "$@" -e "CREATE DATABASE \`$db\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci"
mariadb "$@" "$db" < "$here/schema.sql"
mariadb "$@" "$db" < "$here/procedures.sql"
