/*
 * Scores a finished level with one to three stars by testing the stored star-2 and star-3 rule
 * strings against counts gathered from the player's program. SetStarCondition must run first: it
 * parses the preset JSON and keeps the two rule strings, which both CheckResultStarCondition
 * overloads then read. EvaluateConditions splits a rule on "&&" and finds each clause's key,
 * operator, number and optional bracketed id. IsConditionMet then turns the key into one count and
 * applies the operator. A rule passes only when every one of its clauses passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LCStarConditionManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever instance woke last is the one other code reaches through this
    /// field.
    /// </summary>
    public static LCStarConditionManager instance = null;

    private Transform currentParent;
    /// <summary>
    /// Rule strings read by both scoring overloads; they stay null until SetStarCondition runs, and
    /// null or empty counts as no rule.
    /// </summary>
    private string starCondition3String;
    private string starCondition2String;

    /// <summary>
    /// Order matters here: the two-character operators come before their one-character prefixes,
    /// and "=" comes last because it is contained in "&lt;=" and "&gt;=". Positions must also match
    /// the ConditionOperator values, since the index found in this array is compared against them.
    /// </summary>
    string[] operatorsArray = new string[] { "<=", "<", ">=", ">", "=" };

    /// <summary>
    /// The numeric values 0 to 5 are relied on: EvaluateConditions walks them with an int loop and
    /// tests 2 and 3 directly for loop and ifCondition, so members must keep this order.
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
    /// JsonUtility fills these only where field names match the JSON keys exactly.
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
    /// One loop kind's totals: loopCount is matched against the bracketed id of a loop clause, and
    /// loopCommandCount is what gets summed. The constructor sets only loopCount, so
    /// loopCommandCount stays 0 until the caller fills it.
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
    /// One if kind's totals: ifConditionId is matched against the bracketed id of an if clause, and
    /// ifCommandCount is the value compared. The constructor leaves ifCommandCount at 0.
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
    /// Replaces both stored rules on every call. Until it runs, both are null and the scoring
    /// methods treat every rule as absent.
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
    /// Starts at one star, adds the second when the star-2 rule passes or is absent, and tries the
    /// star-3 rule only after two stars are reached. Example: with star_2 "no_of_cmds&lt;=10" and
    /// star_3 "no_of_cmds&lt;=6", 8 commands give 2 stars and 5 give 3. When no star_3 rule is set,
    /// two stars become three.
    /// </summary>
    public int CheckResultStarCondition(int numberOfCommands, int numberOfCrystals, Dictionary<CommandDetails.LoopTypeEnum, LoopConditionJson> loopConditionDict,
    Dictionary<CommandDetails.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count)
    {
        print("check result star condition");
        int resultStarCount = 1;

        // A null or empty star-2 rule counts as met.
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
            if (resultStarCount == 2) resultStarCount = 3;
        }
        else
        {
            // The star-3 rule is checked only when star 2 was earned, so a failing star-2 rule
            // blocks the third star here.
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
    /// Same scoring as the overload above, with the command, loop, if and function counts read from
    /// resultStarConditionJson and only the crystal count passed separately.
    /// </summary>
    public int CheckResultStarCondition(CommandManagerDetails.ResultStarConditionJson resultStarConditionJson, int numberOfCrystals)
    {
        print("check result star condition");
        int resultStarCount = 1;

        if (starCondition2String == null || starCondition2String == string.Empty)
        {
            resultStarCount = 2;
        }
        else
        {
            bool isStarConditionMet2 = EvaluateConditions(starCondition2String, resultStarConditionJson.numberOfCommands, numberOfCrystals, resultStarConditionJson.loopConditionDict, resultStarConditionJson.ifConditionDict, resultStarConditionJson.functionOneCount, resultStarConditionJson.functionTwoCount);

            if (isStarConditionMet2)
            {
                resultStarCount = 2;
            }
        }
      

        if (starCondition3String == null || starCondition3String == string.Empty)
        {
            if (resultStarCount == 2) resultStarCount = 3;
        }
        else
        {
            if (resultStarCount == 2)
            {
                bool isStarConditionMet3 = EvaluateConditions(starCondition3String, resultStarConditionJson.numberOfCommands, numberOfCrystals, resultStarConditionJson.loopConditionDict, resultStarConditionJson.ifConditionDict, resultStarConditionJson.functionOneCount, resultStarConditionJson.functionTwoCount);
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
    /// Returns true only when every "&amp;&amp;"-separated clause is recognised and met. Example:
    /// "no_of_cmds&lt;=10&amp;&amp;loop(n)&gt;=1" splits into two clauses. The first gives key
    /// no_of_cmds, operator "&lt;=" and 10. The second gives key loop, operator "&gt;=", 1 and id
    /// "n". Both must pass for a true result.
    /// </summary>
    private bool EvaluateConditions(string conditionJsonToEvaluate, int numberOfCommands, int numberOfCrystals, Dictionary<CommandDetails.LoopTypeEnum, LoopConditionJson> loopConditionDict, Dictionary<CommandDetails.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count)
    {
        // StringSplitOptions.None keeps empty pieces, so a trailing "&&" adds an empty clause that
        // matches no key and is never counted as met.
        string[] split = conditionJsonToEvaluate.Split(new[] { "&&" }, System.StringSplitOptions.None);

        int conditionKeys = 0;
        int conditionMetCount = 0;
        // Every piece counts toward the total, including one whose key is not recognised; such a
        // clause is never met, so the whole rule fails.
        int conditionToMeetCount = split.Length;

        for (int i = 0; i < split.Length; i++)
        {
            string currentCondition = split[i];
            print("currentCondition :: " + currentCondition);

            // Keys are tried in enum order and matched by substring, so the first key name found
            // anywhere in the clause decides its kind.
            for (int j = 0; j <= 5; j++)
            {
                ConditionKeys conditionValues = (ConditionKeys)j;

                string stringToCompare = conditionValues.ToString();

                // Rule text writes this key as "if", not as the enum name.
                if (conditionValues == ConditionKeys.ifCondition)
                {
                    stringToCompare = "if";
                }

                if (currentCondition.Contains(stringToCompare))
                {
                    conditionKeys = j;
                    int operatorIndex = 0;

                    // operatorIndex ends at the first entry of operatorsArray found in the clause,
                    // checked in array order. For "loop(2)>=3" the tests for "<=" and "<" fail and
                    // ">=" stops it at index 2.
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
                    // Splitting on the operator leaves the number in element 1, which must be
                    // integer text because int.Parse throws on anything else.
                    string[] conditionSplit = labelToCompare.Split(new[] { currentOperator }, System.StringSplitOptions.None);

                    if (conditionSplit.Length >= 2)
                    {
                        conditionValue = int.Parse(conditionSplit[1]);
                    }

                    string loopOrIfValue = string.Empty; 

                    // Only loop (2) and ifCondition (3) carry a bracketed id. Just the first
                    // character after the first "(" is kept, so "loop(3)>=2" yields "3" and ids
                    // are single characters; IsConditionMet handles "n" and "k" as letters.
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
                    // Ends the key search for this clause after its first match, so each clause is
                    // counted at most once.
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
    /// Turns the clause key into one number taken from the arguments and compares it with
    /// conditionValue using the operator at operationIndex.
    /// </summary>
    private bool IsConditionMet(int numberOfCommands, int numberOfCrystals, Dictionary<CommandDetails.LoopTypeEnum, LoopConditionJson> loopConditionDict, Dictionary<CommandDetails.IfTypeEnum, IfConditionJson> ifConditionDict, int function1Count, int function2Count, int operationIndex, ConditionKeys condition, int conditionValue, string loopOrIfValue)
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

            // Id "n" sums loopCommandCount over every loop entry; an empty dictionary gives 0.
            if (loopOrIfValue.Contains("n"))
            {
                foreach (KeyValuePair<CommandDetails.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
                {
                    loopCount = loopCount + item.Value.loopCommandCount;
                }
            }
            else if (loopOrIfValue.Contains("k"))
            {
                // Id "k" sums only entries whose loopCount equals 999.
                foreach (KeyValuePair<CommandDetails.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
                {
                    if (item.Value.loopCount == 999)
                    {
                        loopCount = loopCount + item.Value.loopCommandCount;
                    }
                }
            }
            else
            {
                // A digit id sums the entries whose loopCount equals that number. For example,
                // entries with loopCount 3 holding 5 and 2 commands give 7 for "loop(3)".
                foreach (KeyValuePair<CommandDetails.LoopTypeEnum, LoopConditionJson> item in loopConditionDict)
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

            // For if clauses, "n" sums ifCommandCount over all entries, while a digit id takes
            // only the first entry with that ifConditionId rather than summing.
            foreach (KeyValuePair<CommandDetails.IfTypeEnum, IfConditionJson> item in ifConditionDict)
            {
                if (loopOrIfValue.Contains("n"))
                {
                    ifCount = ifCount + item.Value.ifCommandCount;
                }
                else if (loopOrIfValue.Contains("k"))
                {
                    // Id "k" stops the loop at once, leaving the count at 0.
                    print("k does not exist in loop");
                    break;
                }
                else
                {
                    // Ids above 4 also stop the loop with a count of 0.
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

        // operationIndex is a position in operatorsArray, so these checks rely on
        // ConditionOperator listing the same operators in the same order.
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
