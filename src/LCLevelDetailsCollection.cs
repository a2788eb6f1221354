/*
 * Describes levels, their stages and each stage's questions as serializable classes, with every
 * player-facing text held as one string per language. Lookups walk the lists in stored order. A
 * level finds a stage by id, a stage finds a question by id or finds the one after it, and
 * LocalizationJSONClass picks the string for a language, falling back to English.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LCLevelDetailsCollection {
    public List<LCLevelDetails> levels;
}

[System.Serializable]
public class LCLevelDetails {
    public int id;
    public int order;
    public LocalizationJSONClass levelName;
    public List<LCStageDetails> stages;

    public LCStageDetails GetStageDetails(int stageId)
    {
        // Returns the first match, so when ids are duplicated the later stages are unreachable;
        // returns null when nothing matches.
        foreach (var details in stages)
        {
            if (details.id == stageId) return details;
        }
        return null;
    }
}

[System.Serializable]
public class LCStageDetails {
    public int id;
    public string name;
    public int order;
    public LocalizationJSONClass learningObjective;
    public int totalStars;
    public List<QuestionInLCStageDetails> questions;

    public QuestionInLCStageDetails GetQuestionById(int questionId)
    {
        foreach (var details in questions) {
            if (questionId == details.id) return details;
        }
        return null;
    }

    public QuestionInLCStageDetails GetNextQuestionByCurrentId(int questionId)
    {
        // Checking for the last question first keeps questions[i + 1] in range when the id belongs
        // to the final entry. Example: with ids 7, 8, 9, questionId 8 returns the question with id
        // 9, while 9 returns null, as does an id not in the list.
        if (GetIsLastQuestion(questionId)) return null;
        for (int i = 0; i <= questions.Count - 1; i++)
        {
            if (questions[i].id == questionId) return questions[i + 1];
        }
        return null;
    }

    public bool GetIsLastQuestion(int questionId) {
        var result = false;
        // An empty list has no last question, so every id returns false.
        if (questions.Count > 0)
        {
            if (questions[questions.Count - 1].id == questionId)
            {
                result = true;
            }
        }
        return result;
    }
}

[System.Serializable]
public class QuestionInLCStageDetails {
    public int id;
    public string type;
    public string order;
    public bool showTutorial;
    public string fileName;
    public QuestionInStagePopupInfo info;
}

[System.Serializable]
public class QuestionInStagePopupInfo
{
    public LocalizationJSONClass objective;
    public List<QuestionInStagePopupImageAndText> imagesAndText;
}

[System.Serializable]
public class QuestionInStagePopupImageAndText {
    public LocalizationJSONClass image;
    public LocalizationJSONClass text;
}

[System.Serializable]
public class LocalizationJSONClass {
    public string zh_HK;
    public string zh_CN;
    public string en_US;
    public string es_MX;
    public string th_TH;
    public string ko_KR;

    public string GetValue(LanguageManager.LangType langType)
    {
        switch (langType)
        {
            case LanguageManager.LangType.English: return en_US;
            case LanguageManager.LangType.TraditionalChinese: return zh_HK;
            case LanguageManager.LangType.SimplifiedChinese: return zh_CN;
            case LanguageManager.LangType.Spanish: return es_MX;
            case LanguageManager.LangType.Thai: return th_TH;
            case LanguageManager.LangType.Korean: return ko_KR;
            // Any language without a case here reads the en_US string.
            default: return en_US;
        }
    }

    public string GetCurrentLangValue() {
        return GetValue(Singleton<LanguageManager>.Instance.Lang);
    }
}
