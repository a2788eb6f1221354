/*
 * Developer log behind the CPLOG_* helpers: each record goes to the engine's log with its category
 * and level.
 */
using UnityEngine;

namespace Dallatix
{
    public static class Log
    {
        public enum Category
        {
            General,
            Sound
        }

        public enum Level
        {
            Trivial,
            Minor,
            Normal,
            Important,
            Critical
        }

        public static void Record(Category cat, Level level, string message)
        {
            string line = "[" + cat + "][" + level + "] " + message;
            if (level == Level.Critical) Debug.LogError(line);
            else if (level == Level.Important) Debug.LogWarning(line);
            else Debug.Log(line);
        }
    }
}
