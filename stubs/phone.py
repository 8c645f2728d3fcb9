# Stand-in for the phone/notification service named by the SignalR setting: answers
# GET api/Phone/NotifyOnGoingCall?userName=... with a JSON string computed from the name.
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlparse


class PhoneHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path.lower() != "/api/phone/notifyongoingcall":
            self.send_error(404)
            return
        user_name = parse_qs(url.query).get("userName", [""])[0]
        body = json.dumps("No on-going call for " + user_name).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        sys.stdout.write("%s %s\n" % (self.log_date_time_string(), format % args))
        sys.stdout.flush()


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8081), PhoneHandler).serve_forever()
