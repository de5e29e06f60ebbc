# Stands in for the ASC970 server and the face server: serves a data folder over HTTP on 127.0.0.1.
# Face recognition is not rebuilt: the registered faces are the samples face/r1.bmp to r3.bmp and
# those POSTed to face/register?name=... (kept while the server runs); POST face/search answers each
# with a similarity computed from the bytes of the posted image and of that face's image, highest first.
# Usage: python3 asc970_server.py [port (80)] [folder (asc970 beside this script)]
import datetime
import os
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlparse
from xml.sax.saxutils import quoteattr

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 80
ROOT = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "asc970"))
SAMPLES = [("Taro Yamada", "r1.bmp"), ("Hanako Sato", "r2.bmp"), ("Jiro Suzuki", "r3.bmp")]
REGISTERED = []  # (name, image, time) of the faces registered while running
LOCK = threading.Lock()


def similarity(a, b):
    """100 for the same bytes, less by the mean difference of the bytes (a missing byte differs by 255)."""
    n = max(len(a), len(b), 1)
    diff = sum(abs(x - y) for x, y in zip(a, b)) + 255 * abs(len(a) - len(b))
    return 100 - 100 * diff / (255 * n)


class Handler(BaseHTTPRequestHandler):
    def reply(self, body):
        self.send_response(200)
        self.send_header("Content-Type", "application/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def faces(self):
        """(name, image uri, time, image) of every registered face."""
        host = "http://" + self.headers.get("Host", "127.0.0.1:%d" % PORT) + "/face/"
        ret = []
        for name, file in SAMPLES:
            path = os.path.join(ROOT, "face", file)
            if os.path.isfile(path):
                with open(path, "rb") as f:
                    ret.append((name, host + file, datetime.datetime.fromtimestamp(int(os.path.getmtime(path))), f.read()))
        with LOCK:
            ret += [(name, host + "registered/%d" % i, time, image) for i, (name, image, time) in enumerate(REGISTERED)]
        return ret

    def do_GET(self):
        path = unquote(urlparse(self.path).path).lstrip("/")
        if path.startswith("face/registered/"):
            with LOCK:
                i = path[len("face/registered/"):]
                image = REGISTERED[int(i)][1] if i.isdigit() and int(i) < len(REGISTERED) else None
            if image is None:
                self.send_error(404)
            else:
                self.reply(image)
            return
        path = os.path.abspath(os.path.join(ROOT, path))
        if not path.startswith(ROOT + os.sep) or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            self.reply(f.read())

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        url = urlparse(self.path)
        if url.path == "/face/register":
            with LOCK:
                REGISTERED.append((parse_qs(url.query).get("name", [""])[0], body, datetime.datetime.now().replace(microsecond=0)))
            self.reply(b"<Registered/>")
        elif url.path == "/face/search":
            found = sorted(((similarity(body, image), name, uri, time) for name, uri, time, image in self.faces()), key=lambda f: -f[0])
            self.reply(("<Faces>" + "".join(
                "<Face Name=%s Similarity=\"%d\" Time=\"%s\" MatchingFaceUri=%s RegisteredFaceUri=%s/>"
                % (quoteattr(name), round(sim), time.isoformat(), quoteattr(uri), quoteattr(uri))
                for sim, name, uri, time in found) + "</Faces>").encode("utf-8"))
        else:
            self.do_GET()  # any other POST answers the file at that path

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
