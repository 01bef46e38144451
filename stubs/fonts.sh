#!/usr/bin/env bash
# Stand-in for the Windows fonts folder that SimpleFontResolver reads: Environment.SpecialFolder.Fonts,
# which .NET maps to $HOME/.fonts on Linux. The Microsoft files can't be had here, so this links
# Debian's metric-compatible Liberation faces there under the Windows file names. No font file is committed.
set -euo pipefail
dir=/usr/share/fonts/truetype/liberation
if [ ! -f "$dir/LiberationSans-Regular.ttf" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq fonts-liberation
fi
mkdir -p "$HOME/.fonts"
for pair in arial:Sans-Regular arialbd:Sans-Bold ariali:Sans-Italic arialbi:Sans-BoldItalic \
  times:Serif-Regular cour:Mono-Regular; do
  ln -sf "$dir/Liberation${pair#*:}.ttf" "$HOME/.fonts/${pair%%:*}.ttf"
done
