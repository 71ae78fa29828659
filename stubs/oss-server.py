#!/usr/bin/env python3
"""Stand-in for the OSS storage service: oss-server.py PORT ROOT.
Stores each PUT /bucket/key body under ROOT/bucket/key and serves GET of what it stored."""
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

ROOT = os.path.realpath(sys.argv[2])


class Handler(BaseHTTPRequestHandler):
    def target(self):
        path = os.path.realpath(os.path.join(ROOT, unquote(urlsplit(self.path).path).lstrip('/')))
        if not path.startswith(ROOT + os.sep):
            self.reply(400, b'bad path')
            return None
        return path

    def reply(self, code, body=b''):
        self.send_response(code)
        self.send_header('Content-Length', str(len(body)))
        self.send_header('Connection', 'close')
        self.end_headers()
        self.wfile.write(body)

    def do_PUT(self):
        path = self.target()
        if path:
            data = self.rfile.read(int(self.headers.get('Content-Length', 0)))
            os.makedirs(os.path.dirname(path), exist_ok=True)
            with open(path, 'wb') as f:
                f.write(data)
            self.reply(200)

    def do_GET(self):
        path = self.target()
        if path:
            if os.path.isfile(path):
                with open(path, 'rb') as f:
                    self.reply(200, f.read())
            else:
                self.reply(404, b'not found')


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
