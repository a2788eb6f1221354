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
const endedSessions = new Set(); // tokens of sessions ended by the same account's login elsewhere
const mersSessions = new Set();  // tokens of sessions opened at the MERS sets' address (/mers) by a merspass login
const results = [];           // every trial list sent: {userId, questionId, status, difficulty, trialsList}
const logs = { pixel: [], analytics: [], pllog: [] };
const gameStatuses = []; // what students' games answered to the teacher's game_status
const missions = data.missions; // creative-space missions, with those created: {uniqueId, content, suggestedAnswer, createdBy, ...}
const plays = [];             // creative-space plays: {questionUniqueId, name, status, trialsList}
const arbgQuestions = [];     // ThunderGo questions with their trials
const classroomResults = [];  // classroom rounds: {questionId, status, trialsList}
let nextGuestId = 9000;
// What the version answer says of the app, set by /control/update.
let appUpdate = { needUpdate: false, force: false, appUrl: '' };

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

function loc(text) {
  return { zh_HK: text, zh_CN: text, en_US: text, es_MX: text, th_TH: text, ko_KR: text };
}

function map(file) {
  return JSON.parse(fs.readFileSync(path.join(levelFolder, file), 'utf8'));
}

// A map for the given number of players: each player walks its own row to its own goal.
function teamMap(players) {
  const m = map('question_1.json');
  m.players = []; m.stageMap = []; m.presetCommand = [];
  for (let p = 0; p < players; p++) {
    m.players.push({ startPosX: 0, startPosY: p * 2, startPosZ: 0, startRotation: 4, team: p + 1, endPosX: 2, endPosY: p * 2, endPosZ: 0 });
    m.stageMap.push({ posX: 0, posY: p * 2, posZ: 0, typeId: 1 }, { posX: 1, posY: p * 2, posZ: 0, typeId: 1 });
  }
  return m;
}

// A blank 1x1 PNG: the stand-in has no art.
const blankPng = Buffer.from('89504e470d0a1a0a0000000d49484452000000010000000108060000001f15c4890000000d4944415478da63f8ffff3f0005fe02fea7d6a4c80000000049454e44ae426082', 'hex');

function allQuestions() {
  const out = [];
  for (const product of Object.keys(productFiles))
    for (const level of levelsOf(product))
      for (const stage of level.stages)
        for (const q of stage.questions) out.push({ product: product, level: level, stage: stage, question: q });
  return out;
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
    programList: account.programList || [],
    levels: progressFor(account, product)
  };
}

function recordResults(account, list) {
  for (const r of list || []) {
    results.push({ userId: account.userId, questionId: parseInt(r.questionId, 10), status: r.status, difficulty: r.difficulty, trialsList: r.trialsList || [] });
  }
}

function login(account, mers) {
  for (const [old, other] of sessions) if (other === account) { sessions.delete(old); endedSessions.add(old); }
  const token = newToken();
  sessions.set(token, account);
  if (mers) mersSessions.add(token);
  return envelope(userResult(account, token));
}

// Whether the session may have a question's map: Hour of Code's are every session's, the others
// belong to the program that holds them (MERS sessions play the Full Version's), or to a room playing it.
function holdsQuestion(token, found) {
  const account = accountFor(token);
  if (!account) return false;
  const programs = (account.programList || []).map(p => p.type);
  const room = roomOf(account.userId);
  return found.product === 'lc-hour-of-code' || (found.product === 'lc' && (programs.includes('learning-centre') || mersSessions.has(token)))
    || (found.product === 'lc-explorer-program' && programs.includes('explorer-program')) || (!!room && String(room.questionId) === String(found.question.id));
}

