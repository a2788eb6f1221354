/*
 * Fills a lobby entry with a player's id, name and host flag, and shows or hides the avatar
 * matching the local account's look.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour {
	public int playerId;
	public Text playerName;
	public bool isHost;

	public GameObject playerAvatar;
	public GameObject playerAvatarBoy;
	public GameObject playerAvatarGirl;



	public void SetInfo(int id, string name, bool isHost, bool showAvatar){
		playerId = id;
		playerName.text = name;
		this.isHost = isHost;
		// Boy and Undefined use the boy avatar; the avatar not chosen is left as it was.
		if (Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Male || Singleton<AccountManager>.instance.UserGender == AccountManager.Gender.Undefined) {
			playerAvatarBoy.SetActive (showAvatar);
		} else {
			playerAvatarGirl.SetActive (showAvatar);
		}
		playerAvatar.SetActive (showAvatar);
	}
}
