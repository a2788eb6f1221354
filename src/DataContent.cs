/*
 * Shape of the data column that PLLog stores. UploadContent reads it back with JsonUtility and
 * rebuilds it with ToJSON, which writes TouchEvent as a string.
 */
using SimpleJSON;

internal class DataContent
{
    public string Event;
    public int TouchEvent;
    public string Category;
    public string Label;

    public DataContent() { }

    public JSONNode ToJSON()
    {
        JSONNode json = new JSONClass();
        json["Event"] = Event;
        json["TouchEvent"] = string.Empty + TouchEvent;
        json["Category"] = Category;
        json["Label"] = Label;
        return json;
    }
}