const routes = {
  'GET /health': () => ({ ok: true }),
  'POST /api/version': (body, base) => envelope({
    uniqueID: body.uniqueID || crypto.randomUUID(),
    neeedToUpdate: appUpdate.needUpdate,
    isForce: appUpdate.force ? 1 : 0,
    appUrl: appUpdate.appUrl,
    configuration: { learningCentre: { showInAppReportButton: true } },
    externalLogin: { edmodo: data.edmodo },
    content: { level: levelContent(base), question: [] }
  }),
  'POST /api/user/login': (body, base, mers) => {
    const account = data.accounts.find(a => a.username === body.username);
    if (!account || account.password !== body.password) return failure(400, 'INCORRECT_LOGIN');
    // MERS access is paid: no account of the shipped data holds it, and the MERS server knows no other login.
    if (mers !== (body.loginType === 'merspass')) return failure(400, 'INCORRECT_LOGIN');
    if (mers && !account.mersAccess) return failure(403, 'NO_MERS_ACCESS');
    return login(account, mers);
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
    if (account && account.loginBlocked) return failure(406, 'STUDENT_LOGIN_BLOCKED');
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
  'POST /api/global/main': (body) => envelope({ lang: body.lang, product: body.product }),
  'POST /api/question/level/list': (body, base, mers) => {
    const account = accountFor(body.token);
    if (!mers) return failure(404, 'Not found'); // the MERS planets are the MERS server's
    if (!account) return failure(401, 'Token expired');
    const progress = progressFor(account, 'lc');
    return envelope(levelsOf('lc').map((level, i) => {
      const stages = progress[i] ? progress[i].stages : [];
      return { id: level.id, levelName: 'Level ' + level.order, levelNickname: level.levelName.en_US, collectedStars: stages.reduce((n, st) => n + st.collectedStars, 0),
        totalStars: level.stages.reduce((n, st) => n + st.totalStars, 0), imagePath: '/images/planet_' + level.id + '.png' };
    }));
  },
  'POST /api/question/stage/list': (body, base, mers) => {
    const account = accountFor(body.token);
    if (!mers) return failure(404, 'Not found');
    if (!account) return failure(401, 'Token expired');
    const levels = levelsOf('lc'), progress = progressFor(account, 'lc');
    const i = levels.findIndex(l => String(l.id) === String(body.levelId));
    if (i < 0) return envelope([]);
    return envelope(levels[i].stages.map((stage, si) => {
      const st = progress[i].stages[si];
      const lang = String(body.lang || 'en-US').replace('-', '_'), say = (text) => text && (text[lang] || text.en_US);
      const info = (i) => ({ objective: say(i.objective), imagesAndText: (i.imagesAndText || []).map(x => ({ image: say(x.image), text: say(x.text) })) });
      return { stageId: stage.id, stageName: stage.name, learningObjective: say(stage.learningObjective), unlocked: st.unlocked,
        stages: stage.questions.map((q, qi) => ({ question_id: q.id, name: q.order, completed: st.questions[qi].completed, nextActiveLevel: st.questions[qi].nextActiveLevel,
          userStarsCollected: st.questions[qi].userStarsCollected, checksum: crypto.createHash('md5').update(JSON.stringify(map(q.fileName))).digest('hex'), showTutorial: !!q.showTutorial, info: info(q.info) })) };
    }));
  },
  'POST /api/question/detail': (body) => {
    const found = allQuestions().find(x => String(x.question.id) === String(body.questionId));
    if (!found) return failure(404, 'No such question');
    return holdsQuestion(body.token, found) ? envelope(map(found.question.fileName)) : failure(403, 'NO_ACCESS');
  },
  'POST /api/collaboration/getGroupDetails': (body) => {
    const room = rooms.get(body.groupUniqueId);
    const result = room ? [{ group_id: room.id, group_unique_id: room.id, status: room.status, is_auto_start: 0, question_id: room.questionId, order: 1, filename_ref: 'question_' + room.questionId + '.json', is_overed: room.status === 'ROUND_ENDED' ? 1 : 0 }] : [];
    return { success: true, errors: [], messages: [], result: result, result_info: {} };
  },
  // The older level list: the planets' names.
  'GET /arcoding/editor/GetAllLevels.php': () => levelsOf('lc').map(level => level.levelName.en_US),
  'POST /api/privateUse/getAllQuestions': (body) => !accountFor(String(body.authorization || '').replace(/^Bearer /, '')) ? failure(401, 'Token expired') : envelope(allQuestions()
    .filter(x => (!body.levelId || String(x.level.id) === String(body.levelId)) && (!body.stageId || String(x.stage.id) === String(body.stageId)))
    .map(x => ({ id: x.question.id, filename_ref: x.question.fileName }))),
  'POST /api/user/question': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    for (const q of body.questions || []) arbgQuestions.push({ userId: account.userId, question: q });
    return envelope([]);
  },
  'POST /api/user/report': (body) => {
    const account = accountFor(body.token);
    if (!account) return failure(401, 'Token expired');
    const progress = progressFor(account, 'lc');
    return envelope(levelsOf('lc').map((level, i) => {
      const questions = progress[i].stages.flatMap(st => st.questions);
      const played = questions.filter(q => q.completed).length, total = questions.length;
      const stars = questions.reduce((n, q) => n + q.userStarsCollected, 0), starTotal = level.stages.reduce((n, st) => n + st.totalStars, 0);
      const score = starTotal ? Math.round(100 * stars / starTotal) : 0;
      const grade = score >= 80 ? 'A' : score >= 60 ? 'B' : score >= 40 ? 'C' : 'D';
      return { levelName: level.levelName.en_US, levelId: level.id, locked: !progress[i].stages[0].unlocked, played: played > 0,
        report: { grade: grade, score: score, timeSpent: 0, missionTotal: total, missionPlayed: played, starTotal: starTotal, starCollected: stars, recommendation: '',
          kpTotal: level.stages.length, kpGained: progress[i].stages.filter(st => st.questions.every(q => q.completed)).length,
          kps: level.stages.map((st, si) => ({ kpName: st.name, grade: grade, id: st.id, score: score })),
          completeness: { complete: { numOfMission: played, percentage: total ? Math.round(100 * played / total) : 0 }, attempted: { numOfMission: played, percentage: total ? Math.round(100 * played / total) : 0 },
            notPlayedYet: { numOfMission: total - played, percentage: total ? Math.round(100 * (total - played) / total) : 0 } },
          tryToImprove: { name: level.stages[0].name, description: '' }, lastUpdateAt: Math.floor(Date.now() / 1000) } };
    }));
  },
  'POST /api/classroom/lesson/list': () => envelope({ lessonLists: data.lessons }),
  'POST /api/classroom/material/list': (body) => {
    const lesson = data.lessons.find(l => String(l.id) === String(body.lessonId));
    return envelope({ materialLists: lesson ? lesson.chapters.flatMap(c => c.materials) : [] });
  },
  'POST /api/classroom/material/detail': (body, base) => {
    const material = data.materials[body.uuid];
    if (!material) return failure(404, 'No such material');
    const pages = [];
    for (let i = 1; i <= material.pages; i++) pages.push({ order: i, type: 'image', content: '', imageUrl: base + '/images/' + body.uuid + '-page' + i + '.png', thumbnailUrl: base + '/images/' + body.uuid + '-thumb' + i + '.png' });
    return envelope({ contentLists: pages });
  },
  'POST /api/classroom/material/question': (body) => {
    const material = data.materials[body.uuid];
    if (!material) return failure(404, 'No such material');
    return envelope({ materialQuestionLists: material.questions.map(q => ({ uuid: q.uuid, difficulty: q.difficulty, noOfPlayers: q.noOfPlayers, order: q.order,
      info: { objective: loc('Reach the goal.'), imagesAndText: [{ image: loc('/images/General_1.png'), text: loc('Use Forward blocks.') }] } })) });
  },
  'POST /api/classroom/material/questionDetail': (body) => {
    const q = Object.values(data.materials).flatMap(m => m.questions).find(x => x.uuid === body.uuid);
    if (!q) return failure(404, 'No such question');
    return envelope({ materialQuestionDetail: q.noOfPlayers > 1 ? teamMap(q.noOfPlayers) : map(q.map) });
  },
  'POST /api/classroom/collaboration/questionDetail': (body) => {
    const players = parseInt(body.players, 10) || 2;
    return envelope({ collaobrationQuestionDetail: Object.assign(teamMap(players), { questionUuid: 'collab-' + players + '-' + (body.difficulty || 'random') }) });
  },
  'POST /api/classroom/result/entireRoundAnswer': (body) => { classroomResults.push(body); return envelope({ resultId: classroomResults.length }); },
  'POST /api/classroom/creativeSpace/submitGeneratedMission': (body) => {
    const mission = { uniqueId: crypto.randomBytes(4).toString('hex'), traps: parseInt(body.traps, 10) || 0, crystals: parseInt(body.crystals, 10) || 0, content: body.content, suggestedAnswer: body.suggestedAnswer,
      createdBy: body.name, email: body.email, createdAtTS: Math.floor(Date.now() / 1000) };
    missions.unshift(mission);
    return envelope({ uniqueId: mission.uniqueId, traps: mission.traps, crystals: mission.crystals, createdBy: mission.createdBy, createdAtTS: mission.createdAtTS });
  },
  'GET /api/classroom/creativeSpace/missionList': (body, base) => {
    const perPage = 10, page = Math.max(1, parseInt(body.page, 10) || 1), last = Math.max(1, Math.ceil(missions.length / perPage));
    const data_ = missions.slice((page - 1) * perPage, page * perPage).map(missionSummary);
    const url = (p) => p >= 1 && p <= last ? base + '/api/classroom/creativeSpace/missionList?page=' + p : '';
    return envelope({ data: data_, total: missions.length, per_total: perPage, current_page: page, last_page: last, from: (page - 1) * perPage + 1, to: (page - 1) * perPage + data_.length,
      prev_page_url: url(page - 1), next_page_url: url(page + 1) });
  },
  'GET /api/classroom/creativeSpace/popularMissionList': () => envelope({ missionList: missions.slice().sort((a, b) => timesCompleted(b) - timesCompleted(a)).slice(0, 10).map(missionSummary) }),
  'POST /api/classroom/creativeSpace/questionDetail': (body) => {
    const mission = missions.find(m => m.uniqueId === body.uniqueId);
    if (!mission) return failure(404, 'No such mission');
    const content = typeof mission.content === 'string' ? JSON.parse(mission.content) : mission.content;
    const answer = typeof mission.suggestedAnswer === 'string' ? JSON.parse(mission.suggestedAnswer) : mission.suggestedAnswer;
    return envelope(Object.assign({}, content, { suggestedAnswer: answer }));
  },
  'POST /api/classroom/creativeSpace/submitMissionAnswer': (body) => { plays.push(body); return envelope([]); },
  'POST /api/classroom/auth/scanCode': (body) => {
    const account = accountFor(body.token);
    const socket = qrWaiting.get(body.content);
    if (!account || !socket) return failure(400, 'Invalid code');
    qrWaiting.delete(body.content);
    const token = newToken();
    sessions.set(token, account);
    socket.emit('loginSuccess', JSON.stringify({ userToken: token, userDisplayName: account.displayName }));
    return envelope([]);
  },
  'POST /pixel': (body) => { logs.pllog.push(...(body.batch || [])); return envelope([]); },
  'POST /api/analytics': (body) => { logs.analytics.push(...(body.contentList || [])); return envelope([]); },
  'POST /api/v1/pixel': (body) => { logs.pixel.push(...(body.contentList || [])); return envelope([]); }
};

