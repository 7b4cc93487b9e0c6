# Stand-in for a module's FTP server: pyftpdlib (Debian python3-pyftpdlib) with an anonymous user who may write one folder.
"""Usage: /usr/bin/python3 stubs/ftp_server.py --root DIR [--host 127.0.0.1] [--port 21]
Prints "ready <port>" on stdout once it listens; runs until killed.
"""
import argparse, warnings
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        # Mono's FtpWebRequest asks SIZE without switching to binary first; a stored file's size is its byte count.
        current, self._current_type = self._current_type, "i"
        try:
            return super().ftp_SIZE(path)
        finally:
            self._current_type = current


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=21)
    parser.add_argument("--root", required=True)
    args = parser.parse_args()
    warnings.filterwarnings("ignore", "write permissions")  # writing is what the stand-in is for
    Handler.authorizer = DummyAuthorizer()
    Handler.authorizer.add_anonymous(args.root, perm="elradfmw")
    server = FTPServer((args.host, args.port), Handler)
    print("ready", server.address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
