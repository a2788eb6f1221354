using Dallatix.Core;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Dallatix.PixelLog;
using static Dallatix.Database.DBEnum;

namespace Dallatix.Database {
    public static class DBCommonManager {
        /// <summary>
        /// NotReady while preparation runs and Ready once both DBs are prepared. It becomes Failed
        /// after an exception caught in InitDB or a failed copy of a local file. Other code reads
        /// it through GetCurrentDBStatus.
        /// </summary>
        private static DBStatus currentDBStatus;

        /// <summary>
        /// Opened lazily by GetSqlDB and then reused, so every query and version change for a DB
        /// type goes through this one instance.
        /// </summary>
        private static SqliteDatabase plLogDB;
        private static SqliteDatabase gameDB;

        /// <summary>
        /// Ordered script names per DB type: the script at index i moves a DB from version i to i +
        /// 1, so the list's Count is the latest version. A type without an entry is treated as
        /// having zero scripts.
        /// </summary>
        public static Dictionary<DBType, List<string>> UpdateSQLFileNameListDict = new Dictionary<DBType, List<string>> {
            { DBType.PLLog, PixelLogDBUpdateDetails.PLLogDBUpdateSQLFileNameList },
            { DBType.GameDB, GameDBUpdateDetails.GameDBUpdateSQLFileNameList }
        };
        /// <summary>
        /// Resets the status first, so a repeated call shows NotReady until the chain finishes
        /// again. The catch covers exceptions that escape PrepareAllDB on this call stack and marks
        /// the status Failed.
        /// </summary>
        public static void InitDB() {
            currentDBStatus = DBStatus.NotReady;

            try {
                PrepareAllDB();
            } catch(Exception e) {
                Debug.LogError(e.Message);
                currentDBStatus = DBStatus.Failed;
            }
        }

        /// <summary>
        /// Returns the cached connection for the type, creating it at the persistent-storage path
        /// on first use; a value outside the two known types gets null. Inside this class it is
        /// reached only once PrepareDB knows the file exists in persistent storage.
        /// </summary>
        public static SqliteDatabase GetSqlDB(DBType dbType) {
            switch(dbType) {
                case DBType.PLLog: {
                    if(plLogDB == null) {
                        plLogDB = new SqliteDatabase(GetDBPersistentPath(dbType));
                    }
                    return plLogDB;
                }
                case DBType.GameDB: {
                    if(gameDB == null) {
                        gameDB = new SqliteDatabase(GetDBPersistentPath(dbType));
                    }
                    return gameDB;
                }
            }
            return null;
        }

        public static DBStatus GetCurrentDBStatus() {
            return currentDBStatus;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal, e.g. it's becomes
        /// it''s. Null stays null, and string concatenation then turns it into an empty literal ''.
        /// </summary>
        private static string EscapeSqlString(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds a WHERE clause only when at least one dictionary has entries, joining conditions
        /// with AND in the order string, int, long. String values are quoted and escaped, and
        /// numbers are written as digits. Example: table items, string {title: it's}, int {level:
        /// 3} gives SELECT * FROM items WHERE title = 'it''s' AND level = 3; with no conditions the
        /// result is SELECT * FROM items;
        /// </summary>
        public static string ConstructSimpleSelectAllStatement(string tableName, Dictionary<string, string> stringWhereClauseDict = null, Dictionary<string, int> intWhereClauseDict = null, Dictionary<string, long> longWhereClauseDict = null) {
            string sql = "SELECT * FROM " + tableName;

            if((stringWhereClauseDict != null && stringWhereClauseDict.Count > 0)
               || (intWhereClauseDict != null && intWhereClauseDict.Count > 0)
               || (longWhereClauseDict != null && longWhereClauseDict.Count > 0)) {

                List<string> whereClauseList = new List<string>();

                if(stringWhereClauseDict != null && stringWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in stringWhereClauseDict) {
                        whereClauseList.Add(whereClauseItem.Key + " = '" + EscapeSqlString(whereClauseItem.Value) + "'");
                    }
                }

                if(intWhereClauseDict != null && intWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in intWhereClauseDict) {
                        whereClauseList.Add(whereClauseItem.Key + " = " + whereClauseItem.Value.ToString());
                    }
                }

                if(longWhereClauseDict != null && longWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in longWhereClauseDict) {
                        whereClauseList.Add(whereClauseItem.Key + " = " + whereClauseItem.Value.ToString());
                    }
                }

                string csvWhereClauseList = string.Join(" AND ", whereClauseList.ToArray());
                sql += " WHERE " + csvWhereClauseList;
            }

            sql += ";";

            return sql;
        }