function timesCompleted(mission) {
  return plays.filter(p => p.questionUniqueId === mission.uniqueId && p.status === 'complete').length;
}

function missionSummary(mission) {
  const done = plays.filter(p => p.questionUniqueId === mission.uniqueId && p.status === 'complete');
  const best = done.map(p => ({ playBy: p.name, timeSpend: ((p.trialsList || []).slice(-1)[0] || {}).timeSpend || 0 })).sort((a, b) => a.timeSpend - b.timeSpend)[0];
  return { uniqueId: mission.uniqueId, createdBy: mission.createdBy, createdAtTS: mission.createdAtTS, crystals: mission.crystals, traps: mission.traps, compltedCount: done.length, bestPlayer: best || { playBy: '', timeSpend: 0 } };
}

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
    // The MERS sets' server: only its own logins and the sessions they opened mean something there.
    const mers = url.pathname.startsWith('/mers/');
    if (mers) url.pathname = url.pathname.slice(5);
    const body = Object.assign(Object.fromEntries(url.searchParams), parseBody(req, Buffer.concat(chunks).toString('utf8')));
    console.log(req.method + ' ' + url.pathname);
    if (req.method === 'GET' && /^\/(images|web)\//.test(url.pathname)) {
      res.writeHead(200, { 'Content-Type': url.pathname.endsWith('.png') ? 'image/png' : 'text/html' });
      res.end(url.pathname.endsWith('.png') ? blankPng : '<html><body>' + url.pathname + '</body></html>');
      return;
    }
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
    body.authorization = req.headers.authorization;
    const foreign = mers && body.token && !mersSessions.has(body.token);
    res.end(JSON.stringify(endedSessions.has(body.token) ? failure(101, 'OTHER_DEVICE_LOGGED_IN') : foreign ? failure(401, 'Token expired') : route(body, 'http://' + req.headers.host, mers)));
  });
});

