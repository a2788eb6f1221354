// Stand-in for the game's server (a game server is not rebuilt here): the HTTP API under /api/
// and the Socket.IO events, from a small data set of its own (data.json) and what the game sends
// while it runs. It listens on 127.0.0.1 only, on the port of GAME_SERVER_PORT. No account holds a
// paid program, a trial or paid access.
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { Server } = require('socket.io');

const port = parseInt(process.env.GAME_SERVER_PORT || '8765', 10);
const data = JSON.parse(fs.readFileSync(path.join(__dirname, 'data.json'), 'utf8'));

const sessions = new Map();   // token -> account (a guest is an account too)
const results = [];           // every trial list sent: {userId, questionId, status, difficulty, trialsList}
const logs = { pixel: [], analytics: [] };
let nextGuestId = 9000;

function envelope(result, extra) {
  return Object.assign({ success: true, errors: [], messages: [], result: result === undefined ? [] : result, result_info: {} }, extra || {});
}

function failure(code, message) {
  return { success: false, errors: { code: code, message: message }, messages: [message], result: [], result_info: {} };
}

// A zip of the given files (stored, no compression), as the content updates are sent.
function zip(files) {
  const crcTable = Array.from({ length: 256 }, (_, n) => {
    let c = n;
    for (let k = 0; k < 8; k++) c = c & 1 ? 0xEDB88320 ^ (c >>> 1) : c >>> 1;
    return c >>> 0;
  });
  const crc32 = (buf) => {
    let c = 0xFFFFFFFF;
    for (const b of buf) c = crcTable[(c ^ b) & 0xFF] ^ (c >>> 8);
    return (c ^ 0xFFFFFFFF) >>> 0;
  };
  const locals = [], centrals = [];
  let offset = 0;
  for (const [name, data] of files) {
    const nameBuf = Buffer.from(name), crc = crc32(data);
    const local = Buffer.alloc(30);
    local.writeUInt32LE(0x04034b50, 0); local.writeUInt16LE(20, 4); local.writeUInt32LE(crc, 14);
    local.writeUInt32LE(data.length, 18); local.writeUInt32LE(data.length, 22); local.writeUInt16LE(nameBuf.length, 26);
    const central = Buffer.alloc(46);
    central.writeUInt32LE(0x02014b50, 0); central.writeUInt16LE(20, 4); central.writeUInt16LE(20, 6); central.writeUInt32LE(crc, 16);
    central.writeUInt32LE(data.length, 20); central.writeUInt32LE(data.length, 24); central.writeUInt16LE(nameBuf.length, 28);
    central.writeUInt32LE(offset, 42);
    locals.push(local, nameBuf, data);
    centrals.push(central, nameBuf);
    offset += 30 + nameBuf.length + data.length;
  }
  const centralBuf = Buffer.concat(centrals), end = Buffer.alloc(22);
  end.writeUInt32LE(0x06054b50, 0); end.writeUInt16LE(files.length, 8); end.writeUInt16LE(files.length, 10);
  end.writeUInt32LE(centralBuf.length, 12); end.writeUInt32LE(offset, 16);
  return Buffer.concat([...locals, centralBuf, end]);
}

// The level content of each product, as the version answer offers it for download.
const contentProducts = { learning_centre_full: 'levelstage_full_version.json', explorer_program: 'levelstage_explorer.json', hour_of_code: 'levelstage_hour_of_code.json' };

function levelContent(base) {
  return Object.entries(contentProducts).map(([productType, file]) => {
    const data = fs.readFileSync(path.join(levelFolder, file));
    return { productType: productType, checksum: crypto.createHash('md5').update(data).digest('hex'), size: data.length, url: base + '/content/' + productType + '.zip' };
  });
}

function newToken() {
  return crypto.randomBytes(16).toString('hex');
}

function accountFor(token) {
  return token ? sessions.get(token) : undefined;
}

const levelFolder = path.join(__dirname, '..', '..', 'src', 'StreamingAssetsSource', 'level_details');
const productFiles = { 'lc': 'levelstage_full_version.json', 'lc-explorer-program': 'levelstage_explorer.json', 'lc-hour-of-code': 'levelstage_hour_of_code.json' };

function levelsOf(product) {
  const file = productFiles[product];
  return file ? JSON.parse(fs.readFileSync(path.join(levelFolder, file), 'utf8')).levels : [];
}

// Progress in the shape the game reads (levels[] of stages[] of questions[]), computed from the
// results sent: the first stage is open, a stage opens when the one before it is completed, and
// the first mission not yet completed in an open stage is the next one to play.
function progressFor(account, product) {
  const best = new Map();
  for (const r of results) {
    if (r.userId !== account.userId) continue;
    const stars = (r.trialsList || []).reduce((m, t) => Math.max(m, parseInt(t.starCollected, 10) || 0), 0);
    const prev = best.get(r.questionId) || { completed: false, stars: 0 };
    best.set(r.questionId, { completed: prev.completed || r.status === 'complete', stars: Math.max(prev.stars, stars) });
  }
  let open = true;
  return levelsOf(product).map(level => ({
    id: level.id,
    stages: level.stages.map(stage => {
      const unlocked = open;
      let next = unlocked;
      const questions = stage.questions.map(q => {
        const done = best.get(q.id) || { completed: false, stars: 0 };
        const isNext = next && !done.completed;
        if (isNext) next = false;
        return { id: q.id, nextActiveLevel: isNext, completed: done.completed, userStarsCollected: done.stars };
      });
      open = unlocked && questions.every(q => q.completed);
      return { id: stage.id, unlocked: unlocked, collectedStars: questions.reduce((n, q) => n + q.userStarsCollected, 0), questions: questions };
    })
  }));
}

