# Stand-in for the threshold plot that handCalibration runs after saving (a renderer, not rebuilt).
# It reads json_calibration.json and the raw samples (jsonOpen.json, jsonPS.json, jsonTap.json) in
# the folder that json_config.json, beside this script, names as jsonCalibrationPath, and prints
# the thresholds and how many samples each file holds.
import json
import os

here = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(here, "json_config.json")) as f:
    folder = json.load(f)["jsonCalibrationPath"]
with open(os.path.join(folder, "json_calibration.json")) as f:
    thresholds = json.load(f)
print("thresholds: " + ", ".join(f"{k} {v}" for k, v in thresholds.items()))
for name in ("jsonOpen.json", "jsonPS.json", "jsonTap.json"):
    path = os.path.join(folder, name)
    if os.path.isfile(path):
        with open(path) as f:
            print(f"{name}: {len(json.load(f)['data'])} samples")
