/*
 * Decides how many stars, from one to three, a finished level earns by checking the star-2 and
 * star-3 rule texts against counts from the player's solution. The rules come from preset JSON
 * handed to SetStarCondition, which must be called before CheckResultStarCondition.
 * EvaluateConditions breaks a rule into "&&" clauses and parses each into a key, operator, number
 * and optional id in brackets. IsConditionMet picks the matching count and compares it. Every
 * clause must pass for the rule to pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarConditionManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the most recently awakened instance replaces any earlier one.
    /// </summary>
    public static StarConditionManager instance = null;

    private Transform currentParent;
    /// <summary>
    /// Rule texts kept by SetStarCondition; while null or empty, the matching rule is treated as
    /// satisfied.
    /// </summary>
    private string starCondition3String;
    private string starCondition2String;

    /// <summary>
    /// Searched front to back, so "&lt;=" and "&gt;=" must precede "&lt;" and "&gt;", and "=" must
    /// be last since it also appears inside those two. Each position doubles as a ConditionOperator
    /// value.
    /// </summary>
    string[] operatorsArray = new string[] { "<=", "<", ">=", ">", "=" };

    /// <summary>
    /// EvaluateConditions casts the ints 0 through 5 to this enum and checks 2 and 3 for loop and
    /// ifCondition, so members must keep this order.
    /// </summary>
    public enum ConditionKeys
    {
        no_of_cmds,

        no_of_cst,

        loop,

        ifCondition,

        fcn1,

        fcn2,
    }

    public enum ConditionOperator
    {
        LessThanOrEqual,

        LessThan,

        GreaterThanOrEqual,

        GreaterThan,

        Equal,
    }

    [System.Serializable]
    public class LanguageCodeJSON
    {
        public string en_US;
        public string zh_HK;
        public string zh_CN;
    }

    /// <summary>
    /// JsonUtility fills these by matching field names to JSON keys; scoring here reads star_2 and
    /// star_3.
    /// </summary>
    [System.Serializable]
    public class StarConditionJSON
    {
        public string star_1;
        public string star_2;
        public string star_3;

        public LanguageCodeJSON star_1_display;
        public LanguageCodeJSON star_2_display;
        public LanguageCodeJSON star_3_display;
    }

    /// <summary>
    /// Per-loop-kind data: a loop clause's bracketed id is compared to loopCount, and
    /// loopCommandCount is added up. loopCommandCount starts at 0 because the constructor sets only
    /// loopCount.
    /// </summary>
    [System.Serializable]
    public class LoopConditionJson
    {
        public int loopCount;
        public int loopCommandCount;

        public LoopConditionJson(int loopCount)
        {
            this.loopCount = loopCount;
        }
    }

    /// <summary>
    /// Per-if-kind data: an if clause's bracketed id is compared to ifConditionId, and
    /// ifCommandCount is the value checked. ifCommandCount starts at 0.
    /// </summary>
    [System.Serializable]
    public class IfConditionJson
    {
        public int ifConditionId;
        public int ifCommandCount;

        public IfConditionJson(int _ifConditionId)
        {
            ifConditionId = _ifConditionId;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Overwrites both stored rules on every call, so the last preset given decides later scoring.
    /// </summary>
    public void SetStarCondition(string presetConditionJson)
    {
        print("presetConditionJson :: " + presetConditionJson);
        StarConditionJSON starConditionJSONOBJ = new StarConditionJSON();

        starConditionJSONOBJ = JsonUtility.FromJson<StarConditionJSON>(presetConditionJson);

        print("starCondition.3 :: " + starConditionJSONOBJ.star_3);
        print("starCondition.2 :: " + starConditionJSONOBJ.star_2);

        starCondition3String = starConditionJSONOBJ.star_3;
        starCondition2String = starConditionJSONOBJ.star_2;
    }

    /// <summary>
    /// Begins at 1 and becomes 2 when the star-2 rule holds or is missing. It becomes 3 when two
    /// stars were reached and the star-3 rule holds or is missing. Example: star_2
    /// "no_of_cst&gt;=3" and star_3 "no_of_cmds&lt;=8" with 4 crystals and 10 commands give 2
    /// stars.
    /// </summary>
    public int CheckResultStarCondition(int numberOfCommands, int numberOfCrystals, Dictionary<CommandManager.LoopTypeEnum, LoopConditionJson> loopConditionDict,
    Dictionary<CommandManager.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count)
    {
        print("check result star condition");
        int resultStarCount = 1;

        if (starCondition2String == null || starCondition2String == string.Empty)
        {
            resultStarCount = 2;
        }
        else
        {
            bool isStarConditionMet2 = EvaluateConditions(starCondition2String, numberOfCommands, numberOfCrystals, loopConditionDict, ifConditionDict, function1Count, function2Count);

            if (isStarConditionMet2)
            {
                resultStarCount = 2;
            }
        }
      

        if (starCondition3String == null || starCondition3String == string.Empty)
        {
            if (resultStarCount == 2)
            {
                resultStarCount = 3;
            }
        }
        else
        {
            // Evaluated only after star 2 is earned.
            if (resultStarCount == 2)
            {
                bool isStarConditionMet3 = EvaluateConditions(starCondition3String, numberOfCommands, numberOfCrystals, loopConditionDict, ifConditionDict, function1Count, function2Count);
                if (isStarConditionMet3)
                {
                    resultStarCount = 3;
                }
            }
        }

        print("resultStarCount:: " + resultStarCount);
        return resultStarCount;
    }

    /// <summary>
    /// A rule is met only when the count of passing clauses equals the count of "&amp;&amp;"
    /// pieces. Example: "fcn1&lt;=2&amp;&amp;if(1)=1" gives clauses with keys fcn1 and ifCondition;
    /// the second uses operator "=" (index 4), value 1 and id "1".
    /// </summary>
    private bool EvaluateConditions(string conditionJsonToEvaluate, int numberOfCommands, int numberOfCrystals, Dictionary<CommandManager.LoopTypeEnum, LoopConditionJson> loopConditionDict, Dictionary<CommandManager.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count)
    {
        // Pieces are kept as they are, including empty ones, and each is parsed independently.
        string[] split = conditionJsonToEvaluate.Split(new[] { "&&" }, System.StringSplitOptions.None);

        int conditionKeys = 0;
        int conditionMetCount = 0;
        // Clauses whose key is not found still count here, so they make the rule fail.
        int conditionToMeetCount = split.Length;

        for (int i = 0; i < split.Length; i++)
        {
            string currentCondition = split[i];
            print("currentCondition :: " + currentCondition);

            // The first key whose name occurs in the clause text wins; the inner break below stops
            // further matching.
            for (int j = 0; j <= 5; j++)
            {
                ConditionKeys conditionValues = (ConditionKeys)j;

                string stringToCompare = conditionValues.ToString();

                // Clauses spell this key "if".
                if (conditionValues == ConditionKeys.ifCondition)
                {
                    stringToCompare = "if";
                }

                if (currentCondition.Contains(stringToCompare))
                {
                    conditionKeys = j;
                    int operatorIndex = 0;

                    // Leaves operatorIndex at the first operator found in array order, e.g. 0 for
                    // "no_of_cmds<=10" and 1 for "no_of_cmds<5".
                    for (int k = 0; k < operatorsArray.Length; k++)
                    {
                        if (currentCondition.Contains(operatorsArray[k]))
                        {
                            break;
                        }
                        operatorIndex++;
                    }

                    string currentOperator = operatorsArray[operatorIndex];

                    string labelToCompare = currentCondition;
                    int conditionValue = 0;
                    // The text after the operator is parsed with int.Parse, which throws unless it
                    // is integer text.
                    string[] conditionSplit = labelToCompare.Split(new[] { currentOperator }, System.StringSplitOptions.None);

                    if (conditionSplit.Length >= 2)
                    {
                        conditionValue = int.Parse(conditionSplit[1]);
                    }

                    string loopOrIfValue = string.Empty; 

                    // For loop and if clauses, the character right after the first "(" becomes the
                    // id, e.g. "2" from "loop(2)<3"; longer ids keep only their first character.
                    if (conditionKeys == 3 || conditionKeys == 2)
                    {
                        string[] loopSplit = currentCondition.Split('(');
                        if(loopSplit.Length >= 2)
                        {
                          string roundBracket = loopSplit[1];            
                          loopOrIfValue = roundBracket.Substring(0, 1);
                        }                 
                    }

                    bool isConditionMet = IsConditionMet(numberOfCommands, numberOfCrystals, loopConditionDict, ifConditionDict, function1Count, function2Count, operatorIndex, conditionValues, conditionValue, loopOrIfValue);

                    if (isConditionMet)
                    {
                        conditionMetCount++;
                    }
                    break;
                }
            }
        }

        print("condition to meet:: " + conditionToMeetCount + "    conditionMetCount:: " + conditionMetCount);

        if (conditionToMeetCount == conditionMetCount)
        {
            print("condition is met");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the key to a count. Commands, crystals and the two function counts come straight from
    /// the arguments, while loop and if counts come from the dictionaries using the id.
    /// </summary>
    private bool IsConditionMet(int numberOfCommands, int numberOfCrystals, Dictionary<CommandManager.LoopTypeEnum, LoopConditionJson> loopConditionDict, Dictionary<CommandManager.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count, int operationIndex, ConditionKeys condition, int conditionValue, string loopOrIfValue)
    {
        bool conditionIsMet = false;

        int valueToCompare = 0;

        if ((int)condition == (int)ConditionKeys.no_of_cmds)
        {
            valueToCompare = numberOfCommands;
        }
        else if (condition == ConditionKeys.no_of_cst)
        {
            valueToCompare = numberOfCrystals;
        }
        else if (condition == ConditionKeys.fcn1)
        {
            valueToCompare = function1Count;
        }
        else if (condition == ConditionKeys.fcn2)
        {
            valueToCompare = function2Count;
        }
        else if (condition == ConditionKeys.loop)
        {
            int loopCount = 0;

            // With id "n", every loop entry's command count is added.
            if (loopOrIfValue.Contains("n"))
            {
                foreach (KeyValuePair<CommandManager.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
                {
                    loopCount = loopCount + item.Value.loopCommandCount;
                }
            }
            else if (loopOrIfValue.Contains("k"))
            {
                // With id "k", only entries whose loopCount is 999 are added.
                foreach (KeyValuePair<CommandManager.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
                {
                    if (item.Value.loopCount == 999)
                    {
                        loopCount = loopCount + item.Value.loopCommandCount;
                    }
                }
            }
            else
            {
                // Any other id is parsed as a number, and entries with that loopCount are added.
                foreach (KeyValuePair<CommandManager.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
                {
                    if (item.Value.loopCount == int.Parse(loopOrIfValue))
                    {
                        loopCount = loopCount + item.Value.loopCommandCount;
                    }
                }
            }

            valueToCompare = loopCount;

        }
        else if (condition == ConditionKeys.ifCondition)
        {
            int ifCount = 0;

            // The id branch is re-chosen per entry; an empty dictionary leaves the count at 0
            // whatever the id.
            foreach (KeyValuePair<CommandManager.IfTypeEnum, IfConditionJson> item in ifConditionDict)
            {
                if (loopOrIfValue.Contains("n"))
                {
                    ifCount = ifCount + item.Value.ifCommandCount;
                }
                else if (loopOrIfValue.Contains("k"))
                {
                    // With id "k" no if count is gathered, so the clause compares 0.
                    print("k does not exist in loop");
                    break;
                }
                else
                {
                    // An id above 4 ends the loop and leaves the count at 0. A matching id takes
                    // that single entry's ifCommandCount and stops, rather than summing.
                    if(int.Parse(loopOrIfValue) > 4)
                    {
                      print("id cannot be greater than 4");
                      break;  
                    }
                    if (item.Value.ifConditionId == int.Parse(loopOrIfValue))
                    {
                        ifCount = item.Value.ifCommandCount;
                        break;
                    }
                }
            }

            valueToCompare = ifCount;
        }

        print("condition :: " + condition + "    valuetoCompare:: " + valueToCompare + "  operator:: " + operatorsArray[operationIndex] + "     conditionValue :: " + conditionValue);

        // The chain relies on operatorsArray and ConditionOperator sharing order; e.g. index 3
        // means ">" and passes only when the count is strictly greater.
        if (operationIndex == (int)ConditionOperator.LessThanOrEqual)
        {
            if (valueToCompare <= conditionValue)
            {
                conditionIsMet = true;
            }
        }
        else if (operationIndex == (int)ConditionOperator.LessThan)
        {
            if (valueToCompare < conditionValue)
            {
                conditionIsMet = true;
            }
        }
        else if (operationIndex == (int)ConditionOperator.GreaterThanOrEqual)
        {
            if (valueToCompare >= conditionValue)
            {
                conditionIsMet = true;
            }
        }
        else if (operationIndex == (int)ConditionOperator.GreaterThan)
        {
            if (valueToCompare > conditionValue)
            {
                conditionIsMet = true;
            }
        }
        else if (operationIndex == (int)ConditionOperator.Equal)
        {
            if (valueToCompare == conditionValue)
            {
                conditionIsMet = true;
            }
        }

        print("is condition met :::" + conditionIsMet);
        return conditionIsMet;
    }
}
