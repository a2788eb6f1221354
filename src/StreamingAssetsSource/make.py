#!/usr/bin/env python3
"""Makes the files of src/StreamingAssets that are not plain text, from the plain files beside this
script: the two databases (coding.db, PLLog.db) by running their SQL update scripts on an empty
database, the stage-images and level-details zips, and the checksum files that go with the zips.
Run by the build (src/Game.csproj)."""
import hashlib, os, sqlite3, zipfile

here = os.path.dirname(os.path.abspath(__file__))
out = os.path.join(os.path.dirname(here), "StreamingAssets")


def md5(path):
    with open(path, "rb") as f:
        return hashlib.md5(f.read()).hexdigest()


def make_db(name):
    folder = os.path.join(out, "LocalDBUpdateSql", name)
    scripts = sorted(os.listdir(folder), key=lambda s: int(s.split("_")[2]))
    path = os.path.join(out, name)
    if os.path.exists(path):
        os.remove(path)
    db = sqlite3.connect(path)
    for script in scripts:
        with open(os.path.join(folder, script)) as f:
            db.executescript(f.read())
    db.execute("PRAGMA user_version = %d" % len(scripts))
    db.commit()
    db.close()


def make_zip(name, source):
    with zipfile.ZipFile(os.path.join(out, name), "w", zipfile.ZIP_DEFLATED) as z:
        for root, dirs, files in os.walk(source):
            rel = os.path.relpath(root, source)
            if rel != ".":
                z.write(root, rel + "/")
            for f in sorted(files):
                z.write(os.path.join(root, f), os.path.normpath(os.path.join(rel, f)))


make_db("coding.db")
make_db("PLLog.db")
stage_images = os.path.join(here, "stage_images")
level_details = os.path.join(here, "level_details")
make_zip("stage_images.zip", stage_images)
make_zip("level_details.zip", level_details)
with open(os.path.join(out, "stage_images_checksum"), "w") as f:
    f.write(md5(os.path.join(out, "stage_images.zip")) + "\n")
files = sorted(os.listdir(level_details))
with open(os.path.join(out, "level_details_leveldetails_checksum"), "w") as f:
    for name in files:
        if name.startswith("levelstage_"):
            f.write(name + "||" + md5(os.path.join(level_details, name)) + "\n")
with open(os.path.join(out, "level_details_questionsbystage_checksum"), "w") as f:
    for name in files:
        if name.startswith("question_"):
            f.write(name + "||" + md5(os.path.join(level_details, name)) + "\n")
