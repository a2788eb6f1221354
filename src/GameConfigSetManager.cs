/*
 * Defines every selectable environment preset as a GameConfigSet field. The constructor registers
 * them all and marks the Learning Center production set as the production choice. Field
 * initializers run before the constructor body, so each set already exists when the array passed
 * to SetAllGameConfigSets is built. Presets come in product families (Jump Start, MERS, Learning
 * Center, JSA, Classroom, plus single China and load-balancing sets) and differ mainly by
 * environment, hosts, socket transport and store. Once a set is applied through GameConfig, its
 * gameMode decides which mode strings GameConfig hands to the API and to logs.
 */
using System;

public class GameConfigSetManager : Dallatix.GameConfiguration.GameConfigSetManagerBase
{
    /// <summary>
    /// Arguments follow the constructor's parameter order: environment, display name, baseURL,
    /// codingGalaxyWebBaseURL, socketURL, plLogURL, analytics, store, mode, transport, then the
    /// Android id and secret and the iOS id and secret. The four URL strings sit side by side, so
    /// swapping two compiles silently. This set passes empty socket and log addresses with no
    /// analytics or transport, so after it is applied GameConfig.SocketURL and PLLogURL read back
    /// empty. GameMode.JumpStart makes the API mode string empty.
    /// </summary>
    GameConfigSet gameConfigSet_JumpStart_Dev_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                             "Jump Start DEV GooglePlay",
                                                                             "http://coding-js.dev.edu-platform.example:14180",   
                                                                             "https://codinggalaxy.example",
                                                                             String.Empty, 
                                                                             String.Empty,
                                                                             GameConfigEnum.AnalyticsType.None,
                                                                             GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                             GameConfigEnum.GameMode.JumpStart,
                                                                             GameConfigEnum.SocketTransportType.None,
                                                                             String.Empty,
                                                                             String.Empty,
                                                                             String.Empty,
                                                                             String.Empty);

    /// <summary>
    /// Identical to the Dev GooglePlay set except for its name and AndroidAppPlatform.Amazon, so
    /// once applied, GetCurrentAndroidAppPlatformString returns the Amazon entry of GameConfig's
    /// dictionary. Both Jump Start Dev sets point at the same base address with an explicit port,
    /// which no other set has, so a change to that address must be made in both fields.
    /// </summary>
    GameConfigSet gameConfigSet_JumpStart_Dev_Amazon = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                             "Jump Start DEV Amazon",
                                                                             "http://coding-js.dev.edu-platform.example:14180",
                                                                             "https://codinggalaxy.example",
                                                                             String.Empty,
                                                                             String.Empty,
                                                                             GameConfigEnum.AnalyticsType.None,
                                                                             GameConfigEnum.AndroidAppPlatform.Amazon,
                                                                             GameConfigEnum.GameMode.JumpStart,
                                                                             GameConfigEnum.SocketTransportType.None,
                                                                             String.Empty,
                                                                             String.Empty,
                                                                             String.Empty,
                                                                             String.Empty);

    /// <summary>
    /// Jump Start staging for GooglePlay has the same shape as the Dev sets: empty socket and log
    /// addresses, no analytics, no transport and empty hockeyApp values. Its staging base address
    /// carries no port. The web base address is the one shared by all Jump Start and MERS sets and
    /// by the non-China production sets.
    /// </summary>
    GameConfigSet gameConfigSet_JumpStart_Staging_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                                 "Jump Start Staging GooglePlay",
                                                                                 "http://coding-jumpstart-qa.aws.stg.edu-platform.example",
                                                                                 "https://codinggalaxy.example",
                                                                                 String.Empty, 
                                                                                 String.Empty,
                                                                                 GameConfigEnum.AnalyticsType.None,
                                                                                 GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                                 GameConfigEnum.GameMode.JumpStart,
                                                                                 GameConfigEnum.SocketTransportType.None,
                                                                                 String.Empty,
                                                                                 String.Empty,
                                                                                 String.Empty,
                                                                                 String.Empty);

    /// <summary>
    /// Amazon counterpart of the Jump Start staging set, differing only in its name and store, so
    /// the two base addresses must be kept in step. With AndroidAppPlatform.Amazon stored,
    /// GameConfig's platform-string lookup resolves through one of the three keys its dictionary
    /// holds and does not throw.
    /// </summary>
    GameConfigSet gameConfigSet_JumpStart_Staging_Amazon = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                                 "Jump Start Staging Amazon",
                                                                                 "http://coding-jumpstart-qa.aws.stg.edu-platform.example",
                                                                                 "https://codinggalaxy.example",
                                                                                 String.Empty,
                                                                                 String.Empty,
                                                                                 GameConfigEnum.AnalyticsType.None,
                                                                                 GameConfigEnum.AndroidAppPlatform.Amazon,
                                                                                 GameConfigEnum.GameMode.JumpStart,
                                                                                 GameConfigEnum.SocketTransportType.None,
                                                                                 String.Empty,
                                                                                 String.Empty,
                                                                                 String.Empty,
                                                                                 String.Empty);

    /// <summary>
    /// First MERS set. Unlike Jump Start it fills every address, turns on
    /// AnalyticsType.GoogleAnalytics and uses SocketTransportType.Polling against a socket.io path.
    /// GameMode.MERS makes GetRuntimeGameModeStringForAPI return "mers" whatever the account's
    /// program type. GetRuntimeSourceTagForExternalURLCallLog returns an empty string, because only
    /// LearningCenter has a tag. The hockeyApp values are the shared Dev group.
    /// </summary>
    GameConfigSet gameConfigSet_MERS_Dev_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                       "Modern Publisher DEV",
                                                                       "http://coding-mers.aws-dev.edu-platform.example",
                                                                       "https://codinggalaxy.example",
                                                                       "http://coding-mers-ws.aws-dev.edu-platform.example/socket.io/",
                                                                       "http://pixel.aws-dev.edu-platform.example",
                                                                       GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                       GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                       GameConfigEnum.GameMode.MERS,
                                                                       GameConfigEnum.SocketTransportType.Polling,
                                                                       "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                       "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                       "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                       "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// MERS staging keeps the Dev set's analytics, store, mode and Polling transport and moves the
    /// base, socket and log addresses to staging hosts. Its four hockeyApp values are the Dev group
    /// rather than a separate staging group, so it carries the same ids and secrets as the Dev
    /// sets.
    /// </summary>
    GameConfigSet gameConfigSet_MERS_Staging_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                       "Modern Publisher Staging",
                                                                       "http://coding-mers.aws.stg.edu-platform.example",
                                                                       "https://codinggalaxy.example",
                                                                       "http://coding-mers.collaboration.ws.aws.stg.edu-platform.example/socket.io/",
                                                                       "http://pixel.aws.stg.edu-platform.example",
                                                                       GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                       GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                       GameConfigEnum.GameMode.MERS,
                                                                       GameConfigEnum.SocketTransportType.Polling,
                                                                       "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                       "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                       "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                       "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// MERS production puts all four addresses on https, keeps Polling and carries its own MERS
    /// production hockeyApp values. It is registered in the array but is not the set the
    /// constructor passes to SetProductionGameConfigSet; that call takes the Learning Center
    /// production set.
    /// </summary>
    GameConfigSet gameConfigSet_MERS_Prod_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                       "Modern Publisher Production",
                                                                       "https://coding-mers.edu-platform.example",
                                                                       "https://codinggalaxy.example",
                                                                       "https://coding-mers-collaboration-ws.edu-platform.example/socket.io/",
                                                                       "https://pixel.edu-platform.example",
                                                                       GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                       GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                       GameConfigEnum.GameMode.MERS,
                                                                       GameConfigEnum.SocketTransportType.Polling,
                                                                       "HOCKEYAPP_ANDROID_APP_ID_MERS_PROD",
                                                                       "HOCKEYAPP_ANDROID_APP_SECRET_MERS_PROD",
                                                                       "HOCKEYAPP_IOS_APP_ID_MERS_PROD",
                                                                       "HOCKEYAPP_IOS_APP_SECRET_MERS_PROD");

    /// <summary>
    /// Learning Center Dev points its codingGalaxyWebBaseURL at a dev website host instead of the
    /// shared web base. With GameMode.LearningCenter, GetRuntimeGameModeStringForAPI consults the
    /// account's LCSelectedProgramType: Explorer gives "lc-explorer-program", and any type other
    /// than Explorer or HourOfCode gives "lc". GetRuntimeSourceTagForExternalURLCallLog returns
    /// "coding-galaxy-app". The JSA Dev set reuses all four of these addresses.
    /// </summary>
    GameConfigSet gameConfigSet_LC_Dev_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                      "Learning Center DEV",
                                                                      "http://coding.aws-dev.edu-platform.example",
                                                                      "http://coding-galaxy-website.aws-dev.edu-platform.example",
                                                                      "http://coding-ws.aws-dev.edu-platform.example/socket.io/",
                                                                      "http://pixel.aws-dev.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.LearningCenter,
                                                                      GameConfigEnum.SocketTransportType.Polling,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                      "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// Learning Center staging keeps Dev's analytics, store, mode and Polling transport and uses
    /// staging hosts for the base, web, socket and log addresses. The JSA and Classroom staging
    /// sets point at exactly these four addresses, so a staging host change has to be repeated in
    /// all three fields.
    /// </summary>
    GameConfigSet gameConfigSet_LC_Staging_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                      "Learning Center Staging",
                                                                      "http://coding.aws.stg.edu-platform.example",
                                                                      "http://coding-galaxy-website.aws.stg.edu-platform.example",
                                                                      "http://coding.collaboration.ws.aws.stg.edu-platform.example/socket.io/",
                                                                      "http://pixel.aws.stg.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.LearningCenter,
                                                                      GameConfigEnum.SocketTransportType.Polling,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                      "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// Learning Center production is the set the constructor hands to SetProductionGameConfigSet.
    /// It is the only Learning Center set with SocketTransportType.WebSocket; Dev and staging use
    /// Polling, so connections tried there run over a different transport from this one. The JSA
    /// production set copies its four addresses, transport and hockeyApp values, and differs only
    /// in name, analytics and mode.
    /// </summary>
    GameConfigSet gameConfigSet_LC_Prod_GooglePlay = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                      "Learning Center Production",
                                                                      "https://coding.edu-platform.example",
                                                                      "https://codinggalaxy.example",
                                                                      "https://coding-collaboration-ws.edu-platform.example/socket.io/",
                                                                      "https://pixel.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.LearningCenter,
                                                                      GameConfigEnum.SocketTransportType.WebSocket,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_LC_PROD",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_LC_PROD",
                                                                      "HOCKEYAPP_IOS_APP_ID_LC_PROD",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_LC_PROD");

    /// <summary>
    /// This is the only set with AndroidAppPlatform.SJ_QQ, so GetCurrentAndroidAppPlatformString
    /// returns that key's dictionary entry. Every address, including the web base, sits on a host
    /// family used by no other set. It runs LearningCenter mode over Polling with analytics off, so
    /// the API mode string still follows LCSelectedProgramType. It has its own production hockeyApp
    /// values.
    /// </summary>
    GameConfigSet gameConfigSet_China_Prod_MyApp = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                      "China Production",
                                                                      "https://coding.edu-partner-cn.example",
                                                                      "https://codinggalaxy-cn.example",
                                                                      "https://coding-ws.edu-partner-cn.example/socket.io/",
                                                                      "https://pixel.edu-partner-cn.example/",
                                                                      GameConfigEnum.AnalyticsType.None,
                                                                      GameConfigEnum.AndroidAppPlatform.SJ_QQ,
                                                                      GameConfigEnum.GameMode.LearningCenter,
                                                                      GameConfigEnum.SocketTransportType.Polling,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_CN_PROD",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_CN_PROD",
                                                                      "HOCKEYAPP_IOS_APP_ID_CN_PROD",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_CN_PROD");

    /// <summary>
    /// Load-balancing production runs LearningCenter mode over WebSocket like the Learning Center
    /// production set. It has its own base and socket hosts, the shared web base, no analytics and
    /// empty hockeyApp values.
    /// </summary>
    GameConfigSet gameConfigSet_Load_Balancing_Prod = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                      "Load Balancing Production",
                                                                      "https://coding-lb.edu-platform.example",
                                                                      "https://codinggalaxy.example",
                                                                      "https://coding-collaboration-ws-lb.edu-platform.example/socket.io/",
                                                                      "https://pixel.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.None,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.LearningCenter,
                                                                      GameConfigEnum.SocketTransportType.WebSocket,
                                                                      String.Empty,
                                                                      String.Empty,
                                                                      String.Empty,
                                                                      String.Empty);

    //JSA
    GameConfigSet gameConfigSet_JSA_Dev = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                      "JSA DEV",
                                                                      "http://coding.aws-dev.edu-platform.example",
                                                                      "http://coding-galaxy-website.aws-dev.edu-platform.example",
                                                                      "http://coding-ws.aws-dev.edu-platform.example/socket.io/",
                                                                      "http://pixel.aws-dev.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.None,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.JSA,
                                                                      GameConfigEnum.SocketTransportType.Polling,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                      "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// JSA staging, like the JSA Dev set before it, reuses the Learning Center addresses for its
    /// environment, keeps Polling and turns analytics off. GameMode.JSA has no case in either
    /// GameConfig helper, so the API mode string and the external-call source tag are empty for
    /// every JSA set. Its hockeyApp values are the shared Dev group.
    /// </summary>
    GameConfigSet gameConfigSet_JSA_Staging = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                      "JSA Staging",
                                                                      "http://coding.aws.stg.edu-platform.example",
                                                                      "http://coding-galaxy-website.aws.stg.edu-platform.example",
                                                                      "http://coding.collaboration.ws.aws.stg.edu-platform.example/socket.io/",
                                                                      "http://pixel.aws.stg.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.None,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.JSA,
                                                                      GameConfigEnum.SocketTransportType.Polling,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                                      "HOCKEYAPP_IOS_APP_ID_DEV",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// JSA production matches the Learning Center production set address for address, and also uses
    /// WebSocket and the Learning Center production hockeyApp values. It differs only in name,
    /// analytics off and GameMode.JSA, so editing a production address in one of the two sets
    /// without the other makes them diverge.
    /// </summary>
    GameConfigSet gameConfigSet_JSA_Prod = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                      "JSA Production",
                                                                      "https://coding.edu-platform.example",
                                                                      "https://codinggalaxy.example",
                                                                      "https://coding-collaboration-ws.edu-platform.example/socket.io/",
                                                                      "https://pixel.edu-platform.example",
                                                                      GameConfigEnum.AnalyticsType.None,
                                                                      GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                      GameConfigEnum.GameMode.JSA,
                                                                      GameConfigEnum.SocketTransportType.WebSocket,
                                                                      "HOCKEYAPP_ANDROID_APP_ID_LC_PROD",
                                                                      "HOCKEYAPP_ANDROID_APP_SECRET_LC_PROD",
                                                                      "HOCKEYAPP_IOS_APP_ID_LC_PROD",
                                                                      "HOCKEYAPP_IOS_APP_SECRET_LC_PROD");

    //Classroom
    GameConfigSet gameConfigSet_Classroom_Dev = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                                                             "Classroom DEV",
                                                                                             "http://coding-classroom.aws-dev.edu-platform.example",
                                                                                             "http://coding-galaxy-website.aws-dev.edu-platform.example",
                                                                                             "http://coding-classroom-ws.aws-dev.edu-platform.example/socket.io/",
                                                                                             "http://pixel.aws-dev.edu-platform.example",
                                                                                             GameConfigEnum.AnalyticsType.None,
                                                                                             GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                                             GameConfigEnum.GameMode.Classroom,
                                                                                             GameConfigEnum.SocketTransportType.Polling,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty);

    /// <summary>
    /// Although named for Classroom, this set stores GameMode.LearningCenter with GoogleAnalytics
    /// and the Dev hockeyApp values, so GameConfig treats it as Learning Center. The API mode
    /// string follows LCSelectedProgramType and the source tag is "coding-galaxy-app". It shares
    /// its base address with the Classroom Dev set before it, but uses the Learning Center Dev
    /// socket address instead of the classroom socket host.
    /// </summary>
    GameConfigSet gameConfigSet_Classroom_Dev_QR_Scanner = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Dev,
                                                 "Classroom DEV QR Scanner",
                                                 "http://coding-classroom.aws-dev.edu-platform.example",
                                                 "http://coding-galaxy-website.aws-dev.edu-platform.example",
                                                 "http://coding-ws.aws-dev.edu-platform.example/socket.io/",
                                                 "http://pixel.aws-dev.edu-platform.example",
                                                 GameConfigEnum.AnalyticsType.GoogleAnalytics,
                                                 GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                 GameConfigEnum.GameMode.LearningCenter,
                                                 GameConfigEnum.SocketTransportType.Polling,
                                                 "HOCKEYAPP_ANDROID_APP_ID_DEV",
                                                 "HOCKEYAPP_ANDROID_APP_SECRET_DEV",
                                                 "HOCKEYAPP_IOS_APP_ID_DEV",
                                                 "HOCKEYAPP_IOS_APP_SECRET_DEV");

    /// <summary>
    /// Classroom staging points at the same four addresses as the Learning Center and JSA staging
    /// sets, but stores SocketTransportType.None where Classroom Dev has Polling. Analytics stays
    /// off and the hockeyApp values are empty. GameMode.Classroom has no case in the GameConfig
    /// helpers, so its API mode string and source tag are empty.
    /// </summary>
    GameConfigSet gameConfigSet_Classroom_Staging = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Staging,
                                                                                             "Classroom Staging",
                                                                                             "http://coding.aws.stg.edu-platform.example",
                                                                                             "http://coding-galaxy-website.aws.stg.edu-platform.example",
                                                                                             "http://coding.collaboration.ws.aws.stg.edu-platform.example/socket.io/",
                                                                                             "http://pixel.aws.stg.edu-platform.example",
                                                                                             GameConfigEnum.AnalyticsType.None,
                                                                                             GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                                             GameConfigEnum.GameMode.Classroom,
                                                                                             GameConfigEnum.SocketTransportType.None,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty);

    /// <summary>
    /// Classroom production has its own classroom base and socket hosts, the shared web base and
    /// the production log host. Like staging, it has SocketTransportType.None and empty hockeyApp
    /// values, and its Classroom mode falls to the default branches in GameConfig, which return
    /// empty strings.
    /// </summary>
    GameConfigSet gameConfigSet_Classroom_Prod = new GameConfigSet(GameConfigEnum.GameConfigSetEnvironment.Prod,
                                                                                             "Classroom Production",
                                                                                             "https://coding-classroom.edu-platform.example",
                                                                                             "https://codinggalaxy.example",
                                                                                             "https://coding-classroom-ws.edu-platform.example/socket.io/",
                                                                                             "https://pixel.edu-platform.example",
                                                                                             GameConfigEnum.AnalyticsType.None,
                                                                                             GameConfigEnum.AndroidAppPlatform.GooglePlay,
                                                                                             GameConfigEnum.GameMode.Classroom,
                                                                                             GameConfigEnum.SocketTransportType.None,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty,
                                                    String.Empty);

    /// <summary>
    /// Registers the presets and then the production choice through the GameConfigSetManagerBase
    /// methods. Field initializers have already built all nineteen sets when this body runs, so no
    /// array entry is null.
    /// </summary>
    public GameConfigSetManager(){
        // Entries are grouped by product family, Dev before Staging before Prod. A preset field
        // that is declared but not listed here is never passed to SetAllGameConfigSets.
        SetAllGameConfigSets(new GameConfigSet[]{
            gameConfigSet_JumpStart_Dev_GooglePlay,
            gameConfigSet_JumpStart_Dev_Amazon,
            gameConfigSet_JumpStart_Staging_GooglePlay,
            gameConfigSet_JumpStart_Staging_Amazon,
            gameConfigSet_MERS_Dev_GooglePlay,
            gameConfigSet_MERS_Staging_GooglePlay,
            gameConfigSet_MERS_Prod_GooglePlay,
            gameConfigSet_LC_Dev_GooglePlay,
            gameConfigSet_LC_Staging_GooglePlay,
            gameConfigSet_LC_Prod_GooglePlay,
            gameConfigSet_China_Prod_MyApp,
            gameConfigSet_Load_Balancing_Prod,
            gameConfigSet_JSA_Dev,
            gameConfigSet_JSA_Staging,
            gameConfigSet_JSA_Prod,
            gameConfigSet_Classroom_Dev,
            gameConfigSet_Classroom_Dev_QR_Scanner,
            gameConfigSet_Classroom_Staging,
            gameConfigSet_Classroom_Prod
        });

        // Runs after SetAllGameConfigSets and passes the same instance that sits in the array, so
        // the production choice is always one of the registered sets.
        SetProductionGameConfigSet(gameConfigSet_LC_Prod_GooglePlay);
    }
}
