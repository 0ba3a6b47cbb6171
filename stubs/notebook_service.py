#!/usr/bin/env python3
"""Stand-in for the notebook web service, for running the library on this machine.

A small working replacement written from what ApiHelper and ConfigHelper ask of it: it serves the
XML HTTP API on 127.0.0.1, checks each request's signature and expiry, and computes every answer
from the data in notebook-data.json and the request. Uploads are kept in memory only.

    python3 stubs/notebook_service.py PORT [--clock-offset SECONDS] [--data FILE]

PORT 0 takes a free port; the first line printed names the address it listens on.
"""
import argparse
import base64
import hashlib
import hmac
import html
import json
import mimetypes
import os
import secrets
import struct
import threading
import time
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, urlsplit
from xml.sax.saxutils import escape

# The same made-up key pair as the library's BaseApi.
ACCESS_KEY_ID = "cynono-office-addin"
ACCESS_PASSWORD = "c7f3e1a9-notebook-addin-key"


class HttpError(Exception):
    def __init__(self, status, text):
        super().__init__(text)
        self.status = status
        self.text = text


def fields(text):
    return {k: v[0] for k, v in parse_qs(text, keep_blank_values=True).items()}


def xml_text(value):
    if isinstance(value, bool):
        return "true" if value else "false"
    return escape(str(value))


def element(name, value):
    return f"<{name}>{xml_text(value)}</{name}>"


def blank_png(size=16):
    """A white square PNG of the given size, built here since the stub renders no documents."""
    def chunk(kind, data):
        body = kind + data
        return struct.pack(">I", len(data)) + body + struct.pack(">I", zlib.crc32(body))
    rows = b"".join(b"\x00" + b"\xff" * (size * 3) for _ in range(size))
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", size, size, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows))
            + chunk(b"IEND", b""))