const io = new Server(server, { allowEIO3: true, cors: { origin: '*' } });
const online = new Map();    // userId -> {socket, account}
const qrWaiting = new Map(); // QR code text -> socket of the classroom screen that shows it
const rooms = new Map();     // room id -> {id, teacher, questionId, levelKey, map, players: [userId], ready: Map(userId -> answers), status, missionNum}

// A player's account, online or not.
function accountOf(id) {
  const entry = online.get(id);
  return entry ? entry.account : data.accounts.find(a => a.userId === id) || { userId: id, amsUserId: id, displayName: 'Player', gender: 'male' };
}

function roomPlayers(room) {
  return room.players.map((id, i) => ({ account: accountOf(id), index: i }));
}

function toRoom(room, event, payload) {
  for (const id of room.players) {
    const entry = online.get(id);
    if (entry) entry.socket.emit(event, payload);
  }
}

function usersInRoom(room) {
  return { total: room.players.length, question_id: room.questionId,
    userList: roomPlayers(room).map(p => ({ id: p.account.userId, name: p.account.displayName, isHost: p.index === 0, playerNum: p.index })) };
}

// The round begins for the room's players: the start-game data, no one ready, everyone online.
function startGame(room) {
  room.status = 'IN_GAME';
  room.ready = new Map();
  room.startPayload = { roomID: room.id, roomInfo: { map: room.map, level: room.levelKey }, roomStatus: 'IN_GAME', roomNum: 1,
    playerList: roomPlayers(room).map(p => ({ amsID: p.account.amsUserId, name: p.account.displayName, gender: p.account.gender, online: 'true', role: 'player' + (p.index + 1) })),
    questionID: room.questionId, missionNum: room.missionNum };
  toRoom(room, 'start_game', room.startPayload);
  toRoom(room, 'user_ready', { playerList: [] });
  toRoom(room, 'list_online_players', { playerList: roomPlayers(room).map(p => p.account.amsUserId) });
}

