#!/usr/bin/env python3
"""Stand-in for a Macroscop video server, for runs and tests on 127.0.0.1 only.

It answers what LibMacroscop reads, from a JSON data file ({"servers": …, "channels": [{"Id", "Disabled",
"status", …}]}), to Basic-authenticated GETs whose password is the MD5 hex of PASSWORD:
  /configure/servers/, /api/channels/, /api/channels/{Id}/, /api/channels/{Id}/status/,
  /event/: a chunked stream that stays open, one event object a chunk, a heartbeat every 3 seconds.
An event POSTed to /event/ (a JSON object) is sent on every open stream.

Usage: macroscop_server.py PORT LOGIN PASSWORD DATA_FILE
"""
import base64
import hashlib
import json
import queue
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HEARTBEAT = {"EventId": "e9e7a69c-7ee2-3fee-a530-9f8a88124fcc", "EventDescription": "heartbeat"}

streams = []
streams_lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def send(self, status, body=b"", headers=()):
        self.send_response(status)
        for name, value in headers:
            self.send_header(name, value)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def send_json(self, value):
        self.send(200, json.dumps(value, ensure_ascii=False).encode(), [("Content-Type", "application/json")])

    def authorized(self):
        expected = f"{LOGIN}:{hashlib.md5(PASSWORD.encode()).hexdigest()}".encode()
        if self.headers.get("Authorization") == "Basic " + base64.b64encode(expected).decode():
            return True
        self.send(401, headers=[("WWW-Authenticate", 'Basic realm="macroscop"')])
        return False

    def do_GET(self):
        if not self.authorized():
            return
        parts = [part for part in self.path.split("?")[0].split("/") if part]
        channels = {channel["Id"]: channel for channel in DATA["channels"]}
        if parts == ["configure", "servers"]:
            self.send_json(DATA["servers"])
        elif parts == ["api", "channels"]:
            self.send_json([{k: v for k, v in c.items() if k != "status"} for c in DATA["channels"]])
        elif len(parts) == 3 and parts[:2] == ["api", "channels"] and parts[2] in channels:
            self.send_json({k: v for k, v in channels[parts[2]].items() if k != "status"})
        elif len(parts) == 4 and parts[:2] == ["api", "channels"] and parts[2] in channels and parts[3] == "status":
            self.send_json(channels[parts[2]]["status"])
        elif parts == ["event"]:
            self.stream_events()
        else:
            self.send(404)

    def stream_events(self):
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Transfer-Encoding", "chunked")
        self.end_headers()
        events = queue.Queue()
        with streams_lock:
            streams.append(events)
        try:
            while True:
                try:
                    event = events.get(timeout=3)
                except queue.Empty:
                    event = HEARTBEAT
                chunk = json.dumps(event, ensure_ascii=False).encode() + b"\r\n"
                self.wfile.write(b"%x\r\n%s\r\n" % (len(chunk), chunk))
                self.wfile.flush()
        except OSError:
            pass
        finally:
            with streams_lock:
                streams.remove(events)
            self.close_connection = True

    def do_POST(self):
        event = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        with streams_lock:
            for events in streams:
                events.put(event)
            count = len(streams)
        self.send_json({"streams": count})

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    PORT, LOGIN, PASSWORD = int(sys.argv[1]), sys.argv[2], sys.argv[3]
    with open(sys.argv[4], encoding="utf-8") as data_file:
        DATA = json.load(data_file)
    server = ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
    server.daemon_threads = True
    print("macroscop stand-in on port", PORT, flush=True)
    server.serve_forever()