        /// <summary>
        /// Each loop adds a column name and its value together, so the two lists stay aligned
        /// position by position. Example: string {name: a}, long {score: 10} gives INSERT INTO t
        /// (name, score) VALUES ('a', 10);. With every dictionary null or empty the result is just
        /// INSERT INTO t;
        /// </summary>
        public static string ConstructSimpleInsertStatement(string tableName, Dictionary<string, string> stringInsertClauseDict = null, Dictionary<string, int> intInsertClauseDict = null, Dictionary<string, long> longInsertClauseDict = null) {
            string sql = "INSERT INTO " + tableName;

            if((stringInsertClauseDict != null && stringInsertClauseDict.Count > 0)
               || (intInsertClauseDict != null && intInsertClauseDict.Count > 0)
               || (longInsertClauseDict != null && longInsertClauseDict.Count > 0)) {

                List<string> insertColNameList = new List<string>();
                List<string> insertColValueList = new List<string>();

                if(stringInsertClauseDict != null && stringInsertClauseDict.Count > 0) {
                    foreach(var insertClauseItem in stringInsertClauseDict) {
                        insertColNameList.Add(insertClauseItem.Key);
                        insertColValueList.Add("'" + EscapeSqlString(insertClauseItem.Value) + "'");
                    }
                }

                if(intInsertClauseDict != null && intInsertClauseDict.Count > 0) {
                    foreach(var insertClauseItem in intInsertClauseDict) {
                        insertColNameList.Add(insertClauseItem.Key);
                        insertColValueList.Add(insertClauseItem.Value.ToString());
                    }
                }

                if(longInsertClauseDict != null && longInsertClauseDict.Count > 0) {
                    foreach(var insertClauseItem in longInsertClauseDict) {
                        insertColNameList.Add(insertClauseItem.Key);
                        insertColValueList.Add(insertClauseItem.Value.ToString());
                    }
                }

                string csvInsertColNameList = string.Join(", ", insertColNameList.ToArray());
                string csvInsertColValueList = string.Join(", ", insertColValueList.ToArray());
                sql += " (" + csvInsertColNameList + ") VALUES (" + csvInsertColValueList + ");";
            } else {
                sql += ";";
            }
            return sql;
        }

        /// <summary>
        /// Collects SET pairs and WHERE conditions into separate lists. It then appends SET (joined
        /// by commas) and WHERE (joined by AND), each only when its list has entries. Example: int
        /// set {level: 4}, string where {id: x} gives UPDATE t SET level = 4 WHERE id = 'x';
        /// </summary>
        public static string ConstructSimpleUpdateStatement(string tableName, Dictionary<string, string> stringUpdateClauseDict = null,
            Dictionary<string, int> intUpdateClauseDict = null, Dictionary<string, long> longUpdateClauseDict = null, Dictionary<string, string> stringWhereClauseDict = null,
            Dictionary<string, int> intWhereClauseDict = null, Dictionary<string, long> longWhereClauseDict = null) {
            List<string> sqlUpdateClauseList = new List<string>();
            List<string> sqlWhereClauseList = new List<string>();


            if((stringUpdateClauseDict != null && stringUpdateClauseDict.Count > 0)
                || (intUpdateClauseDict != null && intUpdateClauseDict.Count > 0)
                || (longUpdateClauseDict != null && longUpdateClauseDict.Count > 0)) {

                if(stringUpdateClauseDict != null && stringUpdateClauseDict.Count > 0) {
                    foreach(var updateClauseItem in stringUpdateClauseDict) {
                        sqlUpdateClauseList.Add(updateClauseItem.Key + " = '" + EscapeSqlString(updateClauseItem.Value) + "'");
                    }
                }

                if(intUpdateClauseDict != null && intUpdateClauseDict.Count > 0) {
                    foreach(var updateClauseItem in intUpdateClauseDict) {
                        sqlUpdateClauseList.Add(updateClauseItem.Key + " = " + updateClauseItem.Value.ToString());
                    }
                }

                if(longUpdateClauseDict != null && longUpdateClauseDict.Count > 0) {
                    foreach(var updateClauseItem in longUpdateClauseDict) {
                        sqlUpdateClauseList.Add(updateClauseItem.Key + " = " + updateClauseItem.Value.ToString());
                    }
                }
            }

            if((stringWhereClauseDict != null && stringWhereClauseDict.Count > 0)
                || (intWhereClauseDict != null && intWhereClauseDict.Count > 0)
                || (longWhereClauseDict != null && longWhereClauseDict.Count > 0)) {

                if(stringWhereClauseDict != null && stringWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in stringWhereClauseDict) {
                        sqlWhereClauseList.Add(whereClauseItem.Key + " = '" + EscapeSqlString(whereClauseItem.Value) + "'");
                    }
                }

                if(intWhereClauseDict != null && intWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in intWhereClauseDict) {
                        // The int and long values are concatenated directly, which gives the same
                        // digits as the explicit ToString calls used elsewhere.
                        sqlWhereClauseList.Add(whereClauseItem.Key + " = " + whereClauseItem.Value);
                    }
                }

