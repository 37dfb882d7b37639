#!/usr/bin/env python3
"""Stand-in for BroadSign's trigger.exe (placed by stubs/setup-programs.sh at the path
Command_BroadsignTrigger names): sends the trigger to the player stand-in's console on
127.0.0.1:2323 and prints the player's answer. Exit code 1 when the player cannot be reached.

Usage: trigger.exe NAME [-s SOURCE] [-r REPEAT] [-d DURATION]
"""
import shlex
import socket
import sys


def read_to_prompt(sock):
    data = b''
    while not data.endswith(b'> '):
        chunk = sock.recv(4096)
        if not chunk:
            break
        data += chunk
    return data.decode('ascii', 'replace')


def main(args):
    if not args:
        print('usage: trigger.exe NAME [-s SOURCE] [-r REPEAT] [-d DURATION]')
        return 2
    try:
        with socket.create_connection(('127.0.0.1', 2323), timeout=10) as sock:
            read_to_prompt(sock)
            sock.sendall(('trigger ' + ' '.join(shlex.quote(a) for a in args) + '\n').encode('ascii', 'replace'))
            answer = read_to_prompt(sock)
            sock.sendall(b'quit\n')
    except OSError as e:
        print('cannot reach the BroadSign player: %s' % e)
        return 1
    print(answer[:-2].strip())
    return 0


if __name__ == '__main__':
    sys.exit(main(sys.argv[1:]))
