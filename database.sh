#!/usr/bin/env bash
# Installs MariaDB when it is absent, starts it, creates the application user store/store and loads
# schema.sql. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid mysqld_safe >/dev/null 2>&1 < /dev/null &
  for _ in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb < schema.sql
mariadb <<'SQL'
CREATE USER IF NOT EXISTS 'store'@'localhost' IDENTIFIED BY 'store';
CREATE USER IF NOT EXISTS 'store'@'127.0.0.1' IDENTIFIED BY 'store';
GRANT ALL ON wxxd.* TO 'store'@'localhost', 'store'@'127.0.0.1';
GRANT ALL ON bxx.* TO 'store'@'localhost', 'store'@'127.0.0.1';
GRANT ALL ON erp.* TO 'store'@'localhost', 'store'@'127.0.0.1';
GRANT ALL ON weidian.* TO 'store'@'localhost', 'store'@'127.0.0.1';
SQL
echo "MariaDB ready: schema loaded, user store"
