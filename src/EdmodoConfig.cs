/*
 * Holds the classroom-platform sign-in settings in static properties and builds the authorization
 * link from them. SetConfig must run before GetLoginURL, which returns null until then.
 * GetLoginURL passes the client id, redirect address, response type, scope and callback scheme to
 * GameUtil.CPStringReplace to fill the template's numbered slots.
 */
using UnityEngine;
public class EdmodoConfig {
    private const string EdmodoLoginBaseURL = "https://api.edmodo.com/oauth/authorize?client_id={1}&redirect_uri={2}&response_type={3}&scope={4}";
    public static string ClientId { get; private set; }
    public static string LoginRedirectURL { get; private set; }
    public static string LoginResponseType { get; private set; }
    public static string LoginScope { get; private set; }
    public static string LoginCallbackURLScheme { get; private set; }

    private static bool IsInitialized = false;
    public static string GetLoginURL() {
        if (IsInitialized) {
            return Dallatix.Core.GameUtil.CPStringReplace(EdmodoLoginBaseURL,
                new string[] { ClientId, LoginRedirectURL,
                    LoginResponseType, LoginScope,
                    GetLoginCallbackURLScheme()
                });
        } else {
            return null;
        }
    }
    public static void SetConfig(string clientId, string loginRedirectURL,
        string loginResponseType, string loginScope) {
        ClientId = clientId;
        LoginRedirectURL = loginRedirectURL;
        LoginResponseType = loginResponseType;
        LoginScope = loginScope;
        IsInitialized = true;
    }
    public static string GetLoginCallbackURLScheme() {
        // The scheme is fixed rather than set through SetConfig, so it is the same for every
        // configuration.
        return "nd-cg";
    }
}
