#!/usr/bin/env python3
"""Stand-in for the maker's vendor servers (deploy server and XML-RPC endpoint), so the program's
version check, update, log upload, feedback and support tickets can run on this machine.

  python3 vendor_standin.py PORT VERSIONS_DIR STORE_DIR [DEPLOY_PATH]

GET DEPLOY_PATH (any query)        HTML listing, one <a href="x.y.z.w/">x.y.z.w/</a> per folder of VERSIONS_DIR
GET DEPLOY_PATH/<version>/...      listing of that folder, or the file itself
POST /xmlrpc.php                   XML-RPC: wp.uploadFile keeps the file in STORE_DIR/uploads and answers a
                                   struct; wp.newPost keeps the post in STORE_DIR/posts/<id>.json and answers its id
Point the program at it with DEPLOY_URL=http://127.0.0.1:PORT/deploy/talrarex and
LOG_UPLOAD_URL=http://127.0.0.1:PORT/xmlrpc.php.
"""
import html
import json
import os
import sys
import threading
import urllib.parse
from socketserver import ThreadingMixIn
from xmlrpc.server import SimpleXMLRPCServer, SimpleXMLRPCRequestHandler

port = int(sys.argv[1])
versions_dir = os.path.abspath(sys.argv[2])
store_dir = os.path.abspath(sys.argv[3])
deploy_path = (sys.argv[4] if len(sys.argv) > 4 else "/deploy/talrarex").rstrip("/")
lock = threading.Lock()


def listing(folder, title):
    lines = ["<html><head><title>Index of %s</title></head><body><h1>Index of %s</h1>" % (title, title)]
    for name in sorted(os.listdir(folder)):
        if os.path.isdir(os.path.join(folder, name)):
            name += "/"
        quoted = urllib.parse.quote(name)
        lines.append('<a href="%s">%s</a><br>' % (quoted, html.escape(name)))
    lines.append("</body></html>")
    return "\n".join(lines).encode("utf-8")


class Handler(SimpleXMLRPCRequestHandler):
    rpc_paths = ("/xmlrpc.php",)

    def do_GET(self):
        path = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        if path != deploy_path and not path.startswith(deploy_path + "/"):
            return self.send_error(404)
        local = os.path.normpath(os.path.join(versions_dir, path[len(deploy_path):].lstrip("/")))
        if not (local == versions_dir or local.startswith(versions_dir + os.sep)) or not os.path.exists(local):
            return self.send_error(404)
        if os.path.isdir(local):
            body, kind = listing(local, path), "text/html; charset=utf-8"
        else:
            with open(local, "rb") as f:
                body, kind = f.read(), "application/octet-stream"
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


class Server(ThreadingMixIn, SimpleXMLRPCServer):
    daemon_threads = True


def upload_file(blog_id, login, password, data):
    name = os.path.basename(data["name"])
    folder = os.path.join(store_dir, "uploads")
    os.makedirs(folder, exist_ok=True)
    with open(os.path.join(folder, name), "wb") as f:
        f.write(data["bits"].data)
    return {"id": name, "file": name, "url": "http://127.0.0.1:%d/uploads/%s" % (port, name), "type": data["type"]}


def new_post(blog_id, login, password, content):
    folder = os.path.join(store_dir, "posts")
    with lock:
        os.makedirs(folder, exist_ok=True)
        post_id = len(os.listdir(folder)) + 1
        with open(os.path.join(folder, "%d.json" % post_id), "w", encoding="utf-8") as f:
            json.dump(dict(content, login=login), f, ensure_ascii=False, indent=1)
    return post_id


server = Server(("127.0.0.1", port), requestHandler=Handler, allow_none=True)
server.register_function(upload_file, "wp.uploadFile")
server.register_function(new_post, "wp.newPost")
print("vendor stand-in on port %d, deploy path %s, versions from %s, keeping in %s" % (port, deploy_path, versions_dir, store_dir), flush=True)
server.serve_forever()
