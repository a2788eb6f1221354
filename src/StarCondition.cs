/*
 * Drives one editable clause row in a rule-building UI: the author picks a key, an operator from a
 * pop-up button list, a number and, for loop and if keys, a bracketed id. GetConditionString joins
 * these into text such as "loop(3)>=2" or "no_of_cmds<=10", the clause format
 * StarConditionManager's evaluator parses. The close button destroys the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCondition : MonoBehaviour
{
    string conditionString;

    public StarConditionManager.ConditionKeys condition;

    public Text conditionName;
    public Text loopOrIfText;
    public Text buttonText;

    public GameObject buttonsContainer;
    public GameObject loopOrIfButtonsContainer;

    public InputField numberField;

    public void SetCondition(StarConditionManager.ConditionKeys chosenCondition, string _conditionName)
    {
        condition = chosenCondition;
        conditionName.text = _conditionName;
    }

    /// <summary>
    /// The id text is applied only for loop and if rows; other rows ignore _loopOrIfValue.
    /// </summary>
    public void SetConditionDetails(string _buttonText, string _numberFieldText, string _loopOrIfValue)
    {
        buttonText.text = _buttonText;
        numberField.text = _numberFieldText;

        if (condition == StarConditionManager.ConditionKeys.ifCondition || condition == StarConditionManager.ConditionKeys.loop)
        {
            loopOrIfText.text = _loopOrIfValue;
        }
    }

    /// <summary>
    /// The if key is written as "if" because the evaluator searches clause text for "if" rather
    /// than the enum name.
    /// </summary>
    public string GetConditionString()
    {
        string condition_string = condition.ToString();
        if (condition == StarConditionManager.ConditionKeys.ifCondition)
        {
            condition_string = "if";
        }
        string comparison_number = numberField.text;


        // An empty number defaults to "1", and an empty id below also defaults to "1", so neither
        // part is left blank.
        if (comparison_number == null || comparison_number == string.Empty) {
            comparison_number = "1";
        }

        if (condition == StarConditionManager.ConditionKeys.loop || condition == StarConditionManager.ConditionKeys.ifCondition) {

            string loopOrIf_value = loopOrIfText.text;

            if (loopOrIf_value == null || loopOrIf_value == string.Empty)
            {
                loopOrIf_value = "1";
            }

            // Example: key loop, id "3", operator ">=" and number "2" give "loop(3)>=2";
            // buttonText supplies the operator text unchanged.
            conditionString = condition_string + "(" + loopOrIf_value + ")" + buttonText.text + comparison_number;
        }
        else 
        {
            conditionString = condition_string + buttonText.text + comparison_number;
        }

        print("conditionstring::"+ conditionString);
        return conditionString;
    }

    public void OnOpenButtonContainer()
    {
        buttonsContainer.SetActive(true);
    }

    public void OnOpenLoopOrIfButtonContainer()
    {
        loopOrIfButtonsContainer.SetActive(true);
    }

    public void OnChooseOperator(string selectedButtonText)
    {
        buttonText.text = selectedButtonText;
        buttonsContainer.SetActive(false);
    }

    public void OnChooseLoopOrIfId(string _loopOfIfText)
    {
        loopOrIfText.text = _loopOfIfText;
        loopOrIfButtonsContainer.SetActive(false);
    }

    public void OnCloseButtonClick()
    {
        Destroy(this.gameObject);
    }
}
