// Stand-in of the Rallano analytics backend, on 127.0.0.1 only. It is not the backend: it serves the
// routes the plug-in calls, behind bearer tokens that its login routes issue for the credentials it is
// started with, and a Socket.IO feed behind the same tokens. It runs no analytics: its events are what
// is posted to its own route /stand-in/emit, and a screenshot is a blank frame.
//
//   BACKEND_ADMIN=user:password BACKEND_USER=user:password [PORT=8080] node server.js
//
// Its own routes, for tests and trials: POST /stand-in/emit {"event": name, "data": object} sends the
// event to every connected socket; DELETE /stand-in/tokens forgets every token it issued.
'use strict';
const http = require('http');
const crypto = require('crypto');
const zlib = require('zlib');
const { Server } = require('socket.io');

function account(name) {
  const value = process.env[name];
  if (!value || !value.includes(':')) throw new Error(`${name} must be set to user:password`);
  const at = value.indexOf(':');
  return { username: value.slice(0, at), password: value.slice(at + 1) };
}
const accounts = { admin: account('BACKEND_ADMIN'), user: account('BACKEND_USER') };
const port = Number(process.env.PORT || 8080);

const tokens = new Set();
const cameras = new Map(); // camera id -> { camera_id, id, source, name, category, options, invert }
let lastId = 0;

function send(res, status, body, type = 'application/json') {
  res.writeHead(status, { 'Content-Type': type });
  res.end(type === 'application/json' ? JSON.stringify(body) : body);
}

function readJson(req) {
  return new Promise(resolve => {
    let text = '';
    req.on('data', chunk => { text += chunk; });
    req.on('end', () => {
      try { resolve(text ? JSON.parse(text) : null); } catch (e) { resolve(undefined); }
    });
  });
}

// A black PNG of the size a camera frame has.
function blankFrame(width, height) {
  const chunk = (type, data) => {
    const body = Buffer.concat([Buffer.from(type), data]);
    const length = Buffer.alloc(4); length.writeUInt32BE(data.length);
    const crc = Buffer.alloc(4); crc.writeUInt32BE(zlib.crc32(body));
    return Buffer.concat([length, body, crc]);
  };
  const header = Buffer.alloc(13);
  header.writeUInt32BE(width, 0); header.writeUInt32BE(height, 4);
  header[8] = 8; header[9] = 0; // 8-bit greyscale
  const rows = Buffer.alloc((width + 1) * height);
  return Buffer.concat([Buffer.from([0x89, 0x50, 0x4e, 0x47, 0x0d, 0x0a, 0x1a, 0x0a]),
    chunk('IHDR', header), chunk('IDAT', zlib.deflateSync(rows)), chunk('IEND', Buffer.alloc(0))]);
}

const ids = camera => ({ camera_id: camera.camera_id, id: camera.id });

async function route(req, res) {
  const url = new URL(req.url, 'http://localhost');
  const path = url.pathname.replace(/\/+$/, '');
  const login = path.match(/^\/api\/v1\/(admin|user)\/login$/);

  if (login && req.method === 'POST') {
    const body = await readJson(req) || {};
    const expected = accounts[login[1]];
    if (body.username !== expected.username || body.password !== expected.password)
      return send(res, 401, { message: 'invalid credentials' });
    const token = crypto.randomBytes(24).toString('hex');
    tokens.add(token);
    return send(res, 200, { payload: { token } });
  }

  if (path === '/stand-in/emit' && req.method === 'POST') {
    const body = await readJson(req) || {};
    io.emit(body.event, body.data);
    return send(res, 200, { payload: { sockets: io.of('/').sockets.size } });
  }
  if (path === '/stand-in/tokens' && req.method === 'DELETE') {
    tokens.clear();
    return send(res, 200, { payload: {} });
  }

  const auth = (req.headers.authorization || '').match(/^Bearer (.+)$/);
  if (!auth || !tokens.has(auth[1])) return send(res, 401, { message: 'unauthorized' });

  if (path === '/api/v1/ping' && req.method === 'GET') return send(res, 200, { payload: 'pong' });

  if (path === '/api/v1/camera' && req.method === 'POST') {
    const body = await readJson(req);
    if (!body || !body.source || !body.name) return send(res, 400, { message: 'source and name are required' });
    for (const camera of cameras.values())
      if (camera.source === body.source && camera.category === body.category)
        return send(res, 409, { message: 'the camera already exists' });
    lastId += 1;
    const camera = { camera_id: `camera-${lastId}`, id: `binding-${lastId}`, source: body.source, name: body.name,
      category: body.category, options: null, invert: false };
    cameras.set(camera.camera_id, camera);
    return send(res, 201, { payload: ids(camera) });
  }

  if (path === '/api/v1/camera/ocs/invert' && req.method === 'PATCH') {
    const body = await readJson(req) || {};
    const camera = cameras.get(body.CameraId);
    if (!camera) return send(res, 404, { message: 'no such camera' });
    camera.invert = Boolean(body.IsFlipImage);
    return send(res, 200, { payload: { camera_id: camera.camera_id, invert: camera.invert } });
  }

  const screenshot = path.match(/^\/api\/v1\/camera\/([^/]+)\/screenshot$/);
  if (screenshot && req.method === 'GET') {
    const found = [...cameras.values()].some(c => c.id === screenshot[1]);
    if (!found) return send(res, 404, { message: 'no such binding' });
    return send(res, 200, blankFrame(1280, 720), 'image/png');
  }

  const one = path.match(/^\/api\/v1\/camera\/([^/]+)$/);
  if (one && (req.method === 'PUT' || req.method === 'DELETE')) {
    const camera = cameras.get(one[1]);
    if (!camera) return send(res, 404, { message: 'no such camera' });
    if (req.method === 'DELETE') {
      cameras.delete(camera.camera_id);
    } else {
      const body = await readJson(req);
      if (!body || !body.options) return send(res, 400, { message: 'options are required' });
      camera.options = body.options;
    }
    return send(res, 200, { payload: ids(camera) });
  }

  return send(res, 404, { message: 'no such route' });
}

const server = http.createServer((req, res) => {
  route(req, res).catch(error => send(res, 500, { message: String(error) }));
});
const io = new Server(server, { cors: { origin: '*' } });
io.use((socket, next) => {
  if (tokens.has(socket.handshake.query.token)) return next();
  return next(new Error('unauthorized'));
});

server.listen(port, '127.0.0.1', () => console.log(`backend stand-in on http://127.0.0.1:${port}/`));
