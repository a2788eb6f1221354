/// <summary>
/// Holds one environment's preset values. The long constructor takes them by position and writes
/// the inherited fields (gameConfigSetName, baseURL, plLogURL, analyticsType, androidAppPlatform
/// and the four hockeyApp ids and secrets) plus the five declared here.
/// GameConfig.SetRuntimeCPGameConfig and SetRuntimeGameConfig later copy these fields into
/// PlayerPrefs. The empty constructor leaves the fields declared here null or at enum value 0, and
/// since many parameters are adjacent strings, swapping two still compiles.
/// </summary>
public class GameConfigSet : Dallatix.GameConfiguration.GameConfigSetBase
{
    public string codingGalaxyWebBaseURL;
    public string socketURL;

    public GameConfigEnum.GameConfigSetEnvironment gameConfigSetEnvironment;
    public GameConfigEnum.GameMode gameMode;
    public GameConfigEnum.SocketTransportType socketTransportType;

    public GameConfigSet()
    {

    }

    public GameConfigSet(GameConfigEnum.GameConfigSetEnvironment gameConfigSetEnvironment, string gameConfigSetName, string baseURL, string codingGalaxyWebBaseURL, string socketURL, string plLogURL, GameConfigEnum.AnalyticsType analyticsType, GameConfigEnum.AndroidAppPlatform androidAppPlatform, GameConfigEnum.GameMode gameMode, GameConfigEnum.SocketTransportType socketTransportType, string hockeyAppIdAndroid, string hockeyAppSecretAndroid, string hockeyAppIdIOS, string hockeyAppSecretIOS)
    {
        this.gameConfigSetEnvironment = gameConfigSetEnvironment;
        this.gameConfigSetName = gameConfigSetName;
        this.baseURL = baseURL;
        this.codingGalaxyWebBaseURL = codingGalaxyWebBaseURL;
        this.plLogURL = plLogURL;
        this.analyticsType = analyticsType;
        this.androidAppPlatform = androidAppPlatform;
        this.gameMode = gameMode;
        this.socketURL = socketURL;
        this.socketTransportType = socketTransportType;
        this.hockeyAppIdAndroid = hockeyAppIdAndroid;
        this.hockeyAppSecretAndroid = hockeyAppSecretAndroid;
        this.hockeyAppIdIOS = hockeyAppIdIOS;
        this.hockeyAppSecretIOS = hockeyAppSecretIOS;
    }
}
