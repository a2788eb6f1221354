/*
 * Shows the tutorial overlay with a typewriter-style message and, when it is dismissed, starts the
 * guidance for the current scene and stage. ShowTypingText reveals the text one character at a
 * time. The isShowAll flag is shared with CloseTutorialPanel, so the first close tap while typing
 * only completes the text and a later tap closes. On close, some stages keep the overlay up until
 * their in-game tutorial reaches a given state. The scene name, game mode, program type, level key
 * and stage id then decide which LCInGameTutorial, StageMapTutorial or
 * LearningCenterTutorialManager step runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

public class TutorialManager: MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the most recently awoken manager becomes the shared instance.
	/// </summary>
	public static TutorialManager instance;
	void Awake()
	{
		instance = this;
	}

	public Text tutorialText;
	public GameObject overlay;
	public RectTransform entireFrame;

	/// <summary>
	/// False while a message is still typing; true once typing has finished or a close tap has
	/// asked for the full text.
	/// </summary>
	private bool isShowAll = false;
	private float firstTimeShowDelay = 0.4f;

	public void OpenTutorialPanel()
	{
		// The overlay is skipped only when tutorials are off, the scene is LearningCenterLevel and
		// that tutorial state is above 2. In every other case it opens.
		if (!GameDataCtx.isShowTutorial) {
			var scene = SceneManager.GetActiveScene ();
			if (scene.name.Equals ("LearningCenterLevel")) {
				if(Singleton<AccountManager>.instance.LearningCenterTutorialState > 2)
				{
					return;
				}
			}

		}
		overlay.SetActive(true);
	}

	public void AdjustFrameSize(bool goShorter)
	{
		// Only the frame width changes, to 2100 or 2350; the height is kept.
		if(goShorter)
		{
			entireFrame.sizeDelta = new Vector2(2100, entireFrame.sizeDelta.y);
		}
		else
		{
			entireFrame.sizeDelta = new Vector2(2350, entireFrame.sizeDelta.y);
		}
	}

	public void SetTutorialTexts(string tutorialText)
	{
		StartCoroutine(ShowTypingText(tutorialText));
	}

	/// <summary>
	/// The loop runs i from 0 to Length inclusive, so the last step shows the whole string. For
	/// example, "Hi" shows "", "H", then "Hi", each followed by the typewriter delay.
	/// </summary>
	private IEnumerator ShowTypingText (string fullText) {
		isShowAll = false;
		tutorialText.font = Singleton<LanguageManager>.Instance.GetFont();
		yield return new WaitForSeconds(firstTimeShowDelay);
		string currentText = string.Empty;
		for (int i = 0; i <= fullText.Length; i++) {
			// isShowAll is checked before every character, so a close tap shows the full text at
			// the next step.
			if (isShowAll) {
				tutorialText.text = fullText;
				break;
			} else {
				currentText = fullText.Substring (0, i);
				tutorialText.text = currentText;
				yield return new WaitForSeconds (GameDataConstant.typeWriterDelay);
			}
		}
		isShowAll = true;
	}

	public void CloseTutorialPanel()
	{
		// The first tap during typing only completes the text and leaves the panel open.
		if (!isShowAll) {
			isShowAll = true;
			return;
		}
		// In level 2 of the full version, stage 182 keeps the overlay up until its tutorial state
		// reaches 3. The rest of this method still runs whether or not the overlay stays.
		if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion && Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 182) {
			if(LCInGameTutorial.instance.GetLevelTwoStageTwentyEightState() >= 3)
			{
				overlay.SetActive(false);
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion && Singleton<AccountManager>.instance.ChosenLevelKey == 2 && Singleton<AccountManager>.instance.ChosenStageId == 206) {
			// Stage 206 keeps the overlay only while its tutorial state is 1 or 5.
			if(LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() != 1 && LCInGameTutorial.instance.GetLevelTwoStageFiftyTwoState() != 5)
			{
				overlay.SetActive(false);
			}
		}
		else if (GameConfig.GameMode == GameConfigEnum.GameMode.MERS && Singleton<AccountManager>.instance.ChosenLevelKey == 1 && Singleton<AccountManager>.instance.ChosenStageId == 97) {
			if(LCInGameTutorial.instance.GetLevel1Stage205State() >= 4)
			{
				overlay.SetActive(false);
			}
		}
        else if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter && Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.FullVersion && Singleton<AccountManager>.instance.LearningCenterTutorialState == 0)
        {
            // With a learning-center tutorial state of 0, the overlay stays until the manager's
            // own tutorial state is above 4.
            if (LearningCenterTutorialManager.instance.GetTutorialState() > 4)
            {
                overlay.SetActive(false);
            }
        }
        else
        {
            overlay.SetActive(false);
        }
		// This stops every coroutine on this component, including the typing one. The text is then
		// cleared so the next message starts blank.
		StopAllCoroutines();
		tutorialText.text = string.Empty;
		var scene = SceneManager.GetActiveScene ();
		if (scene.name.Equals ("LevelMap")) {
			// On LevelMap a tutorial state of 1 or lower becomes exactly 1; higher values are left
			// unchanged.
			if(Singleton<AccountManager>.instance.TutorialState <= 1)
			{
				Singleton<AccountManager>.instance.TutorialState = 1;
			}
		} else {
			var activeScene = SceneManager.GetActiveScene ();
			if (activeScene.name.Equals ("StageMap")) {
				StageMapTutorial.instance.SetTutorialArrowActive (true);
			} 
			else if (SceneManager.GetActiveScene().name.Equals("LearningCenterLevel"))
			{
				LearningCenterTutorialManager.instance.LearningCenterTutorial();
			}
			else if (GameManager.CheckIsCurrentSceneGameScene())
			{
				if (GameConfig.GameMode == GameConfigEnum.GameMode.LearningCenter)
				{
					// Explorer and HourOfCode return here, so their stages never reach the stage
					// checks below. Stages 299 and 302 are handled only for Explorer.
					if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.Explorer)
					{
						if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
						{
							LCInGameTutorial.instance.Tut_E_01_01();
						}
						else if (Singleton<AccountManager>.Instance.ChosenStageId == 290)
						{
							LCInGameTutorial.instance.Tut_E_01_02();
						}
						else if (Singleton<AccountManager>.Instance.ChosenStageId == 291)
						{
							LCInGameTutorial.instance.SetTutorialArrowIsActive(false, -1, 0);
						}
						else if (Singleton<AccountManager>.Instance.ChosenStageId == 299)
						{
						    LCInGameTutorial.instance.Tut_1_07_02();
						}
                        else if (Singleton<AccountManager>.Instance.ChosenStageId == 302)
                        {
                            LCInGameTutorial.instance.Tut_2_05_03();
                        }
						return;
					}
				    if (Singleton<AccountManager>.Instance.LCSelectedProgramType == LCEnum.ProgramType.HourOfCode)
				    {
				        if (Singleton<AccountManager>.Instance.ChosenStageId == 289)
				        {
				            LCInGameTutorial.instance.Tut_E_01_01();
				        }
				        else if (Singleton<AccountManager>.Instance.ChosenStageId == 290)
				        {
				            LCInGameTutorial.instance.Tut_E_01_02();
				        }
				        else if (Singleton<AccountManager>.Instance.ChosenStageId == 291)
				        {
				            LCInGameTutorial.instance.SetTutorialArrowIsActive(false, -1, 0);
				        }
				        return;
				    }
				}
				// These are separate ifs rather than else-ifs, so one stage id can trigger several
				// steps. For example, 105 runs Tut_2_05_02 and also, under level key 1,
				// LevelTwentyOneTutorial.
				if (Singleton<AccountManager>.instance.ChosenStageId == 88)
				{
					LCInGameTutorial.instance.Tut_1_01_04();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 1)
				{
					LCInGameTutorial.instance.Tut_1_03_01();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 51)
				{
					LCInGameTutorial.instance.Tut_1_04_01();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 6)
				{
					LCInGameTutorial.instance.Tut_1_05_01();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 98)
				{
					LCInGameTutorial.instance.Tut_1_05_04();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 10)
				{
					LCInGameTutorial.instance.Tut_1_07_02();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 11)
				{
					LCInGameTutorial.instance.Tut_1_07_03();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 79)
				{
					LCInGameTutorial.instance.Tut_1_08_01();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 81)
				{
					LCInGameTutorial.instance.Tut_1_08_03();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 8)
				{
					LCInGameTutorial.instance.Tut_2_01_04();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 158)
				{
					LCInGameTutorial.instance.Tut_2_01_05();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 71)
				{
					LCInGameTutorial.instance.Tut_2_03_03();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 105)
				{
					LCInGameTutorial.instance.Tut_2_05_02();
				}
			    if (Singleton<AccountManager>.instance.ChosenStageId == 106)
			    {
			        LCInGameTutorial.instance.Tut_2_05_03();
			    }
				if (Singleton<AccountManager>.instance.ChosenStageId == 21)
				{
					LCInGameTutorial.instance.Tut_2_07_02();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 182)
				{
					LCInGameTutorial.instance.Tut_3_04_01();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 184)
				{
					LCInGameTutorial.instance.Tut_3_04_03();
				}
				if (Singleton<AccountManager>.instance.ChosenStageId == 206)
				{
					LCInGameTutorial.instance.Tut_3_06_02();
				}
				// The following checks apply only within the chosen level key. Stage 97 runs both
				// Level1Stage205 and LevelOneStageThirteenTutorial, in that order.
				if (Singleton<AccountManager>.instance.ChosenLevelKey == 1) {
					if (Singleton<AccountManager>.instance.ChosenStageId == 50) {
						// State 1 shows the hand, state 2 advances the tutorial, and any other
						// state does nothing. The same getter is used for stage 155 in level 2.
						int state = LCInGameTutorial.instance.GetLevelOneStageOneState ();
						if (state == 1) {
							LCInGameTutorial.instance.SetTutorialHand ();
						}
						else if(state == 2)
						{
							LCInGameTutorial.instance.UpdateTutorialState();
						}
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 86) {
						LCInGameTutorial.instance.SetTutorialHand ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 87) {
						LCInGameTutorial.instance.SetTutorialHand ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 97) {
						LCInGameTutorial.instance.Level1Stage205 ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 97) {
						LCInGameTutorial.instance.LevelOneStageThirteenTutorial();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 102) {
						LCInGameTutorial.instance.LevelEighteenTutorial();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 105) {
						LCInGameTutorial.instance.LevelTwentyOneTutorial();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 119) {
						LCInGameTutorial.instance.LevelOneStageThirtyFiveTutorial();
					}
				}
				if (Singleton<AccountManager>.instance.ChosenLevelKey == 2) {
					if (Singleton<AccountManager>.instance.ChosenStageId == 155) {
						int state = LCInGameTutorial.instance.GetLevelOneStageOneState ();
						if (state == 1) {
							LCInGameTutorial.instance.SetTutorialHand ();
						}
						else if(state == 2)
						{
							LCInGameTutorial.instance.UpdateTutorialState();
						}
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 156) {
						LCInGameTutorial.instance.SetTutorialHand ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 157) {
						LCInGameTutorial.instance.SetTutorialHand ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 161) {
						LCInGameTutorial.instance.Level2Stage102 ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 163) {
						LCInGameTutorial.instance.LevelTwoStageNineTutorial ();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 164) {
						LCInGameTutorial.instance.LevelTwoStageTenTutorial();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 181) {
						LCInGameTutorial.instance.LevelOneStageThirtyFiveTutorial();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 182) {
						LCInGameTutorial.instance.LevelTwoStageTwentyEight();
					}
					if (Singleton<AccountManager>.instance.ChosenStageId == 206) {
						LCInGameTutorial.instance.LevelTwoStageFiftyTwo ();
					}
				}
			}
		}
	}
}