function userResult(account, token, product) {
  return {
    userToken: token,
    displayName: account.displayName,
    gender: account.gender,
    role: account.role,
    userId: account.userId,
    ams_user_id: account.amsUserId,
    uuid: account.uuid,
    preferredLevel: 0,
    preferredStage: 0,
    programList: [],
    levels: progressFor(account, product)
  };
}

function recordResults(account, list) {
  for (const r of list || []) {
    results.push({ userId: account.userId, questionId: parseInt(r.questionId, 10), status: r.status, difficulty: r.difficulty, trialsList: r.trialsList || [] });
  }
}

function login(account) {
  const token = newToken();
  sessions.set(token, account);
  return envelope(userResult(account, token));
}

const routes = {
  'GET /health': () => ({ ok: true }),
  'POST /api/version': (body, base) => envelope({
    uniqueID: body.uniqueID || crypto.randomUUID(),
    neeedToUpdate: false,
    isForce: 0,
    appUrl: '',
    configuration: { learningCentre: { showInAppReportButton: true } },
    externalLogin: { edmodo: data.edmodo },
    content: { level: levelContent(base), question: [] }
  }),
  'POST /api/user/login': (body) => {
    const account = data.accounts.find(a => a.username === body.username);
    if (!account || account.password !== body.password) return failure(400, 'INCORRECT_LOGIN');
    return login(account);
  },
  'POST /api/user/login/guest': () => {
    const id = nextGuestId++;
    return login({ userId: id, amsUserId: id, uuid: 'guest-' + id, displayName: 'Guest', gender: 'male', role: 'student', guest: true });
  },
  'POST /api/user/login/google': (body) => {
    const account = data.accounts.find(a => a.googleAuthCode && a.googleAuthCode === body.auth_code);
    return account ? login(account) : failure(400, 'INCORRECT_LOGIN');
  },
  'POST /api/user/login/edmodo': (body) => {
    const account = data.accounts.find(a => a.edmodoToken && a.edmodoToken === body.token);
    return account ? login(account) : failure(400, 'INCORRECT_LOGIN');
  },
  'POST /api/user/profile': (body) => {
    const account = accountFor(body.token);
    return account ? envelope(userResult(account, body.token)) : failure(401, 'Token expired');
  },
  'PUT /api/user/profile': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    if (body.displayName) account.displayName = body.displayName;
    if (body.gender) account.gender = body.gender;
    return envelope(userResult(account, body.token));
  },
  'POST /api/user/logout': (body) => {
    const account = accountFor(body.token);
    if (account) recordResults(account, body.resultList);
    sessions.delete(body.token);
    return envelope([]);
  },
  'POST /api/global/userProgress': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    recordResults(account, body.resultList);
    return envelope(userResult(account, body.token, body.product));
  },
  'POST /api/result/offlineData': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    recordResults(account, body.resultList);
    return envelope([]);
  },
  'POST /api/result/entireRoundAnswer': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    recordResults(account, [body]);
    return envelope({ resultId: results.length });
  },
  'POST /api/result/updateDifficulty': (body) => {
    const r = results[parseInt(body.resultId, 10) - 1];
    if (r) r.difficulty = body.difficulty;
    return envelope([]);
  },
  'POST /api/analytics': (body) => { logs.analytics.push(...(body.contentList || [])); return envelope([]); },
  'POST /api/v1/pixel': (body) => { logs.pixel.push(...(body.contentList || [])); return envelope([]); }
};

function parseBody(req, text) {
  const type = req.headers['content-type'] || '';
  if (type.includes('application/json')) {
    try { return JSON.parse(text || '{}'); } catch (e) { return {}; }
  }
  return Object.fromEntries(new URLSearchParams(text));
}

const server = http.createServer((req, res) => {
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    const url = new URL(req.url, 'http://127.0.0.1');
    const body = Object.assign(Object.fromEntries(url.searchParams), parseBody(req, Buffer.concat(chunks).toString('utf8')));
    console.log(req.method + ' ' + url.pathname);
    const content = url.pathname.match(/^\/content\/(\w+)\.zip$/);
    if (req.method === 'GET' && content && contentProducts[content[1]]) {
      res.writeHead(200, { 'Content-Type': 'application/zip' });
      res.end(zip([['levelstage.json', fs.readFileSync(path.join(levelFolder, contentProducts[content[1]]))]]));
      return;
    }
    const route = routes[req.method + ' ' + url.pathname];
    if (!route) {
      res.writeHead(404, { 'Content-Type': 'application/json' });
      res.end(JSON.stringify(failure(404, 'Not found')));
      return;
    }
    res.writeHead(200, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(route(body, 'http://' + req.headers.host)));
  });
});

const io = new Server(server, { allowEIO3: true, cors: { origin: '*' } });
io.on('connection', (socket) => {
  socket.on('login', (...args) => {
    const token = Array.isArray(args[0]) ? args[0][0] : args[0];
    const account = accountFor(token);
    if (account) socket.emit('login_callback', account.userId);
  });
  socket.on('logout', () => {});
});

server.listen(port, '127.0.0.1', () => console.log('game server stand-in on http://127.0.0.1:' + port));