// Tells a player who logs in again that a round of its room is going on, playing its result or over.
function reconnectStatus(socket, account) {
  const room = roomOf(account.userId);
  if (room && room.startPayload) socket.emit('check_reconnect_status', Object.assign({}, room.invitation, { status: room.status }));
}

// The room's players who are ready, and those online, as the game reads them.
function readyPlayers(room) {
  return { playerList: [...room.ready.keys()].map(id => accountOf(id).amsUserId) };
}

function onlinePlayers(room) {
  return { playerList: roomPlayers(room).filter(p => online.has(p.account.userId)).map(p => p.account.amsUserId) };
}

function roomOf(userId) {
  return [...rooms.values()].find(r => r.players.includes(userId));
}

io.on('connection', (socket) => {
  let account;
  socket.on('login', (...args) => {
    const token = Array.isArray(args[0]) ? args[0][0] : args[0];
    account = accountFor(token);
    if (account) {
      online.set(account.userId, { socket: socket, account: account });
      socket.emit('login_callback', account.userId);
      reconnectStatus(socket, account);
      const pending = [...rooms.values()].find(r => r.invited.includes(account.username) && !r.players.includes(account.userId));
      if (pending) socket.emit('ask_for_join_room', pending.invitation);
    } else {
      // A screen without a session asks for a QR code; a phone that scans it confirms the login.
      const code = 'cg-login-' + crypto.randomBytes(6).toString('hex');
      qrWaiting.set(code, socket);
      socket.emit('qrcode', code);
    }
  });
  socket.on('logout', () => { if (account) online.delete(account.userId); });
  socket.on('init_webgl', (stageId, answer) => gameStatuses.push({ userId: account && account.userId, stageId: stageId, answer: answer }));
  socket.on('join_room', (roomId) => {
    const room = rooms.get(String(roomId));
    if (!account || !room) return;
    if (!room.players.includes(account.userId) && room.players.length >= room.size) { socket.emit('room_full', 'The room is full'); return; }
    if (!room.players.includes(account.userId)) room.players.push(account.userId);
    toRoom(room, 'users_in_room', usersInRoom(room));
  });
  socket.on('leave_room', (roomId) => {
    const room = rooms.get(String(roomId));
    if (!account || !room) return;
    room.players = room.players.filter(id => id !== account.userId);
    toRoom(room, 'user_left_room', account.displayName);
  });
  socket.on('submit_cmd', (...args) => {
    const room = account && roomOf(account.userId);
    if (!room) return;
    room.ready.set(account.userId, JSON.parse(args[args.length === 3 ? 2 : 5] || '{"answer":[]}').answer || []);
    toRoom(room, 'user_ready', readyPlayers(room));
    if (room.ready.size === room.players.length) {
      room.status = 'PLAYING_ANIMATION';
      toRoom(room, 'simulation_start', { playerCommands: [...room.ready.entries()].map(([id, answers]) => ({ amsID: accountOf(id).amsUserId, answers: answers })) });
      room.ready = new Map();
      toRoom(room, 'user_ready', readyPlayers(room));
    }
  });
  // The host of an older-list room starts it once the room is full.
  socket.on('start_game', () => { const room = account && roomOf(account.userId); if (room) startGame(room); });
  socket.on('cancel_cmd', () => {
    const room = account && roomOf(account.userId);
    if (!room) return;
    room.ready.delete(account.userId);
    toRoom(room, 'user_ready', readyPlayers(room));
  });
  socket.on('mission_complete', () => { const room = account && roomOf(account.userId); if (room) room.status = 'ROUND_ENDED'; });
  socket.on('mission_fail', () => {});
  socket.on('disconnect', () => {
    if (!account || !online.get(account.userId) || online.get(account.userId).socket !== socket) return;
    online.delete(account.userId);
    const room = roomOf(account.userId);
    if (room) toRoom(room, 'list_online_players', onlinePlayers(room));
  });
  // A player back after a restart: the round goes on from the start-game data, and the room learns that the player is online again.
  socket.on('get_group_status', () => { if (account) reconnectStatus(socket, account); });
  socket.on('user_reconnect_to_game', () => {
    const room = account && roomOf(account.userId);
    if (!room || !room.startPayload) return;
    socket.emit('start_game', room.startPayload);
    socket.emit('user_ready', readyPlayers(room));
    toRoom(room, 'user_reconnect_to_game', account.displayName);
    toRoom(room, 'list_online_players', onlinePlayers(room));
  });
});

