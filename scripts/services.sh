#!/bin/bash
# Installs (as root, on Debian) and starts what the programs and tests need: MariaDB with kirin_res,
# the head office's FTP server on 127.0.0.2:21, CUPS with a PDF printer as the default kitchen printer.
set -e
cd "$(dirname "$0")/.."
PKGS="mono-complete libgdiplus xvfb xauth fonts-wqy-zenhei mariadb-server python3-pyftpdlib cups printer-driver-cups-pdf poppler-utils trayer"
if ! dpkg -s $PKGS >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $PKGS >/dev/null
fi

if ! mariadb-admin ping --silent 2>/dev/null; then
  mkdir -p /run/mysqld /var/log/mysql && chown mysql:mysql /run/mysqld /var/log/mysql
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  # Table names are matched without case, as on Windows: the code names SaleDayPayMent and saledaypayment.
  setsid nohup mysqld_safe --user=mysql --bind-address=127.0.0.1 --port=3306 --lower-case-table-names=1 \
    --log-error=/var/log/mysql/error.log >/dev/null 2>&1 </dev/null &
  until mariadb-admin ping --silent 2>/dev/null; do sleep 0.5; done
  mariadb -uroot -e "ALTER USER root@localhost IDENTIFIED VIA mysql_native_password USING PASSWORD('') OR unix_socket; FLUSH PRIVILEGES;"
fi
[ -n "$KEEP_DB" ] || mariadb -uroot < kirin_res.sql

FTP_ROOT=${FTP_ROOT:-/tmp/headoffice}
mkdir -p "$FTP_ROOT"
if ! (exec 3<>/dev/tcp/127.0.0.2/21) 2>/dev/null; then
  setsid nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.2 -p 21 -w -d "$FTP_ROOT" >/tmp/ftp.log 2>&1 </dev/null &
  until (exec 3<>/dev/tcp/127.0.0.2/21) 2>/dev/null; do sleep 0.3; done
fi

if ! lpstat -r 2>/dev/null | grep -q 'is running'; then
  cupsd
  until lpstat -r 2>/dev/null | grep -q 'is running'; do sleep 0.2; done
fi
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
