#!/usr/bin/env python3
"""Checks StreamingAssets/I2Languages.csv against the terms the game's code names (run from the repository's root).

Terms: the ScriptLocalization accessors, the "tio_..." literals handed to GetTranslation (a ternary's too), the
arrays of terms it is handed by index (CharacterStatObject's stat names), and the ability upgrade terms that
AbilityUpgradeTierObject builds. A caller's GetTranslation("term", p0, p1...) fills {0}, {1}...: the English must
hold each of them. Prints what is missing or short of a parameter; exits 1 if anything is.
"""
import csv, os, re, sys

src = {}
for d, _, fs in os.walk("src"):
    for f in fs:
        if f.endswith(".cs"):
            src[os.path.join(d, f)] = open(os.path.join(d, f), encoding="utf-8", errors="replace").read()
code = "\n".join(src.values())

def args(text, start):   # the top-level arguments of the call whose '(' is just before start
    out, depth, cur, i, quoted = [], 0, "", start, False
    while i < len(text):
        c = text[i]
        if quoted: quoted = c != '"' or text[i - 1] == "\\"
        elif c == '"': quoted = True
        elif c in "([{": depth += 1
        elif c in ")]}":
            if depth == 0: return out + [cur.strip()]
            depth -= 1
        elif c == "," and depth == 0: out, cur = out + [cur.strip()], ""; i += 1; continue
        cur += c; i += 1
    return out

terms, params = set(), {}
for text in src.values():
    if "partial class ScriptLocalization" in text:
        terms |= {a or b for a, b in re.findall(r'GetTranslation\s*\(\s*(?:"(\w+)"|nameof\s*\(\s*(\w+))', text)}
        continue
    for m in re.finditer(r"GetTranslation\s*\(", text):
        a = args(text, m.end())
        named = re.findall(r'"(tio_\w+)"', a[0])
        terms |= set(named)
        filled = len([x for x in a[1:] if not re.match(r"(true|false|null|0)$", x)])
        for t in named: params[t] = max(params.get(t, 0), filled)
        array = re.match(r"([\w.]*?)(\w+)\s*\[", a[0])
        if array:
            decl = re.search(r"\b" + array.group(2) + r"\s*=\s*new\s+string\s*\[\s*\]\s*\{([^}]*)\}", code)
            terms |= set(re.findall(r'"(tio_\w+)"', decl.group(1))) if decl else set()

# tio_upgrade_<ClassName><ability's IdName><tier>_<index>Name/Description/Tooltip, for each skill a player class adds
ids = dict(re.findall(r'class\s+(Ability\w+)\b(?:(?!\bclass\s).)*?\bIdName\s*=\s*"(\w+)"', code, re.S))
tiers = [int(n) for n in re.search(r"NODES_PER_TIER\s*=\s*\{([^}]*)\}", code).group(1).split(",")]
for body in (b for text in src.values() for b in re.split(r"\bclass\s+(?=\w+\s*:)", text)[1:]):
    name = re.match(r"\w+\s*:\s*PlayerBaseClass\b", body) and re.search(r'\bClassName\s*=\s*"(\w+)"', body)
    for ability in set(re.findall(r"new\s+(Ability\w+)\s*\(", body)) if name else ():
        terms |= {"tio_upgrade_%s%s%d_%d%s" % (name.group(1), ids[ability], t, i, part) for t, n in enumerate(tiers)
                  for i in range(n) for part in ("Name", "Description", "Tooltip")}

english = {row[0]: row[1] for row in csv.reader(open("StreamingAssets/I2Languages.csv", encoding="utf-8")) if len(row) > 1}
bad = sorted("missing: " + t for t in terms if t not in english)
bad += sorted("no {%d}: %s = %s" % (i, t, english[t]) for t, n in params.items() if t in english
              for i in range(n) if "{%d}" % i not in english[t])
print("\n".join(bad) or "%d terms, all in I2Languages.csv" % len(terms))
sys.exit(1 if bad else 0)