class Store:
    def __init__(self, data, clock_offset):
        self.clock_offset = clock_offset
        self.lock = threading.Lock()
        self.regions = data["regions"]
        self.users = {u["id"]: dict(u, tokens=set()) for u in data["users"]}
        self.notebooks = {n["id"]: n for n in data["notebooks"]}
        self.nodes = {n["tree_id"]: n for n in data["nodes"]}
        self.entries = {}
        for e in data["entries"]:
            self.entries[e["eid"]] = dict(e, content=e["content"].encode("utf-8"))

    def now(self):
        return int(time.time()) + self.clock_offset

    def timestamp(self):
        return time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime(self.now()))

    # --- users and access -------------------------------------------------------------------
    def find_login(self, login_or_email, secret):
        for user in self.users.values():
            if login_or_email.lower() in (user["login"].lower(), user["email"].lower()):
                if secret == user["password"] or secret in user["tokens"]:
                    return user
        return None

    def user(self, uid):
        user = self.users.get(uid)
        if user is None:
            raise HttpError(401, "unknown user")
        return user

    def notebook_of(self, user, nbid):
        if nbid not in user["notebooks"]:
            raise HttpError(404, "no such notebook")
        return self.notebooks[nbid]

    def node_of(self, user, tree_id, nbid=None):
        node = self.nodes.get(tree_id)
        if node is None or node["nbid"] not in user["notebooks"] or (nbid and node["nbid"] != nbid):
            raise HttpError(404, "no such node")
        return node

    def entry_of(self, user, eid):
        entry = self.entries.get(eid)
        if entry is None or entry["nbid"] not in user["notebooks"]:
            raise HttpError(404, "no such entry")
        return entry

    # --- XML ----------------------------------------------------------------------------------
    def user_xml(self, user):
        notebooks = "".join(
            "<notebook>" + element("id", nb["id"]) + element("name", nb["name"])
            + element("is-default", nb["is_default"]) + "</notebook>"
            for nb in (self.notebooks[i] for i in user["notebooks"]))
        return ("<result><users>" + element("id", user["id"]) + element("fullname", user["fullname"])
                + element("email", user["email"]) + f"<notebooks>{notebooks}</notebooks>"
                + "</users></result>")

    @staticmethod
    def node_xml(name, node):
        return (f"<{name}>" + element("is-page", node["is_page"]) + element("tree-id", node["tree_id"])
                + element("display-text", node["text"]) + f"</{name}>")

    def entry_xml(self, entry):
        path = []
        node = self.nodes.get(entry["page"])
        while node is not None:
            path.insert(0, node)
            node = self.nodes.get(node["parent"])
        return ("<entry>" + element("eid", entry["eid"]) + element("attach-file-name", entry["file"])
                + element("attach-content-type", entry["content_type"])
                + element("version", entry["version"]) + element("updated-at", entry["updated_at"])
                + element("tree-path", "/".join(n["text"] for n in path))
                + element("tree-path-ids", "/".join(n["tree_id"] for n in path))
                + element("nbid", entry["nbid"])
                + "<user-access>" + element("can-read", entry["can_read"])
                + element("can-write", entry["can_write"]) + "</user-access></entry>")

    # --- API methods -------------------------------------------------------------------------
    def epoch_time(self, q, body):
        return "<result>" + element("epoch-time", self.now()) + "</result>"

    def api_base_urls(self, q, body):
        regions = "".join("<region>" + element("url", r["url"]) + element("description", r["description"])
                          + "</region>" for r in self.regions)
        return f"<result><regions>{regions}</regions></result>"

    def user_access_info(self, q, body):
        user = self.find_login(q.get("login_or_email", ""), fields(body.decode("utf-8")).get("password", ""))
        if user is None:
            raise HttpError(401, "wrong login or password")
        return self.user_xml(user)

    def user_info_via_id(self, q, body):
        user = self.users.get(q.get("uid", ""))
        if user is None:
            raise HttpError(404, "no such user")
        return self.user_xml(user)

    def get_tree_level(self, q, body):
        user = self.user(q.get("uid", ""))
        nbid = q.get("nbid", "")
        self.notebook_of(user, nbid)
        parent = q.get("parent_tree_id", "")
        if parent:
            self.node_of(user, parent, nbid)
        children = [n for n in self.nodes.values() if n["nbid"] == nbid and n["parent"] == parent]
        return "<result><level-nodes>" + "".join(self.node_xml("level-node", n) for n in children) + "</level-nodes></result>"

    def get_node(self, q, body):
        user = self.user(q.get("uid", ""))
        node = self.node_of(user, q.get("tree_id", ""), q.get("nbid"))
        return "<result>" + self.node_xml("node", node) + "</result>"

    def get_entries_for_page(self, q, body):
        user = self.user(q.get("uid", ""))
        page = self.node_of(user, q.get("page_tree_id", ""), q.get("nbid", ""))
        entries = [e for e in self.entries.values() if e["page"] == page["tree_id"]]
        return "<result><entries>" + "".join(self.entry_xml(e) for e in entries) + "</entries></result>"

    def attachment_search(self, q, body):
        user = self.user(q.get("uid", ""))
        terms = q.get("terms", "").lower().split()
        extensions = [x.strip().lower() for x in q.get("extension", "").split(",") if x.strip()]
        nbid = q.get("nbid")
        limit = int(q.get("max_to_return", "1000"))
        found = [e for e in self.entries.values()
                 if e["nbid"] in user["notebooks"] and (not nbid or e["nbid"] == nbid)
                 and all(t in e["file"].lower() for t in terms)
                 and any(e["file"].lower().endswith(x) for x in extensions)][:limit]
        if not found:
            raise HttpError(404, "nothing found")
        return "<result><entries>" + "".join(self.entry_xml(e) for e in found) + "</entries></result>"

    def entry_info(self, q, body):
        entry = self.entry_of(self.user(q.get("uid", "")), q.get("eid", ""))
        return "<result>" + self.entry_xml(entry) + "</result>"

    def entry_attachment(self, q, body):
        entry = self.entry_of(self.user(q.get("uid", "")), q.get("eid", ""))
        if not entry["can_read"]:
            raise HttpError(403, "no read access")
        return entry["content"]

    def entry_thumb(self, q, body):
        self.entry_of(self.user(q.get("uid", "")), q.get("eid", ""))
        return blank_png()

    def update_attachment(self, q, body):
        entry = self.entry_of(self.user(q.get("uid", "")), q.get("eid", ""))
        if not entry["can_write"]:
            raise HttpError(403, "no write access")
        entry.update(file=q.get("filename") or entry["file"], content=body, version=entry["version"] + 1,
                     updated_at=self.timestamp())
        return "<result>" + self.entry_xml(entry) + "</result>"

    def add_attachment(self, q, body):
        user = self.user(q.get("uid", ""))
        page = self.node_of(user, q.get("pid", ""), q.get("nbid", ""))
        if not page["is_page"]:
            raise HttpError(400, "not a page")
        filename = q.get("filename", "")
        eid = "e%d" % (max(int(k[1:]) for k in self.entries) + 1)
        entry = self.entries[eid] = {
            "eid": eid, "nbid": page["nbid"], "page": page["tree_id"], "file": filename,
            "content_type": mimetypes.guess_type(filename)[0] or "application/octet-stream",
            "version": 1, "updated_at": self.timestamp(),
            "can_read": True, "can_write": True, "content": body}
        return "<result>" + self.entry_xml(entry) + "</result>"

    GET_METHODS = {"epoch_time", "api_base_urls", "user_info_via_id", "get_tree_level",
                   "get_node", "get_entries_for_page", "attachment_search", "entry_info",
                   "entry_attachment", "entry_thumb"}
    POST_METHODS = {"user_access_info", "update_attachment", "add_attachment"}

    def check_signature(self, q, method, check_expiry):
        expires = q.get("expires", "")
        expected = base64.b64encode(hmac.new(ACCESS_PASSWORD.encode(), (ACCESS_KEY_ID + method + expires).encode(),
                                             hashlib.sha256).digest()).decode()
        if q.get("akid") != ACCESS_KEY_ID or not hmac.compare_digest(q.get("sig", ""), expected):
            raise HttpError(401, "bad signature")
        if not expires.lstrip("-").isdigit() or (check_expiry and int(expires) < self.now()):
            raise HttpError(401, "signature expired")


