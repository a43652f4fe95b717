#!/bin/sh
# Adds the raw CUPS queue $1 (default LabelCapture) whose backend appends the bytes of each job
# to the file $2 (default /tmp/<queue>.prn), so that a test can read what a printer would get.
# Run as root, with the cups and cups-client packages installed and cupsd running. Idempotent.
set -e
queue=${1:-LabelCapture}
out=${2:-/tmp/$queue.prn}
backend=/usr/lib/cups/backend/capture
cat > $backend <<'EOF'
#!/bin/sh
# CUPS backend: appends each job's bytes to the file named in the device URI (capture:<file>).
[ $# -eq 0 ] && { echo 'direct capture "Unknown" "Capture job bytes to a file"'; exit 0; }
out="${DEVICE_URI#capture:}"
if [ -n "$6" ]; then cat "$6" >> "$out"; else cat >> "$out"; fi
EOF
chmod 0700 $backend
lpadmin -p "$queue" -E -v "capture:$out" -m raw
