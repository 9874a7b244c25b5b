# Stand-in for the game's content server (its web storage): serves the files under stubs/content on 127.0.0.1.
# Run the game with http_proxy pointing here; a proxied request (GET http://host/path) and a plain one (GET /path)
# are both answered from stubs/content/<path>, whatever the host. Nothing else is served and no other host is contacted.
#   python3 stubs/content_server.py PORT
import mimetypes
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

ROOT = os.path.realpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), "content"))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self, body=True):
        path = os.path.realpath(os.path.join(ROOT, unquote(urlsplit(self.path).path).lstrip("/")))
        if os.path.commonpath([ROOT, path]) != ROOT or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Type", mimetypes.guess_type(path)[0] or "application/octet-stream")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        if body:
            self.wfile.write(data)

    def do_HEAD(self):
        self.do_GET(False)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
