/*
 * Holds the outcome of a request. ServerResponse carries the status code, headers and the fields
 * that setServerResponse parses from a JSON body. ErrorResponse carries the status, headers and
 * message of a failed request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ErrorResponse {
	public bool result;
	public string message;
	public string type;
	public int statusCode;
    public Dictionary<string, List<string>> headers;


    public ErrorResponse() {
	}
}

public class ServerResponse {
	
	public String serverResponseCode;
    public Dictionary<string, List<string>> headers;
    public int statusCode;

    //backend return value
    public JSONArray error;
    public JSONArray messages;
    public JSONArray result;
    public System.Object result_info;
    public bool success;


    public ServerResponse()
    {

	}

    public void setServerResponse(String jsonString)
    {
        Debug.Log("jsonString:" + jsonString);
        JSONNode _jsonObj = null;
        try
        {
            _jsonObj = JSON.Parse(jsonString);
            // serverResponseCode holds the raw JSON text, not a numeric code; NetworkManager logs
            // it whenever it is non-null.
            serverResponseCode = jsonString;
            error = _jsonObj["errors"].AsArray;
            messages = _jsonObj["messages"].AsArray;
            result_info = _jsonObj["result_info"];
            success = _jsonObj["success"].AsBool;
            result = _jsonObj["result"].AsArray;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to parse server response: " + e);
            error = null;
            messages = null;
            result = null;
            result_info = null;
            success = false;
        }
    }
}
