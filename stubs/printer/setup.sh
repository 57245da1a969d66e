#!/usr/bin/env bash
# Stand-in for the user's printer (a host these machines lack): Debian's CUPS with a cups-pdf
# queue "PDF" as the default printer. Every job becomes a PDF in /var/spool/cups-pdf/<user>/.
# Needs root and the packages cups and cups-pdf (.ci/run installs them). Starts cupsd when it is
# not running; idempotent and quiet. Under Mono, print preview hangs when no printer exists.
set -u
conf=/etc/cups/cups-pdf.conf
out='Out /var/spool/cups-pdf/${USER}'
grep -qxF "$out" "$conf" || sed -i "s|^Out .*|$out|" "$conf"
running() { [ "$(lpstat -r 2>/dev/null)" = "scheduler is running" ]; }
if ! running; then
  cupsd
  for i in $(seq 50); do running && break; sleep 0.1; done
fi
lpstat -v PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
[ "$(lpstat -d 2>/dev/null)" = "system default destination: PDF" ] || lpadmin -d PDF
