/*
 * On click, stores this button's label as the chosen planet, marks the game as single-player with
 * player 0, and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMapButton : MonoBehaviour {
	public Text levelMapName;
	public void GoToGame(){
		Singleton<AccountManager>.instance.ChosenPlanetName = levelMapName.text;
        GameDataCtx.isSinglePlayer = true;
        Singleton<AccountManager>.instance.PlayerNumber = 0;
        GameManager.LoadGameScene(GameDataCtx.InGameGameMode.Single);
    }
}
