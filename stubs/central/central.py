#!/usr/bin/env python3
"""Stand-in for the Central command server that units keep a TCP link to
(Settings.commandServerHost:commandServerPort).

Speaks the unit's message framing (Unity_Common_Lib.Message): UTF-8 text
from 0x1F to 0x1F type 0x1F 1|0 (expecting a response) 0x1F base64(payload), then byte 0x03.
Sends PING to each unit as it connects, takes its CONNECT (payload: byte 101 + PC name),
answers each PING with PING and prints every message a unit sends. Each line typed on standard
input goes to every connected unit as a UNIT_COMMAND; the unit's UNIT_COMMAND_RESULT replies are
printed. Listens on 127.0.0.1 only.

Usage: central.py [port, default 7000]
"""
import base64
import socket
import sys
import threading

NAME = 'CENTRAL'
SEP, END = '\x1f', 3
units = {}  # socket -> the unit's name (its MAC once it has sent a message)
lock = threading.Lock()


def frame(to, kind, payload=b'', expecting=False):
    text = SEP.join([NAME, to, kind, '1' if expecting else '0', base64.b64encode(payload).decode()])
    return text.encode('utf-8') + bytes([END])


def unframe(data):
    parts = data.decode('utf-8').split(SEP)
    if len(parts) != 5 or parts[3] not in ('0', '1'):
        raise ValueError('not a message: %r' % data)
    return parts[0], parts[1], parts[2], base64.b64decode(parts[4])


def send(conn, to, kind, payload=b'', expecting=False):
    with lock:
        conn.sendall(frame(to, kind, payload, expecting))
    print('-> %s %s%s' % (to or '?', kind, ' ' + payload.decode('utf-8', 'replace') if payload else ''), flush=True)


def serve_unit(conn, address):
    print('connected: %s:%d' % address, flush=True)
    with lock:
        units[conn] = ''
    buffer = b''
    try:
        send(conn, '', 'PING', expecting=True)
        while True:
            chunk = conn.recv(4096)
            if not chunk:
                break
            buffer += chunk
            while bytes([END]) in buffer:
                data, buffer = buffer.split(bytes([END]), 1)
                try:
                    sender, _, kind, payload = unframe(data)
                except ValueError as e:
                    print('invalid: %s' % e, flush=True)
                    continue
                with lock:
                    units[conn] = sender
                if kind == 'CONNECT' and payload[:1] == bytes([101]):
                    text = payload[1:].decode('utf-8')
                else:
                    text = payload.decode('utf-8', 'replace')
                print('<- %s %s%s' % (sender, kind, ' ' + text if text else ''), flush=True)
                if kind == 'PING':
                    send(conn, sender, 'PING')
                elif kind == 'DISCONNECT':
                    return
    except OSError as e:
        print('error: %s' % e, flush=True)
    finally:
        with lock:
            units.pop(conn, None)
        conn.close()
        print('closed: %s:%d' % address, flush=True)


def read_commands():
    for line in sys.stdin:
        line = line.strip()
        if not line:
            continue
        with lock:
            targets = list(units.items())
        if not targets:
            print('no unit connected', flush=True)
        for conn, name in targets:
            try:
                send(conn, name, 'UNIT_COMMAND', line.encode('utf-8'), expecting=True)
            except OSError as e:
                print('error: %s' % e, flush=True)


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 7000
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(('127.0.0.1', port))
    server.listen()
    print('Central stand-in on 127.0.0.1:%d' % port, flush=True)
    threading.Thread(target=read_commands, daemon=True).start()
    while True:
        conn, address = server.accept()
        threading.Thread(target=serve_unit, args=(conn, address), daemon=True).start()
