# Stand-in for the game's web services (challenge leaderboards, blob storage, newsletter, cross-promotion widget,
# Workshop showcase): a small HTTP server on this machine that answers from what was sent to it and from its data folder.
# python3 stubs/WebServer/server.py [PORT] [DATA]   (8780 and ./WebData by default; port 0 takes a free one)
# The game reaches it when GAME_WEB is this port: each request comes with the host the game asked for, and is served
# by its path whatever the host. The data folder holds:
#   leaderboards/BOARD   each player's best score on a board, "id|score" a line
#   newsletter           the addresses signed up, one a line
#   files/PATH           what GET answers for PATH, and where PUT stores (blob storage: files/unity/ID): put there the
#                        widget list (files/widget, "name#url#image#discount" lines), its images (files/Widget/IMAGE.png
#                        and IMAGE_Small.png) and the Workshop thumbnails (files/workshop/*), which the browse page lists
import os
import re
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit

# The game's challenges, by the names it gives their leaderboards.
BOARDS = ('bleeding', 'archersurround', 'providesupport', 'superself')
TOP = 10
DATA = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else 'WebData')
lock = threading.Lock()


def ranking(board):
    # Best score first; on a tie, who came to the board first.
    scores = {}
    path = os.path.join(DATA, 'leaderboards', board)
    if os.path.exists(path):
        with open(path) as f:
            for line in f.read().split():
                player, score = line.split('|')
                scores[player] = int(score)
    return sorted(scores.items(), key=lambda entry: -entry[1])


# The top entries, and the player's own below them: "id|score|rank" joined by "#", ranks from 0.
def entries(board, player):
    return '#'.join('%s|%d|%d' % (p, s, rank) for rank, (p, s) in enumerate(ranking(board)) if rank < TOP or p == player)


def submit(board, player, score):
    if board not in BOARDS:
        return '-1'
    if not re.fullmatch('[0-9]+', player):
        return '-2'
    if not re.fullmatch('[0-9]+', score):
        return '-3'
    if int(score) == 0:
        return '-4'
    with lock:
        scores = dict(ranking(board))
        scores[player] = max(scores.get(player, 0), int(score))
        os.makedirs(os.path.join(DATA, 'leaderboards'), exist_ok=True)
        with open(os.path.join(DATA, 'leaderboards', board), 'w') as f:
            f.writelines('%s|%d\n' % entry for entry in scores.items())
        rank = [p for p, s in ranking(board)].index(player)
    return '100|%d|%d' % (rank < TOP, rank)


def leaderboard(route):
    route += [''] * 4
    if route[0] == 'topall':
        return '%'.join(board + ':' + entries(board, route[1]) for board in BOARDS)
    if route[0] == 'top':
        return entries(route[1], route[2]) if route[1] in BOARDS else '-1'
    if route[0] == 'submit':
        return submit(route[1], route[2], route[3])
    return None


def newsletter(form):
    email = parse_qs(form).get('email', [''])[0].strip()
    if not re.fullmatch(r'[^@\s]+@[^@\s]+\.[^@\s]+', email):
        return '0'
    path = os.path.join(DATA, 'newsletter')
    with lock:
        known = open(path).read().split() if os.path.exists(path) else []
        if email.lower() in (address.lower() for address in known):
            return '1'
        with open(path, 'a') as f:
            f.write(email + '\n')
    return 'Thank you! ' + email + ' is now on the mailing list.'


# The browse page lists every thumbnail in files/workshop, as the game's scraper reads it.
def showcase(host):
    folder = os.path.join(DATA, 'files', 'workshop')
    names = sorted(n for n in os.listdir(folder) if os.path.isfile(os.path.join(folder, n))) if os.path.isdir(folder) else []
    items = ''.join('<img class="workshopItemPreviewImage" src="http://%s/workshop/%s">\n' % (host, quote(n)) for n in names)
    return '<html><body>\n' + items + '</body></html>\n'


def file_path(path):
    root = os.path.join(DATA, 'files')
    full = os.path.normpath(os.path.join(root, unquote(path).lstrip('/')))
    return full if full.startswith(root + os.sep) else None


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def target(self):
        # WWW sends the path with the game's host in Host; WebClient sends the whole address, as to a proxy.
        url = urlsplit(self.path)
        return url.netloc or self.headers.get('Host', ''), url.path

    def body(self):
        return self.rfile.read(int(self.headers.get('Content-Length', 0)))

    def answer(self, code, data):
        if isinstance(data, str):
            data = data.encode()
        self.send_response(code)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        host, path = self.target()
        route = path.strip('/').split('/')
        reply = leaderboard(route[1:]) if route[0] == 'leaderboard' else None
        if reply is None and route[:2] == ['workshop', 'browse']:
            reply = showcase(host)
        if reply is not None:
            return self.answer(200, reply)
        full = file_path(path)
        if full is None or not os.path.isfile(full):
            return self.answer(404, 'Not Found')
        with open(full, 'rb') as f:
            self.answer(200, f.read())

    def do_PUT(self):
        full = file_path(self.target()[1])
        data = self.body()
        if full is None:
            return self.answer(400, 'Bad path')
        with lock:
            os.makedirs(os.path.dirname(full), exist_ok=True)
            with open(full, 'wb') as f:
                f.write(data)
        self.answer(201, '')

    def do_POST(self):
        form = self.body().decode('utf-8', 'replace')
        if self.target()[1].endswith('/newsletter_emailGame.php'):
            return self.answer(200, newsletter(form))
        self.answer(404, 'Not Found')


if __name__ == '__main__':
    os.makedirs(DATA, exist_ok=True)
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 8780), Handler)
    print('Web stand-in on port %d, data in %s' % (server.server_address[1], DATA), flush=True)
    server.serve_forever()
