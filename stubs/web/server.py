# Stands in for PhonoWriter's update server and the image search service (DesktopUpdateService, GoogleImageSearchUtil).
# Usage: python3 server.py PORT VERSION_FILE INSTALLER_FILE PICTURES_FOLDER   (PORT 0 = any free port; prints "port N")
# GET /version -> latest version (VERSION_FILE's text); GET /installer -> INSTALLER_FILE;
# GET /search?q=WORD -> one URL a line of the pictures whose file name contains WORD; GET /images/NAME -> that picture.
import os, sys
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs, quote, unquote

port, version_file, installer_file, pictures = sys.argv[1:5]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path == "/version":
            self.answer(open(version_file, "rb").read().strip())
        elif url.path == "/installer":
            self.answer(open(installer_file, "rb").read(), "application/octet-stream")
        elif url.path == "/search":
            query = parse_qs(url.query).get("q", [""])[0].lower()
            base = "http://127.0.0.1:%d/images/" % self.server.server_port
            names = sorted(n for n in os.listdir(pictures) if query and query in n.lower())
            self.answer("".join(base + quote(n) + "\n" for n in names).encode())
        elif url.path.startswith("/images/") and os.path.isfile(os.path.join(pictures, os.path.basename(unquote(url.path)))):
            self.answer(open(os.path.join(pictures, os.path.basename(unquote(url.path))), "rb").read(), "image/png")
        else:
            self.send_error(404)

    def answer(self, body, kind="text/plain; charset=utf-8"):
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


server = HTTPServer(("127.0.0.1", int(port)), Handler)
print("port %d" % server.server_port, flush=True)
server.serve_forever()
