#!/usr/bin/env python3
"""Stand-in for the web API the unit talks to: the PHP endpoints under
Settings.webServerRoot + webServerAPI + apiPath (and the second root, webServerRoot2 +
webServerAPI2 + apiPath, used for screenshots), and the plain files served beside them (feed
sources, installers).

Answers from the data files under stubs/webapi/data/ (edit them: units.json, feeds.json,
schedules.json, global_data.json, rs232_commands.json, splashtop.json) and keeps everything
posted to it under the posted folder (uploaded files included). An endpoint is matched by the
file name at the end of the path, whatever root/API prefix comes before it. Any other path is a
plain file from stubs/webapi/files/: the file whose path there is the longest tail of the URL
path (so /standalone/sharp/api/centrastage/Default/centrastage.exe finds
files/centrastage/Default/centrastage.exe). Listens on 127.0.0.1 only.

Usage: server.py [port, default 8080] [posted folder, default stubs/webapi/posted]
"""
import datetime
import email.parser
import email.policy
import json
import os
import re
import sys
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, 'data')
FILES = os.path.join(HERE, 'files')
POSTED = os.path.abspath(sys.argv[2]) if len(sys.argv) > 2 else os.path.join(HERE, 'posted')
LOCK = threading.Lock()
# One line of the uptime cache: "yyyy/MM/dd" then ",0.HH:mm:ss.N" (offline, N minutes) or ",1.HH:mm:ss".
UPTIME_LINE = re.compile(r'^\d{4}/\d{2}/\d{2}(,(0\.\d{2}:\d{2}:\d{2}\.\d+|1\.\d{2}:\d{2}:\d{2}))*$')


def load(name, default):
    path = os.path.join(DATA, name)
    if not os.path.exists(path):
        return default
    with open(path, encoding='utf-8') as f:
        return json.load(f)


def norm_mac(mac):
    return re.sub(r'[^0-9A-F]', '', (mac or '').upper())


def unit_for_mac(mac):
    for key, row in load('units.json', {}).items():
        if norm_mac(key) == norm_mac(mac) and norm_mac(mac):
            return row
    return None


def unit_for_id(unit_id):
    for row in load('units.json', {}).values():
        if str(row.get('id')) == str(unit_id):
            return row
    return None


def for_mac(name, mac):
    """Rows of a data file keyed by MAC ("*" rows are for every unit)."""
    data = load(name, {})
    rows = list(data.get('*', []))
    for key, value in data.items():
        if key != '*' and norm_mac(key) == norm_mac(mac):
            rows += value
    return rows


def stamp():
    return datetime.datetime.now().strftime('%Y%m%d-%H%M%S-%f')


def keep(kind, record):
    """Appends one JSON line to posted/<kind>.jsonl."""
    record = dict(record, received=datetime.datetime.now().isoformat(timespec='seconds'))
    with LOCK:
        os.makedirs(POSTED, exist_ok=True)
        with open(os.path.join(POSTED, kind + '.jsonl'), 'a', encoding='utf-8') as f:
            f.write(json.dumps(record) + '\n')
    print('%s: %s' % (kind, json.dumps(record)[:300]), flush=True)


# Each endpoint takes the form fields (and uploaded files) and returns the body to answer with.

def data_php(form, files):
    if form.get('q') != 'UNIT_DATA':
        return json.dumps({'success': False, 'error': 'unknown query ' + str(form.get('q'))})
    unit = unit_for_mac(form.get('mac'))
    return json.dumps([{k: v for k, v in unit.items() if k != 'settings'}] if unit else [])


def unit_info_php(form, files):
    unit = unit_for_id(form.get('unitID'))
    if unit is None:
        return json.dumps({'success': False, 'error': 'no unit with id ' + str(form.get('unitID'))})
    return json.dumps(dict(unit.get('settings', {}), success=True))


def unit_global_data_php(form, files):
    # The program takes the answer only when the text "success" is in it.
    return json.dumps([dict(row, success=True) for row in load('global_data.json', [])])


def info_new_php(form, files):
    mac, pc_name = form.get('mac', ''), form.get('pcName', '')
    if not mac or not pc_name:
        return '-2|Missing MAC address and PC name'
    unit = unit_for_mac(mac)
    if unit is None:
        keep('unassigned', form)
        # A PC name that a registered unit has means this PC would replace it.
        if any(row.get('pcName') == pc_name for row in load('units.json', {}).values()):
            return '-2|PC name ' + pc_name + ' belongs to another unit'
        return '-1|' + mac
    keep('info', form)
    return ' Unit %s (%s)' % (unit.get('id'), unit.get('location', ''))


def info_reg_php(form, files):
    unit = unit_for_mac(form.get('mac'))
    if unit is None:
        return '[]'
    return json.dumps([{k: unit.get(k) for k in ('id', 'active', 'location', 'displayManufacturer', 'displayName')}])


def unit_loc_group_php(form, files):
    unit = unit_for_mac(form.get('mac')) or {}
    return json.dumps({'locationGroupCode': unit.get('locationGroupCode', ''),
                       'centraStageSwitchToDefault': unit.get('centraStageSwitchToDefault', 0)})


def feeds_php(form, files, base):
    feeds = []
    for feed in for_mac('feeds.json', form.get('mac')):
        # A uri without a scheme is a file served here.
        if '://' not in feed.get('uri', ''):
            feed = dict(feed, uri=base + feed.get('uri', '').lstrip('/'))
        feeds.append(feed)
    return json.dumps(feeds)


