#!/usr/bin/env python3
"""Stands in for the display(s) on the unit's RS232 port.

Opens a pseudo-terminal and links its slave side as COM<port> in the given folder (the program
opens "COM" + Settings.comPort relative to its working directory). Speaks the MDC frame protocol
of commercial signage displays, as a daisy chain of displays with the given IDs:
  command: AA cmd id len data.. cs          (cs = sum of every byte after AA, low 8 bits)
  ACK:     AA FF id len 'A' cmd values.. cs (len counts 'A', cmd and the values)
  NAK:     AA FF id 03 'N' cmd err cs
A frame with no data reads a value, one data byte sets it. ID FE is every display: they all
act and none answers. Frames with a bad checksum or another ID get no answer. Anything else is
printed as text. Prints every frame it gets and what it answers.

Usage: serial_display.py [--port 1] [--dir .] [--ids 1]   (ids: "1", "1,3" or "1-9")
"""
import argparse
import os
import select
import signal
import sys
import tty

HEADER, REPLY = 0xAA, 0xFF
ACK, NAK = ord('A'), ord('N')
ERR_RANGE, ERR_COMMAND = 0x01, 0x02
INPUTS = {0x04, 0x08, 0x0C, 0x14, 0x18, 0x1E, 0x21, 0x22, 0x23, 0x24, 0x25}


def checksum(data):
    return sum(data) & 0xFF


def frame(cmd, monitor, data):
    body = bytes([cmd, monitor, len(data)]) + bytes(data)
    return bytes([HEADER]) + body + bytes([checksum(body)])


class Display:
    def __init__(self):
        self.values = {0x11: 1, 0x12: 50, 0x13: 0, 0x14: 0x21}

    def handle(self, cmd, data):
        """(ack, values) for one command."""
        if cmd == 0x00 and not data:
            v = self.values
            return True, [v[0x11], v[0x12], v[0x13], v[0x14], 0x10, 0, 0]
        if cmd not in self.values or len(data) > 1:
            return False, [ERR_COMMAND]
        if data:
            value = data[0]
            valid = {0x11: value <= 1, 0x12: value <= 100, 0x13: value <= 1, 0x14: value in INPUTS}[cmd]
            if not valid:
                return False, [ERR_RANGE]
            self.values[cmd] = value
        return True, [self.values[cmd]]


def parse_ids(text):
    ids = set()
    for part in text.split(','):
        lo, _, hi = part.partition('-')
        ids.update(range(int(lo), int(hi or lo) + 1))
    return ids


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument('--port', type=int, default=1)
    ap.add_argument('--dir', default='.')
    ap.add_argument('--ids', default='1')
    args = ap.parse_args()

    displays = {i: Display() for i in parse_ids(args.ids)}
    master, slave = os.openpty()
    tty.setraw(slave)  # no echo or line editing: bytes pass as they are
    link = os.path.join(args.dir, 'COM%d' % args.port)
    if os.path.islink(link):
        os.unlink(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    print('display ids %s on %s -> %s' % (sorted(displays), link, os.ttyname(slave)), flush=True)

    buf = bytearray()
    try:
        while True:
            # The slave stays open here too, so the master never reads EIO between the program's opens.
            select.select([master], [], [])
            buf += os.read(master, 4096)
            while buf:
                if buf[0] != HEADER:
                    end = buf.find(bytes([HEADER]))
                    end = len(buf) if end < 0 else end
                    text = bytes(buf[:end])
                    if b'\n' not in text and end == len(buf):
                        break  # wait for the rest of the line
                    print('text: %r' % text.decode('latin-1'), flush=True)
                    del buf[:end]
                    continue
                if len(buf) < 4 or len(buf) < 5 + buf[3]:
                    break
                size = 5 + buf[3]
                got = bytes(buf[:size])
                del buf[:size]
                cmd, monitor, data = got[1], got[2], list(got[4:-1])
                print('frame: %s' % got.hex(' ').upper(), flush=True)
                if checksum(got[1:-1]) != got[-1]:
                    print('  bad checksum, ignored', flush=True)
                    continue
                if monitor == 0xFE:
                    for d in displays.values():
                        d.handle(cmd, data)
                    print('  all displays, no answer', flush=True)
                    continue
                if monitor not in displays:
                    print('  no display with id %d' % monitor, flush=True)
                    continue
                ok, values = displays[monitor].handle(cmd, data)
                answer = frame(REPLY, monitor, [ACK if ok else NAK, cmd] + values)
                os.write(master, answer)
                print('  answer: %s' % answer.hex(' ').upper(), flush=True)
    finally:
        if os.path.islink(link):
            os.unlink(link)


if __name__ == '__main__':
    main()
