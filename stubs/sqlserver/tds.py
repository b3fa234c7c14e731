#!/usr/bin/env python3
"""Stand-in for SQL Server, for running DorveNor here (SQL Server itself can't be had).

A small TDS 7.4 server storing in a sqlite3 file: PRELOGIN (no encryption), LOGIN7, SQL batches,
RPC calls of stored procedures by name and of sp_executesql, result sets, row counts and errors.
It understands the T-SQL that DorveNor's schema and models use and no more.

    python3 tds.py PORT DATABASE_FILE SCHEMA.sql

A new database file is made from the schema script (T-SQL split on GO lines).
"""
import datetime, json, os, re, socket, sqlite3, struct, sys, threading

COLLATION = b'\x09\x04\xd0\x00\x34'
EPOCH = datetime.datetime(1900, 1, 1)
NOW = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))"


class Params(dict):
    """Parameter values by name, without regard to case, as in T-SQL."""
    def __getitem__(self, key):
        return dict.get(self, key.lower())


def translate(sql):
    """T-SQL as DorveNor writes it, into sqlite's dialect."""
    sql = re.sub(r"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", sql, flags=re.I)
    sql = re.sub(r"\bn?varchar\s*\(\s*(max|\d+)\s*\)", "TEXT COLLATE NOCASE", sql, flags=re.I)
    sql = re.sub(r"\bgetdate\s*\(\s*\)", NOW, sql, flags=re.I)
    sql = re.sub(r"\bisnull\s*\(", "ifnull(", sql, flags=re.I)
    sql = re.sub(r"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", sql, flags=re.I)
    sql = re.sub(r"(?<![\w'])N'", "'", sql)
    return re.sub(r"\bdbo\.", "", sql, flags=re.I)


def statements(sql):
    """Splits a batch on semicolons outside quotes."""
    out, cur, quoted = [], [], False
    for ch in sql:
        if ch == "'":
            quoted = not quoted
        if ch == ';' and not quoted:
            out.append(''.join(cur)); cur = []
        else:
            cur.append(ch)
    out.append(''.join(cur))
    return [s.strip() for s in out if s.strip() and not re.match(r"SET\s+NOCOUNT\b", s.strip(), re.I)]


def to_datetime(raw):
    try:
        return datetime.datetime.fromisoformat(raw.decode())
    except ValueError:
        return raw.decode()


class Database:
    def __init__(self, path):
        self.db = sqlite3.connect(path, timeout=30, isolation_level=None, check_same_thread=False,
                                  detect_types=sqlite3.PARSE_DECLTYPES)
        self.db.execute("CREATE TABLE IF NOT EXISTS __proc (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)")

    def run_script(self, text):
        for chunk in re.split(r"^\s*GO\s*$", text, flags=re.M | re.I):
            if chunk.strip():
                self.batch(chunk)

    def batch(self, sql, params=None):
        """Runs a batch; yields (description, rows) for result sets and (None, rowcount) otherwise."""
        m = re.match(r"\s*CREATE\s+PROC(?:EDURE)?\s+(\w+)(.*?)\bAS\b(.*)$", sql, re.I | re.S)
        if m:
            decl = re.findall(r"@(\w+)\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*('(?:[^']|'')*'|[-\w.]+))?", m.group(2))
            body = re.sub(r"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", r"\1", m.group(3), flags=re.I | re.S)
            self.db.execute("INSERT OR REPLACE INTO __proc VALUES (?, ?, ?)", (m.group(1), json.dumps(decl), body))
            return [(None, 0)]
        results = []
        for stmt in statements(sql):
            cur = self.db.execute(translate(stmt), params or Params())
            if cur.description:
                results.append(([d[0] for d in cur.description], cur.fetchall()))
            else:
                results.append((None, max(cur.rowcount, 0)))
        return results

    def procedure(self, name, given):
        row = self.db.execute("SELECT params, body FROM __proc WHERE name = ?", (name,)).fetchone()
        if row is None:
            raise sqlite3.OperationalError("Could not find stored procedure '%s'." % name)
        params = Params()
        for pname, default in json.loads(row[0]):
            params[pname.lower()] = None if default in ('', 'NULL', 'null') else self.db.execute("SELECT " + translate(default)).fetchone()[0]
        params.update(given)
        return self.batch(row[1], params)


# ---- TDS encoding -------------------------------------------------------------------------

def ucs2(text):
    return text.encode('utf-16-le')


def b_varchar(text):
    return bytes([len(text)]) + ucs2(text)


