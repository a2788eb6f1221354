/*
 * Holds the report data: a list of level tabs, each with locked and played flags and a Report with
 * score, time, mission and star counts, knowledge points, completeness and advice. Every class is
 * Serializable with public fields. IARManager adds debug tabs one at a time through AddLevelTab.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class InAppReportJson
{
    [Serializable]
    public class LevelTab
    {
        public string levelName;
        public int levelId;
        public bool locked;
        public bool played;
        public Report report;
    }

    [Serializable]
    public class Report
    {
        public string grade;
        /// <summary>
        /// Out of 100, because the UI manager divides it by 100 before grading.
        /// </summary>
        public int score;
        /// <summary>
        /// In milliseconds; the UI splits it into hours and minutes for display.
        /// </summary>
        public int timeSpent;
        public int missionTotal;
        public int missionPlayed;
        public int starTotal;
        public int starCollected;
        public string recommendation;
        public int kpTotal;
        public int kpGained;
        public List<KnowledgePoints> kps;
        public Completeness completeness;
        public TryToImprove tryToImprove;
        /// <summary>
        /// Timestamp passed to the shared "time ago" formatter.
        /// </summary>
        public long lastUpdateAt;
    }

    [Serializable]
    public class KnowledgePoints
    {
        public string kpName;
        public string grade;
        public int id;
        public int score;
    }

    [Serializable]
    public class Completeness
    {
        public CompletenessItem complete;
        public CompletenessItem attempted;
        public CompletenessItem notPlayedYet;
    }

    [Serializable]
    public class CompletenessItem
    {
        public int numOfMission;
        /// <summary>
        /// A whole number, displayed with "%" after it.
        /// </summary>
        public int percentage;
    }

    [Serializable]
    public class TryToImprove
    {
        public string name;
        public string description;
    }

    /// <summary>
    /// Starts as an empty list, so AddLevelTab works on a new instance.
    /// </summary>
    public List<LevelTab> levelTabs = new List<LevelTab>();

    public void AddLevelTab(LevelTab levelTab)
    {
        this.levelTabs.Add(levelTab);
    }
}
