#!/usr/bin/env bash
# Weaves the example, then the woven program again, and checks what each prints.
cd "$(dirname "$0")"
dotnet build example -o out -v q && dotnet build FirstPlugin.Task -o out -v q || exit 1
expected=$'Hi Ann\nHello Postsharp!\nHi Bob\nHello Postsharp!\nDone'
passed=0 failed=0
weave() { mono out/PostSharp.exe out/$1.exe out/$2.exe && [ "$(mono out/$2.exe)" = "$expected" ] && passed=$((passed + 1)) || { echo "FAILED: weaving $1.exe"; failed=$((failed + 1)); }; }
weave Example Woven
weave Woven Woven2
echo "$passed passed, $failed failed"
[ $failed = 0 ]