def done(token, status, count=0):
    return struct.pack('<BHHQ', token, status, 0, count)


def column_kind(values):
    seen = [v for v in values if v is not None]
    if seen and all(isinstance(v, int) for v in seen):
        return 'int' if all(-2**31 <= v < 2**31 for v in seen) else 'bigint'
    if seen and all(isinstance(v, (int, float)) for v in seen):
        return 'float'
    if seen and all(isinstance(v, datetime.datetime) for v in seen):
        return 'datetime'
    return 'max' if any(len(str(v)) > 4000 for v in seen) else 'text'


def encode_value(kind, v):
    if kind in ('int', 'bigint'):
        size = 4 if kind == 'int' else 8
        return b'\x00' if v is None else bytes([size]) + v.to_bytes(size, 'little', signed=True)
    if kind == 'float':
        return b'\x00' if v is None else b'\x08' + struct.pack('<d', v)
    if kind == 'datetime':
        if v is None:
            return b'\x00'
        delta = v - EPOCH
        ticks = round((delta.seconds + delta.microseconds / 1e6) * 300)
        return b'\x08' + struct.pack('<iI', delta.days, ticks)
    if v is None:
        return b'\xff' * (8 if kind == 'max' else 2)
    data = ucs2(str(v))
    if kind == 'max':
        return struct.pack('<Q', len(data)) + (struct.pack('<I', len(data)) + data if data else b'') + b'\x00' * 4
    return struct.pack('<H', len(data)) + data


TYPE_INFO = {'int': b'\x26\x04', 'bigint': b'\x26\x08', 'float': b'\x6d\x08', 'datetime': b'\x6f\x08',
             'text': b'\xe7' + struct.pack('<H', 8000) + COLLATION, 'max': b'\xe7\xff\xff' + COLLATION}


def result_set(names, rows):
    kinds = [column_kind([r[i] for r in rows]) for i in range(len(names))]
    out = bytearray(b'\x81' + struct.pack('<H', len(names)))
    for name, kind in zip(names, kinds):
        out += struct.pack('<IH', 0, 1) + TYPE_INFO[kind] + b_varchar(name)
    for r in rows:
        out += b'\xd1' + b''.join(encode_value(k, v) for k, v in zip(kinds, r))
    return bytes(out)


def error(message):
    body = struct.pack('<iBB', 50000, 1, 16) + struct.pack('<H', len(message)) + ucs2(message) + b_varchar('DorveNor') + b_varchar('') + struct.pack('<i', 1)
    return b'\xaa' + struct.pack('<H', len(body)) + body


def results(found, in_proc):
    out = bytearray()
    for names, rows in found:
        if names is None:
            out += done(0xff if in_proc else 0xfd, 0x11, rows)
        else:
            out += result_set(names, rows) + done(0xff if in_proc else 0xfd, 0x11, len(rows))
    return out


# ---- TDS decoding of RPC parameters --------------------------------------------------------

class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk

    def unpack(self, fmt):
        return struct.unpack('<' + fmt, self.take(struct.calcsize('<' + fmt)))[0]

    def value(self):
        kind = self.unpack('B')
        if kind in (0x26, 0x68, 0x6d, 0x6f):
            self.take(1)
            size = self.unpack('B')
            raw = self.take(size)
            if size == 0:
                return None
            if kind == 0x26:
                return int.from_bytes(raw, 'little', signed=True)
            if kind == 0x68:
                return raw[0]
            if kind == 0x6d:
                return struct.unpack('<d' if size == 8 else '<f', raw)[0]
            days, ticks = struct.unpack('<iI', raw)
            when = EPOCH + datetime.timedelta(days=days, seconds=ticks / 300)
            return when.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
        if kind in (0x6a, 0x6c):
            self.take(2)
            scale = self.unpack('B')
            size = self.unpack('B')
            if size == 0:
                return None
            sign = self.unpack('B')
            number = int.from_bytes(self.take(size - 1), 'little') / 10 ** scale
            return number if sign else -number
        if kind == 0xe7:
            maxlen = self.unpack('H')
            self.take(5)
            if maxlen == 0xffff:
                total = self.unpack('Q')
                if total == 0xffffffffffffffff:
                    return None
                raw = bytearray()
                while True:
                    size = self.unpack('I')
                    if size == 0:
                        break
                    raw += self.take(size)
            else:
                size = self.unpack('H')
                if size == 0xffff:
                    return None
                raw = self.take(size)
            return bytes(raw).decode('utf-16-le')
        raise sqlite3.OperationalError('Parameter type 0x%02x is not supported.' % kind)


