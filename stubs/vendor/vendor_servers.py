#!/usr/bin/env python3
"""Stand-ins for the vendor's servers, which can't be reached here, on 127.0.0.1:

- an HTTPS file server on port 443 for downloads.mx2-tuning.example, serving the files in
  FOLDER/site (the firmware files the program's automatic update fetches from /Downloads/);
- an SMTP server on port 587 for smtp.gmail.com: STARTTLS, takes any AUTH LOGIN or PLAIN
  login, and stores each message it is given, attachments included, as FOLDER/mail/N.eml.

setup.sh maps both names to 127.0.0.1 and makes the system (and Mono) trust the certificate.
"""
import argparse
import base64
import http.server
import os
import socketserver
import ssl
import threading


def tls_context(certificate, key):
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    # Mono 6.8's SmtpClient offers TLS 1.0 unless the program chose a protocol.
    context.minimum_version = ssl.TLSVersion.TLSv1
    context.set_ciphers("DEFAULT:@SECLEVEL=0")
    context.load_cert_chain(certificate, key)
    return context


class Files(http.server.SimpleHTTPRequestHandler):
    def log_message(self, *args):
        pass


class Smtp(socketserver.StreamRequestHandler):
    """One SMTP session (RFC 5321, with STARTTLS from RFC 3207 and AUTH from RFC 4954)."""

    def reply(self, text):
        self.wfile.write((text + "\r\n").encode("ascii"))
        self.wfile.flush()

    def read(self):
        """A line without its CRLF; None once the client has gone."""
        raw = self.rfile.readline()
        if not raw:
            return None
        return raw.decode("utf-8", "replace").rstrip("\r\n")

    def handle(self):
        self.reply("220 smtp stand-in ready")
        sender, recipients = None, []
        while True:
            line = self.read()
            if line is None:
                return
            verb = line[:4].upper()
            if verb in ("EHLO", "HELO"):
                self.reply("250-smtp stand-in")
                if not isinstance(self.connection, ssl.SSLSocket):
                    self.reply("250-STARTTLS")
                self.reply("250 AUTH LOGIN PLAIN")
            elif line.upper() == "STARTTLS":
                self.reply("220 go ahead")
                self.connection = self.server.tls.wrap_socket(self.connection, server_side=True)
                self.rfile = self.connection.makefile("rb")
                self.wfile = self.connection.makefile("wb")
            elif verb == "AUTH":
                words = line.split()
                if words[1].upper() == "LOGIN":
                    self.reply("334 " + base64.b64encode(b"Username:").decode())
                    self.read()
                    self.reply("334 " + base64.b64encode(b"Password:").decode())
                    self.read()
                elif len(words) < 3:
                    self.reply("334 ")
                    self.read()
                self.reply("235 authenticated")
            elif verb == "MAIL":
                sender, recipients = line[10:].strip(), []
                self.reply("250 OK")
            elif verb == "RCPT":
                recipients.append(line[8:].strip())
                self.reply("250 OK")
            elif verb == "DATA":
                self.reply("354 end with <CRLF>.<CRLF>")
                message = []
                while True:
                    data = self.read()
                    if data is None or data == ".":
                        break
                    message.append(data[1:] if data.startswith("..") else data)
                self.server.store(sender, recipients, "\r\n".join(message) + "\r\n")
                self.reply("250 stored")
            elif verb == "RSET":
                sender, recipients = None, []
                self.reply("250 OK")
            elif verb == "QUIT":
                self.reply("221 bye")
                return
            else:
                self.reply("250 OK")


class MailServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

    def __init__(self, address, tls, folder):
        super().__init__(address, Smtp)
        self.tls = tls
        self.folder = folder
        self.lock = threading.Lock()

    def store(self, sender, recipients, message):
        with self.lock:
            number = len([name for name in os.listdir(self.folder) if name.endswith(".eml")]) + 1
            with open(os.path.join(self.folder, "%d.eml" % number), "w") as file:
                file.write("X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (sender, ", ".join(recipients)) + message)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("folder")
    parser.add_argument("certificate")
    parser.add_argument("key")
    options = parser.parse_args()
    downloads = os.path.join(options.folder, "site")
    mail = os.path.join(options.folder, "mail")
    os.makedirs(downloads, exist_ok=True)
    os.makedirs(mail, exist_ok=True)
    tls = tls_context(options.certificate, options.key)

    files = http.server.ThreadingHTTPServer(("127.0.0.1", 443), lambda *a: Files(*a, directory=downloads))
    files.socket = tls.wrap_socket(files.socket, server_side=True)
    threading.Thread(target=files.serve_forever, daemon=True).start()
    print("HTTPS file server on 127.0.0.1:443 serving %s" % downloads, flush=True)
    smtp = MailServer(("127.0.0.1", 587), tls, mail)
    print("SMTP server on 127.0.0.1:587 storing mail in %s" % mail, flush=True)
    smtp.serve_forever()


if __name__ == "__main__":
    main()
