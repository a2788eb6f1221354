/*
 * Holds the identity fields, batch size and server URL that PLLog writes into every stored row and
 * uses for uploads; Commit sets all of them at once.
 */
using UnityEngine;

public class PLLoggerSetting
{
    public string AppID;
    public string AppVer;
    public string DevID;
    public string UserID;
    public int UploadRecordFrequency;

    public string ServerURL;

    public PLLoggerSetting() { }

    public void Commit(string appID, string AppVer, string devID, string userID, int frequency, string url)
    {
        this.AppID = appID;
        this.AppVer = AppVer;
        this.DevID = devID;
        this.UserID = userID;

        this.UploadRecordFrequency = frequency;

        this.ServerURL = url;
    }
}
