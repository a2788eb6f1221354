/*
 * Holds the per-log-type settings that PLLogAnalyticsBase reads: local table name, post URL, and
 * the minimum and maximum batch sizes. Each lookup table is keyed by LogType, so a new type needs
 * an entry in every table.
 */
using System.Collections.Generic;

public class PLLogAnalyticsDetails
{
    public enum LogType
    {
        MicroBehaviour,
        CodingAnalytics,
    }

    public static readonly Dictionary<LogType, string> PLLogDBTableNameDict = new Dictionary<LogType, string>()
    {
        {LogType.MicroBehaviour, "micro_behaviour"},
        {LogType.CodingAnalytics, "coding_analytics"},
    };

    // Get from config.
    public static readonly Dictionary<LogType, string> APIPostURLDict = new Dictionary<LogType, string>()
    {
        {LogType.MicroBehaviour, $"{GameConfig.PLLogURL}/api/v1/pixel"},
        {LogType.CodingAnalytics, $"{GameConfig.BaseURL}/api/analytics"},
    };

    public static string GetAPIPostURL(LogType logType)
    {
        // Any value other than MicroBehaviour gets the analytics URL.
        switch (logType)
        {
            case LogType.MicroBehaviour:
                return $"{GameConfig.PLLogURL}/api/v1/pixel";
            case LogType.CodingAnalytics:
            default:
                return $"{GameConfig.BaseURL}/api/analytics";
        }
    }

    // Prevent send too few logs
    public static readonly Dictionary<LogType, int> APIMinBatchSizeDict = new Dictionary<LogType, int>()
    {
        {LogType.MicroBehaviour, 10},
        {LogType.CodingAnalytics, 5},
    };

    // Prevent request is too large
    public static readonly Dictionary<LogType, int> APIMaxBatchSizeDict = new Dictionary<LogType, int>()
    {
        {LogType.MicroBehaviour, 30},
        {LogType.CodingAnalytics, 30},
    };
}
