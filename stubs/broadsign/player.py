#!/usr/bin/env python3
"""Stand-in for the BroadSign player's telnet console on 127.0.0.1:2323 (what Command_BroadsignPush
talks to through MinimalisticTelnet, and what the trigger.exe stand-in sends triggers to).

Each connection gets a prompt ("> "); then one command a line:
  trigger NAME [-s SOURCE] [-r REPEAT] [-d DURATION]   queues a trigger request
  clear                                                drops the queued requests
  push                                                 sends the queued requests (prints them)
  quit
Every command and its answer is printed on standard output.

Usage: player.py [port, default 2323]
"""
import shlex
import socketserver
import sys
import threading

PROMPT = b'> '
LOCK = threading.Lock()
pending = []


def run(line):
    try:
        words = shlex.split(line)
    except ValueError as e:
        return 'error: %s' % e
    if not words:
        return ''
    command, args = words[0].lower(), words[1:]
    with LOCK:
        if command == 'trigger' and args:
            options = dict(zip(args[1::2], args[2::2]))
            pending.append({'trigger': args[0], 'source': options.get('-s', ''),
                            'repeat': options.get('-r', '1'), 'duration': options.get('-d', '')})
            return 'trigger "%s" queued, trigger command completed' % args[0]
        if command == 'clear':
            count = len(pending)
            pending.clear()
            return 'Clear requests command completed (%d removed)' % count
        if command == 'push':
            sent = list(pending)
            pending.clear()
            for request in sent:
                print('pushed: %s' % request, flush=True)
            return 'Push requests command completed (%d sent)' % len(sent)
    return 'unknown command: %s' % line


class Console(socketserver.StreamRequestHandler):
    def handle(self):
        self.wfile.write(b'BroadSign player console stand-in\r\n' + PROMPT)
        for raw in self.rfile:
            line = raw.decode('ascii', 'replace').strip()
            if line.lower() in ('quit', 'exit'):
                break
            answer = run(line)
            print('%s -> %s' % (line, answer), flush=True)
            self.wfile.write(answer.encode('ascii', 'replace') + b'\r\n' + PROMPT)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 2323
    with Server(('127.0.0.1', port), Console) as server:
        print('BroadSign player stand-in on 127.0.0.1:%d' % port, flush=True)
        server.serve_forever()
