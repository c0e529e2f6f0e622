#!/usr/bin/env python3
"""Slack stand-in server: replaces slack.com (its sign-in page and the Web API methods TalraRex calls)
for runs on this machine. Python 3 standard library only.

Serves one workspace read from a JSON data file (see slack_workspace.json beside this file):
  team, users, channels (public), groups (private channels), ims (direct-message conversations), each
  channel/group/im with its messages (ts as Slack's "seconds.micro" text); page_size (default 100);
  tokens: {token: [scopes]} that are accepted from the start (e.g. a token saved by an earlier run).

  GET /oauth/authorize?client_id&scope&redirect_uri&state  approves at once: 302 to redirect_uri?code&state
  /api/oauth.access?code&redirect_uri    turns the code into a new token with the scopes asked
  /api/auth.test, users.list, channels.list, groups.list, im.list,
  /api/channels.history, groups.history, im.history?channel&latest&count
      wrong token -> invalid_auth, scope lacking -> missing_scope; history newest first, latest exclusive,
      a page of page_size (or count) messages, has_more when older ones remain.

Usage: slack_standin.py DATA_FILE [PORT]   (PORT 0 or none: a free port). The first line printed is
"listening on http://localhost:PORT", so scripts can wait for it and read the port.
"""
import json
import secrets
import sys
import threading
from decimal import Decimal
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlencode, urlparse

SCOPES = {
    'auth.test': None,
    'users.list': 'users:read',
    'channels.list': 'channels:read',
    'channels.history': 'channels:history',
    'groups.list': 'groups:read',
    'groups.history': 'groups:history',
    'im.list': 'im:read',
    'im.history': 'im:history',
}


class Workspace:
    def __init__(self, data):
        self.data = data
        self.page_size = int(data.get('page_size', 100))
        self.tokens = {t: set(s) for t, s in data.get('tokens', {}).items()}
        self.codes = {}
        self.lock = threading.Lock()

    def authorize(self, query):
        code = secrets.token_hex(16)
        scopes = {s.strip() for s in query.get('scope', '').replace(' ', ',').split(',') if s.strip()}
        with self.lock:
            self.codes[code] = (scopes, query.get('redirect_uri', ''))
        return code

    def oauth_access(self, query):
        with self.lock:
            grant = self.codes.pop(query.get('code', ''), None)
            if grant is None:
                return {'ok': False, 'error': 'invalid_code'}
            scopes, redirect_uri = grant
            if query.get('redirect_uri', '') != redirect_uri:
                return {'ok': False, 'error': 'bad_redirect_uri'}
            token = 'xoxp-' + secrets.token_hex(12)
            self.tokens[token] = scopes
        return {'ok': True, 'access_token': token, 'scope': ','.join(sorted(scopes)),
                'team_name': self.data['team']}

    def call(self, method, query):
        if method == 'oauth.access':
            return self.oauth_access(query)
        if method not in SCOPES:
            return {'ok': False, 'error': 'unknown_method'}
        token = query.get('token', '')
        if not token:
            return {'ok': False, 'error': 'not_authed'}
        with self.lock:
            scopes = self.tokens.get(token)
        if scopes is None:
            return {'ok': False, 'error': 'invalid_auth'}
        needed = SCOPES[method]
        if needed and needed not in scopes:
            return {'ok': False, 'error': 'missing_scope', 'needed': needed}

        if method == 'auth.test':
            return {'ok': True, 'team': self.data['team'], 'user': self.data.get('user', '')}
        if method == 'users.list':
            return {'ok': True, 'members': self.data.get('users', [])}
        if method in ('channels.list', 'groups.list', 'im.list'):
            key = {'channels.list': 'channels', 'groups.list': 'groups', 'im.list': 'ims'}[method]
            items = [{k: v for k, v in c.items() if k != 'messages'} for c in self.data.get(key, [])]
            if query.get('exclude_archived') in ('1', 'true'):
                items = [c for c in items if not c.get('is_archived')]
            return {'ok': True, key: items}
        return self.history({'channels.history': 'channels', 'groups.history': 'groups',
                             'im.history': 'ims'}[method], query)

    def history(self, key, query):
        found = [c for c in self.data.get(key, []) if c['id'] == query.get('channel')]
        if not found:
            return {'ok': False, 'error': 'channel_not_found'}
        messages = sorted(found[0].get('messages', []), key=lambda m: Decimal(m['ts']), reverse=True)
        if query.get('latest'):
            latest = Decimal(query['latest'])
            messages = [m for m in messages if Decimal(m['ts']) < latest]
        count = int(query.get('count') or self.page_size)
        page = [dict({'type': 'message'}, **m) for m in messages[:count]]
        return {'ok': True, 'messages': page, 'has_more': len(messages) > count}


class Handler(BaseHTTPRequestHandler):
    workspace = None

    def handle_request(self, body=b''):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if body:
            query.update({k: v[0] for k, v in parse_qs(body.decode('utf-8')).items()})

        if url.path == '/oauth/authorize':
            code = self.workspace.authorize(query)
            redirect_uri = query.get('redirect_uri', '')
            separator = '&' if '?' in redirect_uri else '?'
            self.send_response(302)
            self.send_header('Location', redirect_uri + separator +
                             urlencode({'code': code, 'state': query.get('state', '')}))
            self.send_header('Content-Length', '0')
            self.end_headers()
            return

        if url.path.startswith('/api/'):
            answer = json.dumps(self.workspace.call(url.path[len('/api/'):], query)).encode('utf-8')
            self.send_response(200)
            self.send_header('Content-Type', 'application/json; charset=utf-8')
        else:
            answer = b'not found'
            self.send_response(404)
        self.send_header('Content-Length', str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def do_GET(self):
        self.handle_request()

    def do_POST(self):
        self.handle_request(self.rfile.read(int(self.headers.get('Content-Length') or 0)))


def main():
    with open(sys.argv[1], encoding='utf-8') as f:
        Handler.workspace = Workspace(json.load(f))
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 0
    server = ThreadingHTTPServer(('localhost', port), Handler)
    print('listening on http://localhost:%d' % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