# ---- the server ----------------------------------------------------------------------------

class Client(threading.Thread):
    def __init__(self, sock, path):
        super().__init__(daemon=True)
        self.sock, self.path = sock, path

    def read_message(self):
        data, kind = bytearray(), None
        while True:
            head = self.recv(8)
            if head is None:
                return None, None
            kind, status, length = head[0], head[1], struct.unpack('>H', head[2:4])[0]
            data += self.recv(length - 8)
            if status & 1:
                return kind, bytes(data)

    def recv(self, n):
        buf = bytearray()
        while len(buf) < n:
            chunk = self.sock.recv(n - len(buf))
            if not chunk:
                return None
            buf += chunk
        return bytes(buf)

    def send(self, payload, kind=0x04):
        for i in range(0, max(len(payload), 1), 4088):
            part = payload[i:i + 4088]
            last = i + 4088 >= len(payload)
            self.sock.sendall(struct.pack('>BBHHBB', kind, 1 if last else 0, len(part) + 8, 0, 1, 0) + part)

    def run(self):
        db = Database(self.path)
        try:
            while True:
                kind, data = self.read_message()
                if kind is None:
                    break
                if kind == 0x12:
                    self.send(self.prelogin())
                elif kind == 0x10:
                    self.send(self.login())
                elif kind == 0x01:
                    self.send(self.sql_batch(db, data))
                elif kind == 0x03:
                    self.send(self.rpc(db, data))
                elif kind == 0x06:
                    self.send(done(0xfd, 0x20))
        except (ConnectionError, OSError):
            pass
        finally:
            self.sock.close()

    def prelogin(self):
        options = [(0, b'\x0f\x00\x07\xd0\x00\x00'), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]
        head, body, offset = bytearray(), bytearray(), len(options) * 5 + 1
        for token, value in options:
            head += struct.pack('>BHH', token, offset + len(body), len(value))
            body += value
        return bytes(head) + b'\xff' + bytes(body)

    def login(self):
        def env(kind, new, old):
            body = bytes([kind]) + new + old
            return b'\xe3' + struct.pack('<H', len(body)) + body
        ack = b'\x01\x74\x00\x00\x04' + b_varchar('DorveNor TDS') + b'\x0f\x00\x07\xd0'
        return (env(1, b_varchar('DorveNor'), b_varchar('master')) + env(7, b'\x05' + COLLATION, b'\x00')
                + env(4, b_varchar('4096'), b_varchar('4096')) + b'\xad' + struct.pack('<H', len(ack)) + ack + done(0xfd, 0))

    def sql_batch(self, db, data):
        sql = data[struct.unpack('<I', data[:4])[0]:].decode('utf-16-le')
        try:
            return bytes(results(db.batch(sql), False)) + done(0xfd, 0)
        except sqlite3.Error as e:
            return error(str(e)) + done(0xfd, 0x02)

    def rpc(self, db, data):
        r = Reader(data, struct.unpack('<I', data[:4])[0])
        size = r.unpack('H')
        name = 'sp_executesql' if size == 0xffff and r.unpack('H') == 10 else r.take(size * 2).decode('utf-16-le')
        r.take(2)
        try:
            given = []
            while r.pos < len(data):
                pname = r.take(r.unpack('B') * 2).decode('utf-16-le').lstrip('@')
                r.take(1)
                given.append((pname.lower(), r.value()))
            if name.lower() == 'sp_executesql':
                found = db.batch(given[0][1], Params(given[2:]))
            else:
                found = db.procedure(name, dict(given))
            return bytes(results(found, True)) + b'\x79' + struct.pack('<i', 0) + done(0xfe, 0)
        except sqlite3.Error as e:
            return error(str(e)) + done(0xfe, 0x02)


def main():
    port, path, schema = int(sys.argv[1]), sys.argv[2], sys.argv[3]
    sqlite3.register_converter('datetime', to_datetime)
    if not os.path.exists(path):
        with open(schema, encoding='utf-8-sig') as f:
            Database(path).run_script(f.read())
    server = socket.socket()
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(('127.0.0.1', port))
    server.listen(16)
    print('SQL Server stand-in on 127.0.0.1:%d, data in %s' % (port, path), flush=True)
    while True:
        sock, _ = server.accept()
        Client(sock, path).start()


if __name__ == '__main__':
    main()