class Handler(BaseHTTPRequestHandler):
    store = None

    def log_message(self, fmt, *args):
        if os.environ.get("NOTEBOOK_SERVICE_LOG"):
            super().log_message(fmt, *args)

    def send(self, status, body, content_type="text/xml; charset=utf-8", headers=()):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.handle_request(b"")

    def do_POST(self):
        self.handle_request(self.rfile.read(int(self.headers.get("Content-Length", "0"))))

    def handle_request(self, body):
        url = urlsplit(self.path)
        q = fields(url.query)
        store = self.store
        try:
            if url.path == "/":
                return self.send(200, "Notebook service stand-in\n", "text/plain; charset=utf-8")
            if url.path == "/api_user_login":
                return self.user_login(q, url.query, body)
            method = url.path.rstrip("/").rsplit("/", 1)[-1]
            allowed = store.POST_METHODS if self.command == "POST" else store.GET_METHODS
            if not url.path.startswith("/api/") or method not in allowed:
                raise HttpError(404, "no such method")
            # The clock itself must be readable by a client whose clock is not synced yet.
            store.check_signature(q, method, check_expiry=method != "epoch_time")
            with store.lock:
                answer = getattr(store, method)(q, body)
            if isinstance(answer, bytes):
                content_type = "image/png" if method == "entry_thumb" else "application/octet-stream"
                return self.send(200, answer, content_type)
            return self.send(200, '<?xml version="1.0" encoding="UTF-8"?>' + answer)
        except HttpError as e:
            return self.send(e.status, f"<error>{escape(e.text)}</error>")

    def user_login(self, q, query, body):
        redirect = q.get("redirect_uri", "")
        self.store.check_signature(q, redirect, check_expiry=True)
        if self.command == "GET":
            page = ("<html><body><form method='post' action='/api_user_login?%s'>"
                    "<p>Login or e-mail <input name='login'></p><p>Password <input name='password' type='password'></p>"
                    "<p><input type='submit' value='Sign in'></p></form></body></html>") % html.escape(query, True)
            return self.send(200, page, "text/html; charset=utf-8")
        form = fields(body.decode("utf-8"))
        with self.store.lock:
            user = self.store.find_login(form.get("login", ""), form.get("password", ""))
            if user is None:
                target = redirect + "?error=Invalid+login"
            else:
                token = secrets.token_hex(16)
                user["tokens"].add(token)
                target = f"{redirect}?email={quote(user['email'], safe='')}&password={token}"
        return self.send(302, "", "text/plain", [("Location", target)])


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the notebook web service.")
    parser.add_argument("port", type=int)
    parser.add_argument("--clock-offset", type=int, default=0, help="seconds the service's clock is ahead")
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "notebook-data.json"))
    args = parser.parse_args()
    with open(args.data, encoding="utf-8") as f:
        Handler.store = Store(json.load(f), args.clock_offset)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print(f"listening on http://127.0.0.1:{server.server_address[1]}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
