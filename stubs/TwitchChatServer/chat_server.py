# Stand-in for Twitch's chat server: an IRC server on this machine that sends each line typed on its standard input
# ("name: message", a leading + for a subscriber) to every joined channel as chat.
# Listens on TWITCH_IRC_SERVER ("host:port", default localhost:6667); port 0 takes a free port. The first line it
# prints is the address it listens on.
import os
import socketserver
import sys
import threading

HOST = 'tmi.twitch.tv'
joined = {}  # connection -> (nick, channel)
lock = threading.Lock()


def say(text):
    print(text, flush=True)


class Chat(socketserver.StreamRequestHandler):
    def send(self, line):
        try:
            self.wfile.write((line + '\r\n').encode('utf-8'))
        except OSError:
            pass

    def handle(self):
        nick = None
        for raw in self.rfile:
            line = raw.decode('utf-8', 'replace').rstrip('\r\n')
            command, _, rest = line.partition(' ')
            command = command.upper()
            if command == 'CAP':
                self.send(':%s CAP * ACK %s' % (HOST, rest.partition(' ')[2]))
            elif command == 'NICK':
                nick = rest.strip().lower()
                self.send(':%s 001 %s :Welcome, GLHF!' % (HOST, nick))
            elif command == 'JOIN' and nick:
                channel = rest.strip().lower()
                with lock:
                    joined[self] = (nick, channel)
                self.send(':%s!%s@%s.%s JOIN %s' % (nick, nick, nick, HOST, channel))
                self.send(':%s 366 %s %s :End of /NAMES list' % (HOST, nick, channel))
                say('%s joined %s' % (nick, channel))
            elif command == 'PART':
                self.leave()
            elif command == 'PING':
                self.send('PONG ' + rest)
            elif command == 'QUIT':
                break
        self.leave()

    def leave(self):
        with lock:
            left = joined.pop(self, None)
        if left:
            say('%s left %s' % left)


def chat(line):
    name, colon, message = line.partition(':')
    name = name.strip()
    subscriber = name.startswith('+')
    name = name.lstrip('+').strip()
    if not colon or not name or ' ' in name:
        say('type "name: message" (a leading + for a subscriber)')
        return
    login = name.lower()
    tags = '@display-name=%s;mod=0;subscriber=%d;turbo=0' % (name, subscriber)
    with lock:
        connections = list(joined.items())
    if not connections:
        say('no one has joined a channel yet')
    for connection, (nick, channel) in connections:
        connection.send('%s :%s!%s@%s.%s PRIVMSG %s :%s' % (tags, login, login, login, HOST, channel, message.strip()))


def main():
    address = os.environ.get('TWITCH_IRC_SERVER') or 'localhost:6667'
    host, _, port = address.rpartition(':')
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    server = socketserver.ThreadingTCPServer((host, int(port)), Chat)
    say('Chat server on %s:%d' % (host, server.server_address[1]))
    threading.Thread(target=server.serve_forever, daemon=True).start()
    for line in sys.stdin:
        if line.strip():
            chat(line.rstrip('\n'))
    server.shutdown()


if __name__ == '__main__':
    main()
