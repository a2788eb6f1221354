/*
 * A debug-menu button that stores a question id and its name. On click it opens that stage
 * directly in developer mode. Ids above 150 clear isSinglePlayer (151 does, 150 does not), yet the
 * game scene is still loaded in the Single in-game mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelDeveloperButton : MonoBehaviour {

	public int questionId;
	public Text questionName;

	public void SetButtonData(int _questionId, string name) 
	{
		questionId = _questionId;
		questionName.text = name;
	}

	public void GoToGame()
	{
		GameDataCtx.isSinglePlayer = true;
		if(questionId > 150)
		{
			GameDataCtx.isSinglePlayer = false;
		}
		Singleton<AccountManager>.instance.ChosenStageId = questionId;
		Singleton<AccountManager>.instance.ChosenStageNum = 0;
		GeneralLoadingScreen.instance.ShowLoadingScreen();
		GameDataCtx.isDeveloperMode = true;
		GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
	}
}
