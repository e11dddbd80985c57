#!/usr/bin/env python3
"""Stand-in for the central admin server (and its licence server), for runs and tests on 127.0.0.1 only.

It takes the JSON that Starter.generateRequestJson posts to /api/video/ and answers {number, sign, error,
success} signed as Starter.getSign signs, from the request's own auth, equipment_system and data_type.
Every licence is refused. Each request is printed as one line: data_type, equipment_system, data.

Usage: admin_server.py PORT [--update FILE VERSION]
  --update: "update" is answered to update/ping from any other application_version, and FILE is served at
  /download/TalveTor-SecSOT-ASM-PP_Setup.msi.
"""
import hashlib
import html
import json
import random
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

UPDATE_FILE = "TalveTor-SecSOT-ASM-PP_Setup.msi"

settings = {}   # object_id -> equipment settings saved with application_data_set
channels = {}   # (object_id, equipment_system) -> data of the last get_channels
update = None   # (file, version)


def sign(auth, equipment_system, data_type, number):
    digit_sum = sum(int(digit) ** (i + 1) for i, digit in enumerate(str(number)))
    code = re.sub(r"\d", "", auth.get("activation_code") or "")
    text = f"{code}|{digit_sum}|{data_type}|{auth.get('object_id')}|{equipment_system}|video"
    return hashlib.md5(text.encode()).hexdigest()


def device_page(received):
    if received is None:
        return "<html><body><p>Данные каналов ещё не получены</p></body></html>"
    rows = "".join(f"<li>{html.escape(str((channel.get('data') or {}).get('Name', '')))}</li>"
                   for channel in received.values())
    return f"<html><body><ul>{rows}</ul></body></html>"


def answer(request):
    data_type = request.get("data_type")
    system = request.get("equipment_system") or ""
    object_id = (request.get("auth") or {}).get("object_id")
    data = request.get("data")
    error, success = "", "ok"
    if data_type in ("activation_check", "activation_save"):
        error, success = "Лицензия не активирована", ""
    elif data_type == "application_data_set":
        settings[object_id] = data
        success = json.dumps(data, ensure_ascii=False)
    elif data_type == "application_data_get":
        success = json.dumps(settings.get(object_id, {}), ensure_ascii=False)
    elif data_type == "object_device_get":
        success = device_page(channels.get((object_id, system)))
    elif data_type == "get_channels":
        channels[(object_id, system)] = data
    if data_type in ("update", "ping"):
        newer = update is not None and update[1] != request.get("application_version")
        success = "update" if newer else "latest"
    print(data_type, system, json.dumps(data, ensure_ascii=False), flush=True)
    number = random.randint(1000000, 1999999)
    return {"number": number, "sign": sign(request.get("auth") or {}, system, data_type, number),
            "error": error, "success": success}


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        request = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        body = json.dumps(answer(request), ensure_ascii=False).encode()
        self.send(200, body, "application/json; charset=UTF-8")

    def do_GET(self):
        if update is not None and self.path == "/download/" + UPDATE_FILE:
            with open(update[0], "rb") as package:
                self.send(200, package.read(), "application/octet-stream")
        else:
            self.send(404, b"", "text/plain")

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    if "--update" in sys.argv:
        at = sys.argv.index("--update")
        update = (sys.argv[at + 1], sys.argv[at + 2])
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    print("admin stand-in on port", sys.argv[1], flush=True)
    server.serve_forever()