def schedule_php(form, files):
    if unit_for_mac(form.get('mac')) is None:
        return json.dumps({'success': False, 'error': 'unknown unit ' + str(form.get('mac'))})
    return json.dumps({'success': True, 'response': for_mac('schedules.json', form.get('mac'))})


def rs232_commands_php(form, files):
    return json.dumps(load('rs232_commands.json', {'success': 'false'}))


def splashtop_php(form, files):
    return json.dumps(load('splashtop.json', {}))


def uptime_daily_php(form, files):
    content = form.get('Content', '')
    if unit_for_id(form.get('uid')) is None:
        return 'error: unknown unit ' + str(form.get('uid'))
    if not all(UPTIME_LINE.match(line) for line in content.splitlines()):
        return 'error:-1'
    keep('uptime', form)
    return 'success'


def screenshots_php(form, files):
    if 'uploaded_file' not in files:
        return 'Error: no uploaded_file'
    name, data = files['uploaded_file']
    folder = os.path.join(POSTED, 'screenshots', norm_mac(form.get('mac')) or 'unknown')
    os.makedirs(folder, exist_ok=True)
    path = os.path.join(folder, stamp() + os.path.splitext(name)[1])
    with open(path, 'wb') as f:
        f.write(data)
    keep('screenshots', dict(form, file=path, size=len(data)))
    return 'success'


def stored(kind):
    def endpoint(form, files):
        keep(kind, form)
        return 'success'
    return endpoint


ENDPOINTS = {
    'data.php': data_php,
    'unit_info.php': unit_info_php,
    'unit_global_data.php': unit_global_data_php,
    'info_new.php': info_new_php,
    'info_reg.php': info_reg_php,
    'unit_loc_group.php': unit_loc_group_php,
    'feeds.php': feeds_php,
    'schedule.php': schedule_php,
    'rs232_commands.php': rs232_commands_php,
    'uptime_daily.php': uptime_daily_php,
    'screenshots.php': screenshots_php,
    'screenshots_new.php': screenshots_php,
    'alerts.php': stored('alerts'),
    'save_error.php': stored('errors'),
    'splashtop.php': splashtop_php,
}


def parse_body(content_type, body):
    """Form fields and uploaded files ({field: (file name, bytes)}) of a POST body."""
    form, files = {}, {}
    if content_type.startswith('multipart/form-data'):
        message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
            b'Content-Type: ' + content_type.encode() + b'\r\n\r\n' + body)
        for part in message.iter_parts():
            field = part.get_param('name', header='content-disposition')
            if part.get_filename() is not None:
                files[field] = (part.get_filename(), part.get_payload(decode=True))
            else:
                form[field] = part.get_payload(decode=True).decode('utf-8')
    else:
        for key, values in urllib.parse.parse_qs(body.decode('utf-8'), keep_blank_values=True).items():
            form[key] = ','.join(values)
    return form, files


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body, content_type='text/plain; charset=utf-8', head=False):
        self.send_response(code)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        if not head:
            self.wfile.write(body)

    def endpoint(self):
        path = urllib.parse.urlsplit(self.path).path
        return ENDPOINTS.get(path.rsplit('/', 1)[-1])

    def plain_file(self):
        parts = [p for p in urllib.parse.unquote(urllib.parse.urlsplit(self.path).path).split('/') if p not in ('', '.', '..')]
        for i in range(len(parts)):
            candidate = os.path.join(FILES, *parts[i:])
            if os.path.isfile(candidate):
                return candidate
        return None

    def serve(self, head):
        if self.endpoint() is not None:
            self.answer(200, b'', head=head)
            return
        path = self.plain_file()
        if path is None and urllib.parse.urlsplit(self.path).path == '/':
            listing = '\n'.join(sorted(os.path.relpath(os.path.join(d, f), FILES) for d, _, fs in os.walk(FILES) for f in fs))
            self.answer(200, listing.encode(), head=head)
        elif path is None:
            self.answer(404, b'Not found', head=head)
        else:
            with open(path, 'rb') as f:
                self.answer(200, f.read(), 'application/octet-stream', head=head)

    def do_HEAD(self):
        self.serve(True)

    def do_GET(self):
        endpoint = self.endpoint()
        if endpoint is None:
            self.serve(False)
            return
        query = dict(urllib.parse.parse_qsl(urllib.parse.urlsplit(self.path).query, keep_blank_values=True))
        self.run(endpoint, query, {})

    def do_POST(self):
        endpoint = self.endpoint()
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if endpoint is None:
            self.answer(404, b'Not found')
            return
        form, files = parse_body(self.headers.get('Content-Type', ''), body)
        self.run(endpoint, form, files)

    def run(self, endpoint, form, files):
        if endpoint is feeds_php:
            text = feeds_php(form, files, 'http://%s:%d/' % self.server.server_address[:2])
        else:
            text = endpoint(form, files)
        self.answer(200, text.encode('utf-8'))


if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    server = ThreadingHTTPServer(('127.0.0.1', port), Handler)
    print('Web API stand-in on http://127.0.0.1:%d/ (data %s, posted %s)' % (port, DATA, POSTED), flush=True)
    server.serve_forever()
