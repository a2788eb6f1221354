/*
 * Keeps the in-game screen's labels in the current language. Start subscribes OnLangChanged to
 * LanguageManager.onLangChangeEvent and runs it once. OnDestroy unsubscribes, so a destroyed
 * object is not called. Each run sets the language font on every label, then writes each word by
 * fixed array index, so the order of localizedLabels in the Inspector must match those indices.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLanguageManager : MonoBehaviour
{
    public Text[] localizedLabels;

    void Start()
    {
        // Subscribing keeps the labels current on later language changes; the direct call covers
        // the language already active.
        LanguageManager.onLangChangeEvent += OnLangChanged;
        OnLangChanged();
    }

    void OnDestroy()
    {
        LanguageManager.onLangChangeEvent -= OnLangChanged;
    }

    private void OnLangChanged()
    {
        Font useFont = LanguageManager.instance.GetFont();
        foreach (Text t in localizedLabels)
        {
            // Null entries are allowed in the font pass only. The indexed writes below have no
            // null check, so every index they use must hold a Text.
            if (t != null)
            {
                t.font = useFont;
            }
        }

        // The highest index used is 49, so outside ACG mode the array needs at least 50 entries.
        // Indices not written below get only the font.
        localizedLabels[0].text = LanguageManager.instance.GetWord("NORTH");
        localizedLabels[1].text = LanguageManager.instance.GetWord("SOUTH");
        localizedLabels[2].text = LanguageManager.instance.GetWord("WEST");
        localizedLabels[3].text = LanguageManager.instance.GetWord("EAST");
        localizedLabels[4].text = LanguageManager.instance.GetWord("FORWARD");
        localizedLabels[5].text = LanguageManager.instance.GetWord("TURN_LEFT");
        localizedLabels[6].text = LanguageManager.instance.GetWord("TURN_RIGHT");
        localizedLabels[7].text = LanguageManager.instance.GetWord("JUMP");
        localizedLabels[8].text = LanguageManager.instance.GetWord("STOP");
        localizedLabels[9].text = LanguageManager.instance.GetWord("COLLECT");
        localizedLabels[10].text = LanguageManager.instance.GetWord("LOOP");
        localizedLabels[11].text = LanguageManager.instance.GetWord("MOVE");
        localizedLabels[12].text = LanguageManager.instance.GetWord("TRY_AGAIN");
        localizedLabels[13].text = LanguageManager.instance.GetWord("RESULT");

        // The single-player wording is the default. GameDataCtx.isSinglePlayer, read at the time
        // of each call, switches it to the multiplayer text.
        string leaveTheGameText = LanguageManager.instance.GetWord("LEAVE_THE_GAME_SINGLE");
        if (!GameDataCtx.isSinglePlayer)
        {
            leaveTheGameText = LanguageManager.instance.GetWord("LEAVE_THE_GAME");
        }
        localizedLabels[14].text = leaveTheGameText;
        localizedLabels[15].text = LanguageManager.instance.GetWord("RESUME");
        localizedLabels[16].text = LanguageManager.instance.GetWord("LEAVE");
        // Indices 17 to 19 are skipped and keep their scene text.
        localizedLabels[20].text = LanguageManager.instance.GetWord("RUN");
        localizedLabels[21].text = LanguageManager.instance.GetWord("RUN");
        localizedLabels[22].text = LanguageManager.instance.GetWord("STOP");
        localizedLabels[23].text = LanguageManager.instance.GetWord("START");
        localizedLabels[24].text = LanguageManager.instance.GetWord("GOOD_CRYSTAL");
        localizedLabels[25].text = LanguageManager.instance.GetWord("CAN_GO_LEFT");
        localizedLabels[26].text = LanguageManager.instance.GetWord("CAN_GO_RIGHT");
        localizedLabels[27].text = LanguageManager.instance.GetWord("CANT_GO_FORWARD");
        localizedLabels[30].text = LanguageManager.instance.GetWord("AR_REMIND_ARKIT");

        // In ACG mode the method returns here, so labels 31 onward keep their scene text and the
        // array needs only 31 entries.
        if (GameDataCtx.CurrentInGameGameMode == GameDataCtx.InGameGameMode.ACG)
            return;

        localizedLabels[31].text = LanguageManager.instance.GetWord("PAUSED");
        localizedLabels[32].text = LanguageManager.instance.GetWord("WAIT_FOR_NEXT_TURN");
        localizedLabels[33].text = LanguageManager.instance.GetWord("GIVE_SOME_HINTS");
        localizedLabels[34].text = LanguageManager.instance.GetWord("HELP_YOUR_TEAMMATE");
        localizedLabels[35].text = LanguageManager.instance.GetWord("REACH_THE_GOAL");
        localizedLabels[36].text = LanguageManager.instance.GetWord("RESULT");
        localizedLabels[37].text = LanguageManager.instance.GetWord("MISSION");
        localizedLabels[38].text = LanguageManager.instance.GetWord("MISSION_SUCCESS");
        localizedLabels[39].text = LanguageManager.instance.GetWord("GOOD_JOB_ESCAPE_PLANET");
        localizedLabels[41].text = LanguageManager.instance.GetWord("WAITING_FOR_TEAMMATES");
        localizedLabels[42].text = LanguageManager.instance.GetWord("READY");
        localizedLabels[43].text = LanguageManager.instance.GetWord("READY");
        localizedLabels[44].text = LanguageManager.instance.GetWord("READY");
        localizedLabels[45].text = LanguageManager.instance.GetWord("READY");
        localizedLabels[46].text = LanguageManager.instance.GetWord("MOVE");
        localizedLabels[47].text = LanguageManager.instance.GetWord("MOVE");
        // The translated word gets a space and a number appended, giving one label per function.
        localizedLabels[48].text = LanguageManager.instance.GetWord("FUNCTION") + " 1";
        localizedLabels[49].text = LanguageManager.instance.GetWord("FUNCTION") + " 2";
    }
}
