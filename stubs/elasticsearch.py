# Stand-in for an Elasticsearch server. Arguments: the port (default 9200; 0 picks one), user, password.
import base64, json, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

port = int(sys.argv[1]) if sys.argv[1:] else 9200
auth = "Basic " + base64.b64encode(":".join(sys.argv[2:4]).encode()).decode() if sys.argv[3:] else None
templates, indices = {}, {}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body={}):
        data = b"" if self.command == "HEAD" else json.dumps(body).encode()
        self.send_response(status)
        self.send_header("X-elastic-product", "Elasticsearch")
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def route(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        path = self.path.split("?")[0]
        name = path.removeprefix("/_template/")
        if auth and self.headers["Authorization"] != auth:
            return self.answer(401)
        if path == "/":
            return self.answer(200, {"version": {"number": "7.17.0"}})
        if name != path:
            if self.command == "HEAD":
                return self.answer(200 if name in templates else 404)
            templates[name] = body
            print("template", name, flush=True)
            return self.answer(200, {"acknowledged": True})
        lines, items = body.decode().splitlines(), []
        for action, document in zip(lines[::2], lines[1::2]):
            index = json.loads(action)["index"]["_index"]
            indices.setdefault(index, []).append(json.loads(document))
            print(index, document, flush=True)
            items.append({"index": {"_index": index, "status": 201}})
        self.answer(200, {"errors": False, "items": items})

    do_GET = do_HEAD = do_PUT = do_POST = route
    log_message = lambda *args: None


server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
print("listening on", server.server_port, flush=True)
server.serve_forever()
