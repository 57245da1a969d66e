#!/usr/bin/env bash
# Starts Valdevia or Downloader under Mono with the device stand-in (stubs/ftd2xx).
#   bash run.sh valdevia [file.snr]
#   bash run.sh downloader <hex device type> <serial> [password]
# Builds first when a program is missing or older than its sources, builds the stand-in and puts
# it beside both programs, sets up the printer stand-in, and starts Xvfb only when DISPLAY is unset.
set -u
here=$PWD
cd "$(dirname "$0")"
root=$PWD
out=$root/Valdevia/bin/Debug/net48
plugin=$out/Plugins/Downloader/0.5.2
case "${1:-}" in
  valdevia) exe=$out/Valdevia.exe ;;
  downloader) exe=$plugin/Downloader.exe ;;
  *) echo "usage: bash run.sh valdevia [file] | bash run.sh downloader <hex device type> <serial> [password]"; exit 2 ;;
esac
shift
stamp=$out/.built
if [ ! -f "$stamp" ] || [ ! -f "$out/Valdevia.exe" ] || [ ! -f "$plugin/Downloader.exe" ] || \
   [ -n "$(find Dormelia PluginInterface ObdaLin GP1Legacy Valdevia Downloader -path '*/bin' -prune -o -path '*/obj' -prune -o -type f -newer "$stamp" -print -quit)" ]; then
  dotnet build Valdevia.sln -c Debug -nologo -v q || exit 1
  touch "$stamp"
fi
so=stubs/ftd2xx/libFTD2XX.so
if [ ! -f $so ] || [ stubs/ftd2xx/ftd2xx.c -nt $so ]; then
  gcc -shared -fPIC -fvisibility=hidden -O2 -Wall -o $so stubs/ftd2xx/ftd2xx.c -lpthread -lm || exit 1
fi
cp -u $so "$out/" && cp -u $so "$plugin/"
[ -f stubs/printer/setup.sh ] && bash stubs/printer/setup.sh
# A file named on the command line is taken from where the user stands.
args=()
for a in "$@"; do
  if [ "$exe" = "$out/Valdevia.exe" ] && [ "${a#/}" = "$a" ] && [ -e "$here/$a" ]; then a=$here/$a; fi
  args+=("$a")
done
cd "$(dirname "$exe")"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe" "${args[@]}"
fi
exec mono "$exe" "${args[@]}"
