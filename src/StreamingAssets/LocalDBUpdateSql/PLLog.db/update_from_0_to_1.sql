CREATE TABLE IF NOT EXISTS DB_Logger (id INTEGER PRIMARY KEY AUTOINCREMENT, app_id TEXT, app_ver TEXT, created_at TEXT, data TEXT, dev_id TEXT, user_id TEXT, os_id TEXT, os_ver TEXT);
CREATE TABLE IF NOT EXISTS micro_behaviour (id INTEGER PRIMARY KEY AUTOINCREMENT, content_json TEXT, is_sent_to_server INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS coding_analytics (id INTEGER PRIMARY KEY AUTOINCREMENT, content_json TEXT, is_sent_to_server INTEGER DEFAULT 0);
