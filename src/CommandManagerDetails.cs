/*
 * Shared data of the block-coding command editor: panel ids, nesting depth of a block, the palette
 * entries, and the answer, trial, star-condition and collaboration records that are written with
 * JsonUtility. AnswerJSON is one block of a program: actionId is its CommandActions value, count
 * and condition are set only for Loop and If, and child holds the blocks nested in it.
 */
using System;
using System.Collections.Generic;

public class CommandManagerDetails
{
    public enum PanelType
    {
        MainPanel,
        FunctionOne,
        FunctionTwo
    }

    /// <summary>
    /// Nesting depth of a block: at the panel's root, inside one loop or if, or inside two.
    /// </summary>
    public enum BlockParent
    {
        RootParent,
        OneLoopOrIf,
        TwoLoopOrIf
    }

    /// <summary>
    /// One level deeper; the deepest level stays where it is.
    /// </summary>
    public static BlockParent GetNextLevelBlockParent(BlockParent blockParent)
    {
        switch (blockParent)
        {
            case BlockParent.RootParent:
                return BlockParent.OneLoopOrIf;
            default:
                return BlockParent.TwoLoopOrIf;
        }
    }

    /// <summary>
    /// One palette entry for a stage; a limit of -1 means no limit.
    /// </summary>
    [Serializable]
    public class CommandsAvailable
    {
        public CommandDetails.CommandActions commandAction;
        public int limit;

        public CommandsAvailable()
        {
        }

        public CommandsAvailable(CommandDetails.CommandActions commandAction) : this(commandAction, -1)
        {
        }

        public CommandsAvailable(CommandDetails.CommandActions commandAction, int limit)
        {
            this.commandAction = commandAction;
            this.limit = limit;
        }
    }

    [Serializable]
    public class EntireAnswerJSON
    {
        public List<AnswerJSON> answer;

        public EntireAnswerJSON()
        {
            answer = new List<AnswerJSON>();
        }

        /// <summary>
        /// A flat program of the given actions, numbered from 1.
        /// </summary>
        public EntireAnswerJSON(List<CommandDetails.CommandActions> commandActions)
        {
            answer = new List<AnswerJSON>();
            for (int i = 0; i < commandActions.Count; i++)
            {
                answer.Add(new AnswerJSON(0, i + 1, (int)commandActions[i]));
            }
        }
    }

    [Serializable]
    public class AnswerJSON
    {
        public int id;
        public int order;
        public int actionId;
        public int count;
        public int condition;
        public List<AnswerJSON> child;

        public AnswerJSON()
        {
            child = new List<AnswerJSON>();
        }

        public AnswerJSON(int id, int order, int actionId)
        {
            this.id = id;
            this.order = order;
            this.actionId = actionId;
            child = new List<AnswerJSON>();
        }

        public CommandDetails.CommandActions GetCommandActions()
        {
            return (CommandDetails.CommandActions)actionId;
        }

        public void SetActionId(CommandDetails.CommandActions commandAction)
        {
            actionId = (int)commandAction;
        }

        /// <summary>
        /// Unknown counts fall back to LoopCountOne.
        /// </summary>
        public CommandDetails.LoopTypeEnum GetLoopTypeEnum()
        {
            if (Enum.IsDefined(typeof(CommandDetails.LoopTypeEnum), count))
            {
                return (CommandDetails.LoopTypeEnum)count;
            }
            return CommandDetails.LoopTypeEnum.LoopCountOne;
        }

        /// <summary>
        /// Unknown conditions fall back to CanGoLeft.
        /// </summary>
        public CommandDetails.IfTypeEnum GetIfTypeEnum()
        {
            if (Enum.IsDefined(typeof(CommandDetails.IfTypeEnum), condition))
            {
                return (CommandDetails.IfTypeEnum)condition;
            }
            return CommandDetails.IfTypeEnum.CanGoLeft;
        }
    }

    [Serializable]
    public class ResultTrialsJSON
    {
        public List<ResultTrialJSON> trialsList;

        public ResultTrialsJSON()
        {
            trialsList = new List<ResultTrialJSON>();
        }

        public void Clear()
        {
            trialsList.Clear();
        }

        /// <summary>
        /// Returns 0 for an empty list.
        /// </summary>
        public int GetMaxStarCollected()
        {
            int maxStarCount = 0;
            foreach (ResultTrialJSON resultTrial in trialsList)
            {
                if (resultTrial.starCollected > maxStarCount)
                {
                    maxStarCount = resultTrial.starCollected;
                }
            }
            return maxStarCount;
        }
    }

    [Serializable]
    public class ResultTrialJSON
    {
        public List<AnswerJSON> answer;
        public int starCollected;
        public int collectablesCollected;
        public int timeSpend;
        public int order;
    }

    /// <summary>
    /// What the star conditions are checked against: the main panel's command count, the loops and
    /// ifs used with the commands inside them, and the function panels' command counts.
    /// </summary>
    public class ResultStarConditionJson
    {
        public int numberOfCommands;
        public Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> loopConditionDict;
        public Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> ifConditionDict;
        public int functionOneCount;
        public int functionTwoCount;

        public ResultStarConditionJson(int numberOfCommands, Dictionary<CommandDetails.LoopTypeEnum, LCStarConditionManager.LoopConditionJson> loopConditionDict, Dictionary<CommandDetails.IfTypeEnum, LCStarConditionManager.IfConditionJson> ifConditionDict, int functionOneCount, int functionTwoCount)
        {
            this.numberOfCommands = numberOfCommands;
            this.loopConditionDict = loopConditionDict;
            this.ifConditionDict = ifConditionDict;
            this.functionOneCount = functionOneCount;
            this.functionTwoCount = functionTwoCount;
        }
    }

    /// <summary>
    /// Server payload for synchronized playback: one entry per player, holding its id and answer
    /// list.
    /// </summary>
    [Serializable]
    public class CollaborationAnswerJson
    {
        public List<CollaborationPlayerCommands> playerCommands;
    }

    [Serializable]
    public class CollaborationPlayerCommands
    {
        public int amsID;
        public List<AnswerJSON> answers;
    }
}