// The teacher's side of a room, driven by requests to the stand-in (see README).
const controls = {
  'POST /control/invite': (body) => {
    const teacher = data.accounts.find(a => a.role === 'teacher');
    const question = allQuestions().find(x => String(x.question.id) === String(body.questionId || 1));
    const room = { id: String(100 + rooms.size + 1), questionId: question.question.id, levelKey: 1, map: question.question.fileName, size: parseInt(body.players, 10) || 2,
      invited: body.usernames ? String(body.usernames).split(',') : data.accounts.filter(a => a.role === 'student').map(a => a.username),
      players: [], ready: new Map(), status: 'WAITING', missionNum: 1 };
    room.invitation = { groupId: room.id, teacherDisplayName: teacher.displayName,
      questionDetails: { mapName: question.stage.name, levelName: question.level.levelName.en_US, totalPlayer: String(room.size), thumbnail: '/images/map.png' },
      mission: [question.question.info.objective.en_US], status: 'WAITING' };
    rooms.set(room.id, room);
    for (const entry of online.values()) if (room.invited.includes(entry.account.username)) entry.socket.emit('ask_for_join_room', room.invitation);
    return { roomId: room.id };
  },
  'POST /control/start': (body) => {
    const room = rooms.get(String(body.roomId));
    if (!room) return { ok: false };
    startGame(room);
    return { ok: true };
  },
  'POST /control/pause': (body) => { const room = rooms.get(String(body.roomId)); if (room) toRoom(room, 'pause_room'); return { ok: !!room }; },
  'POST /control/unpause': (body) => { const room = rooms.get(String(body.roomId)); if (room) toRoom(room, 'unpause_room'); return { ok: !!room }; },
  'POST /control/kick': (body) => {
    const entry = [...online.values()].find(e => e.account.username === body.username);
    if (entry) entry.socket.emit('kick_out');
    return { ok: !!entry };
  },
  'POST /control/end': (body) => { const room = rooms.get(String(body.roomId)); if (room) { toRoom(room, 'end_game'); rooms.delete(room.id); } return { ok: !!room }; },
  'POST /control/update': (body) => {
    appUpdate = { needUpdate: body.needUpdate !== false && body.needUpdate !== 'false', force: body.force === true || body.force === 'true', appUrl: body.appUrl || '' };
    return appUpdate;
  },
  'POST /control/gameStatus': (body) => {
    const entry = [...online.values()].find(e => e.account.username === body.username);
    if (entry) entry.socket.emit('game_status');
    return { ok: !!entry };
  },
  'GET /control/results': () => ({ results: results, classroomResults: classroomResults, missions: missions, plays: plays, logs: logs, gameStatuses: gameStatuses, qrCodes: [...qrWaiting.keys()], arbgQuestions: arbgQuestions })
};
Object.assign(routes, controls);

server.listen(port, '127.0.0.1', () => console.log('game server stand-in on http://127.0.0.1:' + port));
