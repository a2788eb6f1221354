/*
 * Enums of a configuration set: its environment, game mode, analytics, Android store and socket
 * transport. GameConfig keeps them in PlayerPrefs as their numbers, so new values go at the end.
 */
public class GameConfigEnum
{
    public enum GameConfigSetEnvironment
    {
        None = 0,
        Dev,
        Staging,
        Prod
    }

    public enum GameMode
    {
        LearningCenter = 0,
        MERS,
        Classroom,
        JumpStart,
        JSA,
        BRIBETRA,
        Presentation
    }

    public enum AnalyticsType
    {
        None = 0,
        GoogleAnalytics
    }

    public enum AndroidAppPlatform
    {
        GooglePlay = 0,
        SJ_QQ,
        Amazon
    }

    public enum SocketTransportType
    {
        None = 0,
        Polling,
        WebSocket
    }
}
