/*
 * Records usage events in the local SQLite database PLLog.db and uploads them in batches.
 * initWithUserInfo must be called first: until it sets plLogSetting, logEvent and the batch check
 * return at once. Each logEvent inserts one row into DB_Logger, then checks whether the oldest
 * rows fill a batch of UploadRecordFrequency. A full batch is posted as JSON through a
 * NetworkManager on the same GameObject and deleted after a success reply. After a failure the
 * rows stay, and a later full batch sends them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PLLog : Singleton<PLLog>
{
    PLLoggerSetting plLogSetting;
    SqliteDatabase sqlDB;
    NetworkManager networkManager;
    bool isUploading;

    /// <summary>
    /// Entries follow the order of TouchEventType, so casting the enum to int indexes its name
    /// here.
    /// </summary>
    public static string[] TouchEventTypeString = {
        "TouchEventTypeTouchUp",
        "TouchEventTypeTouchDown",
        "TouchEventTypeDragBegin",
        "TouchEventTypeDragEnd",
        "TouchEventTypeUnknown" };

    public enum GameEventType
    {
        Button
    }

    public enum TouchEventType
    {
        TouchEventTypeTouchUp = 0, // Touch up
        TouchEventTypeTouchDown, // Touch down
        TouchEventTypeDragBegin,
        TouchEventTypeDragEnd,
        TouchEventTypeUnknown
    };

    protected PLLog()
    {
        LinkToDataBase();
    }

    private void Awake()
    {
        // The NetworkManager component and the database handle are created together, and only
        // while networkManager is still unset.
        if (networkManager == null)
        {
            networkManager = this.gameObject.AddComponent(typeof(NetworkManager)) as NetworkManager;
            sqlDB = new SqliteDatabase("PLLog.db");
        }
    }

    void LinkToDataBase()
    {
    }


    public SqliteDatabase GetPLLogDB()
    {
        return sqlDB;
    }

    public string GetPLLogVersionNumber()
    {
        return "0.0.1";
    }

    public void ForceUploadAllRecord()
    {
        
    }

    public void logEvent(string Event, PLLog.TouchEventType touchEvent, string category, string label)
    {
        if(object.ReferenceEquals(plLogSetting, null))
        {
            return;
        }


        // created_at is the whole number of seconds from this reference instant to now; the cast
        // to ulong drops the fraction.
        DateTime Jan1970 = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        double javaTimeStamp = (DateTime.UtcNow - Jan1970).TotalSeconds;
        ulong receiveTime = (ulong)javaTimeStamp;


        // The event is stored as a hand-built JSON object in which TouchEvent is the enum's
        // integer in quotes; for example, TouchEventTypeDragBegin is written as the string 2.
        string data = "{" +
            "\"Event\" : \"" + EscapeJson(Event) + "\", " +
            "\"TouchEvent\" : \"" + (int)touchEvent + "\", " +
            "\"Category\" : \"" + EscapeJson(category) + "\", " +
            "\"Label\" : \"" + EscapeJson(label) + "\"" +
        "}";

        // Every text value goes through EscapeSql because it is placed inside single quotes in
        // this statement.
        string rowData = "INSERT INTO DB_Logger (" +
            "app_id " +
            ",app_ver" +
            ",created_at" +
            ",data" +
            ",dev_id" +
            ",user_id) " +
            "VALUES ('" +
            EscapeSql(plLogSetting.AppID) + "' , '" +
            EscapeSql(plLogSetting.AppVer) + "', '" +
            receiveTime + "', '" +
            EscapeSql(data) + "', '" +
            EscapeSql(plLogSetting.DevID) + "', '" +
            EscapeSql(plLogSetting.UserID) + "')";

        sqlDB.ExecuteNonQuery(rowData);

        CheckContentCountAndUpload();
    }

    /// <summary>
    /// Doubles each single quote, which is how a quote is written inside an SQL literal: O'Neil
    /// becomes O''Neil. A null stays null, and string concatenation then writes it as an empty
    /// literal.
    /// </summary>
    static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    static string EscapeJson(string value)
    {
        return value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    void CheckContentCountAndUpload()
    {
        if (object.ReferenceEquals(plLogSetting, null))
        {
            return;
        }
        // Reads at most one batch, oldest first by ROWID. SQLite table names ignore case, so
        // DB_LOGGER is the same DB_Logger table that logEvent writes to.
        string sqlSelectStatement =
            "SELECT * FROM DB_LOGGER " +
            "ORDER BY ROWID ASC " +
            "LIMIT " + plLogSetting.UploadRecordFrequency;

        DataTable anser = sqlDB.ExecuteQuery(sqlSelectStatement);

        Debug.Log("CheckContentCountAndUpload");
        // An upload starts only when a full batch is waiting. With a frequency of 10, the tenth
        // stored event triggers it and the first nine do not.
        if (anser.Rows.Count >= plLogSetting.UploadRecordFrequency)
        {
            UploadContent(anser.Rows);
        }
    }

    void UploadContent(List<DataRow> rows)
    {
        if (isUploading)
        {
            return;
        }
        JSONNode all_json = new JSONClass();

        JSONArray logs = new JSONArray();

        foreach (DataRow row in rows)
        {
            //data content into
            JSONNode data_json = new JSONClass();
            JSONNode item_json = new JSONClass();

            item_json.Add("app_id", string.Empty + row["app_id"]);
            item_json.Add("app_ver", string.Empty + row["app_ver"]);
            item_json.Add("created_at", string.Empty + row["created_at"]);
            
            // The stored data text is parsed back into DataContent and serialised again, so the
            // batch carries it as a nested object rather than a string.
            item_json.Add("data", JsonUtility.FromJson<DataContent>(string.Empty + row["data"]).ToJSON());

            item_json.Add("dev_id", string.Empty + row["dev_id"]);
            item_json.Add("user_id", string.Empty + row["user_id"]);
            item_json.Add("os_id", string.Empty + row["Editor"]);
            // os_ver is read at upload time, so it describes the device when the batch is sent,
            // not when each event was logged.
            item_json.Add("os_ver", SystemInfo.operatingSystem);

            // Each row becomes an object with a body member, and the array of these objects is
            // sent under batch.
            data_json.Add("body", item_json);
            logs.Add(data_json);
        }

        all_json.Add("batch", logs);

        Debug.Log(string.Empty + all_json);

        isUploading = true;
        networkManager.PostRequest(
            GameDataConstant.ManagerType.Log,
             plLogSetting.ServerURL,
            all_json.ToString(),
            null,
            (ServerResponse serverResponse) =>
            {
                Debug.Log("serverRe:::::" + serverResponse.serverResponseCode);

                Debug.Log("DeleteContent");
                // Rows are removed only after a success reply, so a failed upload leaves them in
                // place for a later batch.
                DeleteContent();
                isUploading = false;
                return;
            },
            errorResponse =>
            {
                isUploading = false;
                Debug.Log("error on upload content");
            });

    }

    void DeleteContent()
    {
        // Deletes as many rows as one batch holds, the same count as the LIMIT used when the batch
        // was read.
        string sqlDelete =
            "DELETE FROM DB_LOGGER " +
            "WHERE ROWID IN " +
            "(SELECT ROWID FROM DB_LOGGER LIMIT " + (plLogSetting.UploadRecordFrequency) + ");";
        sqlDB.ExecuteNonQuery(sqlDelete);
    }


    public void initWithUserInfo(string appID, string appVer, string devID, string userID, int frequency, string url)
    {
        Debug.Log("initWithUserInfo");
        // A new setting object replaces any earlier one, so a repeat call changes the identity
        // fields and batch size for later events only; rows already stored keep their old values.
        plLogSetting = new PLLoggerSetting();
        plLogSetting.Commit(appID, appVer, devID, userID, frequency, url);
    }

}
