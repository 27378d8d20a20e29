#!/usr/bin/env python3
"""Stand-in for the CALBEZA licence server, which can't be had here. It always refuses.

Answers every POST (key, app, version, token) in the format _CALBEZA_License reads:
"name=value" lines, here valid=false and the reason. Usage: license_server.py [PORT] (8765).
Point the LicenseServer setting at http://127.0.0.1:PORT/v1/license.
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        key = form.get("key", [""])[0]
        reason = "Licence key '%s' is not valid for app %s." % (key, form.get("app", ["?"])[0])
        body = ("valid=false\nreason=%s\n" % reason).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Handler).serve_forever()