                if(longWhereClauseDict != null && longWhereClauseDict.Count > 0) {
                    foreach(var whereClauseItem in longWhereClauseDict) {
                        sqlWhereClauseList.Add(whereClauseItem.Key + " = " + whereClauseItem.Value);
                    }
                }
            }

            string sql = "UPDATE " + tableName;

            if(sqlUpdateClauseList.Count > 0) {
                sql += " SET ";
                sql += string.Join(", ", sqlUpdateClauseList.ToArray());
            }

            if(sqlWhereClauseList.Count > 0) {
                sql += " WHERE ";
                sql += string.Join(" AND ", sqlWhereClauseList.ToArray());
            }

            sql += ";";

            return sql;
        }

        /// <summary>
        /// Nests the second PrepareDB inside the first one's completion callback, so GameDB is
        /// prepared only after PLLog finishes, and Ready is set only when both have. If PLLog's
        /// local file fails, its callback never runs, so GameDB is left untouched and the status
        /// stays Failed.
        /// </summary>
        private static void PrepareAllDB() {
            PrepareDB(DBType.PLLog, () => {
                PrepareDB(DBType.GameDB, () => {
                    currentDBStatus = DBStatus.Ready;
                    Debug.Log("DB are ready in use");
                });
            });
        }

        /// <summary>
        /// The existence check is taken before any copy, so it records whether this run created the
        /// file. An existing file is upgraded through CheckUpdateDB. A freshly copied file is
        /// stamped with the latest version without running any script, so scripts run only on files
        /// that were already in persistent storage.
        /// </summary>
        private static void PrepareDB(DBType dbType, Action onFinished) {
            bool isDBAlreadyExist = IsDBExistInLocal(dbType);
            Action<bool> onLocalFileReady = isSuccess => {
                if(isSuccess) {
                    if(isDBAlreadyExist) {
                        CheckUpdateDB(dbType, isUpdateSuccess => {
                            if(!isUpdateSuccess) {
                                Debug.LogError(dbType.ToString() + " cannot be updated. Please check.");
                                currentDBStatus = DBStatus.Failed;
                                return;
                            }
                            if(onFinished != null) {
                                onFinished();
                            }
                        });
                    } else {
                        SetToDBLatestVersion(dbType);
                        if(onFinished != null) {
                            onFinished();
                        }
                    }
                } else {
                    Debug.LogError(dbType.ToString() + " cannot be initialized. Please check.");
                    currentDBStatus = DBStatus.Failed;
                }
            };

            if(!isDBAlreadyExist) {
                GameUtil.Instance.CopyLocalFile(GetDBStreamingAssetsPath(dbType), GetDBPersistentPath(dbType), false, onLocalFileReady);
            } else {
                // An existing file needs no copy, so the shared callback runs at once with
                // success.
                onLocalFileReady(true);
            }
        }

        private static bool IsDBExistInLocal(DBType dbType) {
            if(File.Exists(GetDBPersistentPath(dbType))) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// The fallback after the switch returns the same name as GameDB for any other value.
        /// </summary>
        private static string GetDBFileName(DBType dbType) {
            switch(dbType) {
                case DBType.PLLog:
                    return "PLLog.db";
                case DBType.GameDB:
                    return "coding.db";
            }
            return "coding.db";
        }

        private static string GetDBStreamingAssetsPath(DBType dbType) {
            return Application.streamingAssetsPath + "/" + GetDBFileName(dbType);
        }

        private static string GetDBPersistentPath(DBType dbType) {
            return Application.persistentDataPath + "/" + GetDBFileName(dbType);
        }

        /// <summary>
        /// Scripts sit in a folder named after the DB file, e.g. &lt;streaming
        /// assets&gt;/LocalDBUpdateSql/PLLog.db/&lt;script name&gt;.
        /// </summary>
        private static string GetDBUpdateSqlFolderPath(DBType dbType) {
            return Application.streamingAssetsPath + "/LocalDBUpdateSql/" + GetDBFileName(dbType);
        }

        /// <summary>
        /// Compares the stored user_version with the script count and runs the missing scripts in
        /// order; when the DB is already current it reports true at once. Example: with three
        /// scripts and a stored version of 1, the scripts at index 1 and 2 run, ending at version
        /// 3.
        /// </summary>
        private static void CheckUpdateDB(DBType dbType, Action<bool> onFinished) {
            Debug.Log("Start update local DB. DB Type : " + dbType.ToString());

            List<string> updateSQLFileNameList = new List<string>();
            if(UpdateSQLFileNameListDict.ContainsKey(dbType)) {
                updateSQLFileNameList = UpdateSQLFileNameListDict[dbType];
            }
            int latestVersionNo = updateSQLFileNameList.Count;

            int versionNo = GetDBVersion(dbType);
            if(versionNo < latestVersionNo) {
                Debug.Log("Current DB version = " + versionNo + " and latest version = " + latestVersionNo + " . Need to update DB version");

                // Update
                StartUpdateVersion(dbType, updateSQLFileNameList, versionNo, latestVersionNo, isSuccess => {
                    // Update done
                    if(isSuccess) {
                        Debug.Log("Finished update local DB. DB Type : " + dbType.ToString());
                    } else {
                        Debug.LogError("Failed to update local DB. DB Type : " + dbType.ToString());
                    }

                    if(onFinished != null) {
                        onFinished(isSuccess);
                    }
                });
            } else {
                Debug.Log("Current DB version is latest. No need to update DB version");
                if(onFinished != null) {
                    onFinished(true);
                }
            }
        }

        private static int GetDBVersion(DBType dbType) {
            var db = GetSqlDB(dbType);
            string selectSql = "PRAGMA user_version";
            DataTable versionDT = db.ExecuteQuery(selectSql);
            Debug.Log("DBVersion = " + versionDT.Rows[0]["user_version"].ToString());
            return int.Parse(versionDT.Rows[0]["user_version"].ToString());
        }

        private static void SetToDBLatestVersion(DBType dbType) {
            List<string> updateSQLFileNameList = new List<string>();
            if(UpdateSQLFileNameListDict.ContainsKey(dbType)) {
                updateSQLFileNameList = UpdateSQLFileNameListDict[dbType];
            }
            int latestVersionNo = updateSQLFileNameList.Count;

            SetDBVersion(dbType, latestVersionNo);
        }

        private static void SetDBVersion(DBType dbType, int version) {
            var db = GetSqlDB(dbType);
            string updateVersionSql = "PRAGMA user_version = " + version;
            db.ExecuteQuery(updateVersionSql);
        }

        /// <summary>
        /// Runs one script per step and recurses from that script's completion callback, so scripts
        /// apply strictly one after another, and a failure stops the chain with false. Trace from 1
        /// to 3: list[1] runs and the version becomes 2, then list[2] runs and it becomes 3, then
        /// from equals to and the method reports true.
        /// </summary>
        private static void StartUpdateVersion(DBType dbType, List<string> updateSqlList, int fromVersion, int toVersion, Action<bool> onFinished) {
            if(fromVersion < toVersion) {
                // Stops with false when the next version has no script, because list[fromVersion]
                // would be out of range.
                if(fromVersion >= updateSqlList.Count) {
                    Debug.LogError("Fail to update DB to version " + fromVersion + " . Version no exceed the update sql file count.");
                    if(onFinished != null) onFinished(false);
                    return;
                }
                string updateSqlFileName = updateSqlList[fromVersion];
                string ScriptFilePath = GetDBUpdateSqlFolderPath(dbType) + "/" + updateSqlFileName;
                // The script at index fromVersion produces version fromVersion + 1.
                UpdateSQLFile(dbType, ScriptFilePath, fromVersion + 1, isSuccess => {
                    // Update done
                    if(isSuccess) {
                        StartUpdateVersion(dbType, updateSqlList, fromVersion + 1, toVersion, onFinished);
                    } else {
                        if(onFinished != null) onFinished(false);
                        return;
                    }
                });
            } else {
                if(onFinished != null) onFinished(true);
                return;
            }
        }

        /// <summary>
        /// Reads the script as an array of statements and runs each non-blank one on the shared
        /// connection. Only after that does it store destVersion, so the version moves forward once
        /// every statement in the file has been executed.
        /// </summary>
        private static void UpdateSQLFile(DBType dbType, string updateScriptFilePath, int destVersion, Action<bool> onFinished) {
            Debug.Log("Try to update DB to version " + destVersion);

            GameUtil.Instance.ReadStreamingAssetFile(updateScriptFilePath, true, textArray => {
                // A null result counts as a missing file and reports failure without touching the
                // version.
                if(textArray == null) {
                    Debug.LogError("Fail to update DB to version " + destVersion + " . Update script file does not exist : " + updateScriptFilePath);
                    if(onFinished != null) onFinished(false);
                    return;
                }

                var db = GetSqlDB(dbType);
                foreach(var updateSql in textArray) {
                    // Blank or whitespace-only entries are skipped so empty lines never reach
                    // ExecuteQuery.
                    if(updateSql.Trim() != string.Empty) {
                        db.ExecuteQuery(updateSql);
                    }
                }

                SetDBVersion(dbType, destVersion);

                Debug.Log("DB version updated to " + destVersion);

                if(onFinished != null) onFinished(true);
                return;
            });
        }

    }

}
