#!/usr/bin/env python3
"""Stand-in for the GitHub pages that BridaDor's GitHubClient reads, on 127.0.0.1.

    python3 server.py PORT REPOSITORY_FOLDER

/github.com/OWNER/REPO/tree/BRANCH/PATH/ answers an HTML listing of REPOSITORY_FOLDER/PATH, one
<tr> row per entry with title="NAME" (folders also carry icon-directory);
/raw.github.com/OWNER/REPO/BRANCH/PATH answers the bytes of REPOSITORY_FOLDER/PATH.
"""
import html
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit


class Handler(BaseHTTPRequestHandler):
    root = "."

    def do_GET(self):
        parts = unquote(urlsplit(self.path).path).strip("/").split("/")
        if parts[0] == "github.com" and len(parts) >= 5 and parts[3] == "tree":
            folder = os.path.join(self.root, *parts[5:])
            if os.path.isdir(folder):
                return self.answer("text/html", self.listing(folder))
        elif parts[0] == "raw.github.com" and len(parts) >= 5:
            path = os.path.join(self.root, *parts[4:])
            if os.path.isfile(path):
                with open(path, "rb") as f:
                    return self.answer("application/octet-stream", f.read())
        self.send_error(404)

    def listing(self, folder):
        rows = []
        for name in sorted(os.listdir(folder)):
            icon = "icon-directory" if os.path.isdir(os.path.join(folder, name)) else "icon-file"
            rows.append('<tr><td class="%s"></td><td><a title="%s">%s</a></td></tr>'
                        % (icon, html.escape(name), html.escape(name)))
        page = "<html><body><table><tbody>\n%s\n</tbody></table></body></html>" % "\n".join(rows)
        return page.encode("utf-8")

    def answer(self, content_type, body):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    Handler.root = sys.argv[2]
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
